using UnityEngine;

public static class Utility {
	public static readonly Color UI_ENABLED_COLOR = Color.white;
	public static readonly Color UI_DISABLED_COLOR = new Color(0.4f, 0.4f, 0.4f, 1f);
	/// <summary>
	/// A scale that is nothing in x and y, for UI elements that grow from a point.
	/// </summary>
	public static readonly Vector3 SCALE_ZERO_2D = new Vector3(0f, 0f, 1f);
}
