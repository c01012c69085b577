using UnityEngine;

/// <summary>
/// The top menu: story levels, infinite space and the shop.
/// </summary>
public class ModeSelect : MonoBehaviour {
	/// <summary>
	/// The menu to open next time the top menu loads, or null for the top menu itself.
	/// </summary>
	public static System.Type requestedMode;
}
