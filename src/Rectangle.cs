using UnityEngine;

/// <summary>
/// An axis-aligned box given by its centre and size, with y growing upwards.
/// </summary>
public class Rectangle {
	public Vector2 Center { get; private set; }
	public Vector2 Size { get; private set; }

	public Rectangle(float centerX, float centerY, float width, float height)
		: this(new Vector2(centerX, centerY), new Vector2(width, height)) {
	}

	public Rectangle(Vector2 center, Vector2 size) {
		Center = center;
		Size = size;
	}

	public float Left { get { return Center.x - Size.x / 2f; } }
	public float Right { get { return Center.x + Size.x / 2f; } }
	public float Top { get { return Center.y + Size.y / 2f; } }
	public float Bottom { get { return Center.y - Size.y / 2f; } }

	public Vector2 TopLeft { get { return new Vector2(Left, Top); } }
	public Vector2 TopRight { get { return new Vector2(Right, Top); } }
	public Vector2 BottomLeft { get { return new Vector2(Left, Bottom); } }
	public Vector2 BottomRight { get { return new Vector2(Right, Bottom); } }
	public Vector2 TopCenter { get { return new Vector2(Center.x, Top); } }
	public Vector2 BottomCenter { get { return new Vector2(Center.x, Bottom); } }

	public Rectangle Clone() {
		return new Rectangle(Center, Size);
	}

	public void SetCenter(float x, float y) {
		Center = new Vector2(x, y);
	}

	/// <summary>
	/// Edges closer than this count as touching, so rounding in positions does not read as overlap.
	/// </summary>
	public const float Touching = 0.0001f;

	/// <summary>
	/// Strict: boxes that only touch along an edge do not overlap, so a box resting on a floor can
	/// still move sideways.
	/// </summary>
	public bool Overlaps(Rectangle other) {
		return Left < other.Right - Touching && Right > other.Left + Touching && Bottom < other.Top - Touching && Top > other.Bottom + Touching;
	}

	public override string ToString() {
		return string.Format("Rectangle(center {0}, size {1})", Center, Size);
	}
}
