/// <summary>
/// Two horizontal directions for the player, left and right.
/// </summary>
public enum PlayerDirection {
	Left,
	Right
}
