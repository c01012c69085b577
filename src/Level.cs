using UnityEngine;

/// <summary>
/// The level driver on the object tagged "Level": winning records the level as completed and saves.
/// </summary>
public class Level : MonoBehaviour {
	public void Win(bool skipped) {
		GameProgress.instance[Application.loadedLevelName].completed = true;
		GameProgress.instance.Save();
	}
}
