/// <summary>
/// Where a level is set. Read by name from Levels.xml; scenes store it as its number, so the order
/// is kept.
/// </summary>
public enum LevelEnvironment {
	DarkForest,
	DarkCity,
	Moon,
	Desert,
	SandyCity
}
