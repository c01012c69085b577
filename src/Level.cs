using UnityEngine;

/// <summary>
/// The level driver on the object tagged "Level": winning records the level as completed, losing
/// counts a death; both save.
/// </summary>
public class Level : MonoBehaviour {
	public bool Finished { get; private set; }

	/// <summary>
	/// skipped is true when the level is passed without being played through.
	/// </summary>
	public void Win(bool skipped) {
		Finished = true;
		GameProgress.instance[Application.loadedLevelName].completed = true;
		GameProgress.instance.Save();
		Debug.Log("[level] won " + Application.loadedLevelName);
	}

	public void Lose() {
		if(Finished) return;
		Finished = true;
		GameProgress.instance.deathCount++;
		GameProgress.instance.Save();
		Debug.Log("[level] lost " + Application.loadedLevelName);
	}
}
