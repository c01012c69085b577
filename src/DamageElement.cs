/// <summary>
/// Kind of damage an injury carries; land mines pass Normal.
/// </summary>
public enum DamageElement {
	Normal
}
