using UnityEngine;

/// <summary>
/// The level driver on the object tagged "Level", beside the level's HUD: winning records the
/// level as completed, losing counts a death; both save and show the HUD's end screen, once.
/// </summary>
public class Level : MonoBehaviour {
	private bool finished;

	/// <summary>
	/// The level on the object tagged "Level", or null.
	/// </summary>
	public static Level Current {
		get {
			GameObject level = GameObject.FindWithTag("Level");
			return level == null ? null : level.GetComponent<Level>();
		}
	}

	/// <summary>
	/// skipped is true when the level is passed without being played through.
	/// </summary>
	public void Win(bool skipped) {
		if(finished) return;
		finished = true;
		GameProgress.instance[Application.loadedLevelName].completed = true;
		RecordPoints(GameProgress.instance[Application.loadedLevelName].detail);
		GameProgress.instance.Save();
		Debug.Log("[level] won " + Application.loadedLevelName);
		PauseMenu hud = GetComponent<PauseMenu>();
		if(hud != null) hud.Win();
	}

	/// <summary>
	/// Adds the points this run earned to the level's record; a level type keeps its own.
	/// </summary>
	protected virtual void RecordPoints(LevelProgressDetail detail) {
	}

	public void Lose() {
		if(finished) return;
		finished = true;
		GameProgress.instance.deathCount++;
		GameProgress.instance.Save();
		Debug.Log("[level] lost " + Application.loadedLevelName);
		PauseMenu hud = GetComponent<PauseMenu>();
		if(hud != null) hud.Lose();
	}
}
