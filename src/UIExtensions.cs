using UnityEngine;

/// <summary>
/// The game's own helpers on UIToolkit elements.
/// </summary>
public static class UIExtensions {
	public static void SetAlpha(this UISprite sprite, float alpha) {
		Color c = sprite.color;
		c.a = alpha;
		sprite.color = c;
	}

	/// <summary>
	/// Moves x and y, keeping the depth.
	/// </summary>
	public static void SetPosition(this UISprite sprite, Vector2 position) {
		sprite.position = new Vector3(position.x, position.y, sprite.position.z);
	}

	public static void SetBothOffsets(this UIButton button, UIEdgeOffsets offsets) {
		button.normalTouchOffsets = offsets;
		button.highlightedTouchOffsets = offsets;
	}
}
