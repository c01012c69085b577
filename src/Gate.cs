using UnityEngine;

/// <summary>
/// The gate scene in front of a level that must be bought first.
/// </summary>
public class Gate : MonoBehaviour {
	/// <summary>
	/// The LevelManager index of the level behind this gate, set before the gate scene loads.
	/// </summary>
	public static int levelIndex;
}
