/// <summary>
/// The kind of a level, read by name from Levels.xml; it decides the HUD and the progress detail.
/// </summary>
public enum LevelType {
	Platform,
	Space,
	Fall,
	Cutscene,
	Normal
}
