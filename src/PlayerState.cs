/// <summary>
/// A speed modifier kept apart from PlayerStatus: Slowed while the player wades through a cone.
/// </summary>
public enum PlayerState {
	Normal,
	Slowed
}
