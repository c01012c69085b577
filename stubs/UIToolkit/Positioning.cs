// Stand-in for UIToolkit's positioning helpers on IPositionable: pixelsFrom... and
// positionFrom... (fractions of the parent's size, or of the screen's without a parent). Offsets
// are given y first and run from a point of the parent (the named side, else its centre) right and
// down; as in the library, an offset runs inward from the right or the bottom only when the
// element's own anchor is on that side (Right flips an x offset, Bottom a y offset).
using System;
using UnityEngine;

public static class IPositionableExtensions
{
	static Vector2 ParentSize(IPositionable o)
	{
		var p = o.parentUIObject;
		return p != null ? new Vector2(p.width, p.height) : new Vector2(Screen.width, Screen.height);
	}

	/// <summary>
	/// Puts the element's anchor at the offset (dx, dy) from the parent's point (fx, fy), fractions of
	/// its size from its top-left; a Right anchor flips dx and a Bottom anchor dy.
	/// </summary>
	static void Place(IPositionable o, float fx, float fy, float dx, float dy, UIxAnchor ax, UIyAnchor ay)
	{
		var size = ParentSize(o);
		float x = fx * size.x + (ax == UIxAnchor.Right ? -dx : dx), y = fy * size.y + (ay == UIyAnchor.Bottom ? -dy : dy);
		float left = ax == UIxAnchor.Center ? x - o.width / 2f : ax == UIxAnchor.Right ? x - o.width : x;
		float top = ay == UIyAnchor.Center ? y - o.height / 2f : ay == UIyAnchor.Bottom ? y - o.height : y;
		var origin = o.originOffset;
		var parentOrigin = o.parentUIObject != null ? o.parentUIObject.originOffset : Vector2.zero;
		o.localPosition = new Vector3(left + origin.x - parentOrigin.x, -(top + origin.y - parentOrigin.y), o.localPosition.z);
	}

	/// <summary>Place with the offsets as fractions of the parent's size.</summary>
	static void PlaceFraction(IPositionable o, float fx, float fy, float dx, float dy, UIxAnchor ax, UIyAnchor ay)
	{
		var size = ParentSize(o);
		Place(o, fx, fy, dx * size.x, dy * size.y, ax, ay);
	}

	static T Keep<T>(T o, Action place) where T : IPositionable
	{
		o.positioning = place;
		place();
		return o;
	}

	// pixels -------------------------------------------------------------------------------

	public static T pixelsFromTop<T>(this T o, int top) where T : IPositionable { return Keep(o, () => Place(o, 0.5f, 0f, 0f, top, UIxAnchor.Center, UIyAnchor.Top)); }
	public static T pixelsFromTop<T>(this T o, int top, int left) where T : IPositionable { return Keep(o, () => Place(o, 0f, 0f, left, top, UIxAnchor.Left, UIyAnchor.Top)); }
	public static T pixelsFromBottom<T>(this T o, int bottom) where T : IPositionable { return Keep(o, () => Place(o, 0.5f, 1f, 0f, bottom, UIxAnchor.Center, UIyAnchor.Bottom)); }
	public static T pixelsFromBottom<T>(this T o, int bottom, int left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, 0f, 1f, left, bottom, ax, ay)); }
	public static T pixelsFromLeft<T>(this T o, int left) where T : IPositionable { return Keep(o, () => Place(o, 0f, 0.5f, left, 0f, UIxAnchor.Left, UIyAnchor.Center)); }
	public static T pixelsFromRight<T>(this T o, int right) where T : IPositionable { return Keep(o, () => Place(o, 1f, 0.5f, right, 0f, UIxAnchor.Right, UIyAnchor.Center)); }
	public static T pixelsFromCenter<T>(this T o, int y, int x) where T : IPositionable { return pixelsFromCenter(o, y, x, UIyAnchor.Center, UIxAnchor.Center); }
	public static T pixelsFromCenter<T>(this T o, int y, int x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, 0.5f, 0.5f, x, y, ax, ay)); }
	public static T pixelsFromTopLeft<T>(this T o, int top, int left) where T : IPositionable { return Keep(o, () => Place(o, 0f, 0f, left, top, UIxAnchor.Left, UIyAnchor.Top)); }
	public static T pixelsFromTopRight<T>(this T o) where T : IPositionable { return pixelsFromTopRight(o, 0, 0); }
	public static T pixelsFromTopRight<T>(this T o, int top, int right) where T : IPositionable { return pixelsFromTopRight(o, top, right, UIyAnchor.Top, UIxAnchor.Right); }
	public static T pixelsFromTopRight<T>(this T o, int top, int right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, 1f, 0f, right, top, ax, ay)); }
	public static T pixelsFromBottomLeft<T>(this T o, int bottom, int left) where T : IPositionable { return pixelsFromBottomLeft(o, bottom, left, UIyAnchor.Bottom, UIxAnchor.Left); }
	public static T pixelsFromBottomLeft<T>(this T o, int bottom, int left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, 0f, 1f, left, bottom, ax, ay)); }
	public static T pixelsFromBottomRight<T>(this T o, int bottom, int right) where T : IPositionable { return Keep(o, () => Place(o, 1f, 1f, right, bottom, UIxAnchor.Right, UIyAnchor.Bottom)); }

	// percent ------------------------------------------------------------------------------

	public static T positionCenter<T>(this T o) where T : IPositionable { return positionFromCenter(o, 0f, 0f); }
	public static T positionFromTop<T>(this T o, float top) where T : IPositionable { return positionFromTop(o, top, 0f); }
	public static T positionFromTop<T>(this T o, float top, float x) where T : IPositionable { return positionFromTop(o, top, x, UIyAnchor.Top, UIxAnchor.Center); }
	public static T positionFromTop<T>(this T o, float top, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 0.5f, 0f, x, top, ax, ay)); }
	public static T positionFromBottom<T>(this T o, float bottom) where T : IPositionable { return positionFromBottom(o, bottom, 0f); }
	public static T positionFromBottom<T>(this T o, float bottom, float x) where T : IPositionable { return positionFromBottom(o, bottom, x, UIyAnchor.Bottom, UIxAnchor.Center); }
	public static T positionFromBottom<T>(this T o, float bottom, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 0.5f, 1f, x, bottom, ax, ay)); }
	public static T positionFromLeft<T>(this T o, float left) where T : IPositionable { return positionFromLeft(o, 0f, left); }
	public static T positionFromLeft<T>(this T o, float y, float left) where T : IPositionable { return positionFromLeft(o, y, left, UIyAnchor.Center, UIxAnchor.Left); }
	public static T positionFromLeft<T>(this T o, float y, float left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 0f, 0.5f, left, y, ax, ay)); }
	public static T positionFromRight<T>(this T o, float right) where T : IPositionable { return positionFromRight(o, 0f, right); }
	public static T positionFromRight<T>(this T o, float y, float right) where T : IPositionable { return positionFromRight(o, y, right, UIyAnchor.Center, UIxAnchor.Right); }
	public static T positionFromRight<T>(this T o, float y, float right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 1f, 0.5f, right, y, ax, ay)); }
	public static T positionFromCenter<T>(this T o, float y, float x) where T : IPositionable { return positionFromCenter(o, y, x, UIyAnchor.Center, UIxAnchor.Center); }
	public static T positionFromCenter<T>(this T o, float y, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 0.5f, 0.5f, x, y, ax, ay)); }
	public static T positionFromBottomRight<T>(this T o, float bottom, float right) where T : IPositionable { return positionFromBottomRight(o, bottom, right, UIyAnchor.Bottom, UIxAnchor.Right); }
	public static T positionFromBottomRight<T>(this T o, float bottom, float right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => PlaceFraction(o, 1f, 1f, right, bottom, ax, ay)); }
}
