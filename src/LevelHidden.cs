/// <summary>
/// The hidden point a level holds, if any, read by name from Levels.xml.
/// </summary>
public enum LevelHidden {
	None,
	Heart,
	Transmission,
	Collection
}
