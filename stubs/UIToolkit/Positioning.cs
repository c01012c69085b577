// Stand-in for UIToolkit's positioning helpers on IPositionable: pixelsFrom... and
// positionFrom... (fractions of the parent's size, or of the screen's without a parent). Offsets
// are given y first; the element's anchor point is put at the offset from the named side, and a
// second fraction runs from the centre along the other axis.
using System;
using UnityEngine;

public static class IPositionableExtensions
{
	static Vector2 ParentSize(IPositionable o)
	{
		var p = o.parentUIObject;
		return p != null ? new Vector2(p.width, p.height) : new Vector2(Screen.width, Screen.height);
	}

	/// <summary>Puts the element's anchor at (x, y) pixels from its parent's top-left, y down.</summary>
	static void Place(IPositionable o, float x, float y, UIxAnchor ax, UIyAnchor ay)
	{
		float left = ax == UIxAnchor.Center ? x - o.width / 2f : ax == UIxAnchor.Right ? x - o.width : x;
		float top = ay == UIyAnchor.Center ? y - o.height / 2f : ay == UIyAnchor.Bottom ? y - o.height : y;
		var origin = o.originOffset;
		var parentOrigin = o.parentUIObject != null ? o.parentUIObject.originOffset : Vector2.zero;
		o.localPosition = new Vector3(left + origin.x - parentOrigin.x, -(top + origin.y - parentOrigin.y), o.localPosition.z);
	}

	static T Keep<T>(T o, Action place) where T : IPositionable
	{
		o.positioning = place;
		place();
		return o;
	}

	// pixels -------------------------------------------------------------------------------

	public static T pixelsFromTop<T>(this T o, int top) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x / 2f, top, UIxAnchor.Center, UIyAnchor.Top)); }
	public static T pixelsFromTop<T>(this T o, int top, int left) where T : IPositionable { return Keep(o, () => Place(o, left, top, UIxAnchor.Left, UIyAnchor.Top)); }
	public static T pixelsFromBottom<T>(this T o, int bottom) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x / 2f, ParentSize(o).y - bottom, UIxAnchor.Center, UIyAnchor.Bottom)); }
	public static T pixelsFromBottom<T>(this T o, int bottom, int left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, left, ParentSize(o).y - bottom, ax, ay)); }
	public static T pixelsFromLeft<T>(this T o, int left) where T : IPositionable { return Keep(o, () => Place(o, left, ParentSize(o).y / 2f, UIxAnchor.Left, UIyAnchor.Center)); }
	public static T pixelsFromRight<T>(this T o, int right) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x - right, ParentSize(o).y / 2f, UIxAnchor.Right, UIyAnchor.Center)); }
	public static T pixelsFromCenter<T>(this T o, int y, int x) where T : IPositionable { return pixelsFromCenter(o, y, x, UIyAnchor.Center, UIxAnchor.Center); }
	public static T pixelsFromCenter<T>(this T o, int y, int x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x / 2f + x, ParentSize(o).y / 2f + y, ax, ay)); }
	public static T pixelsFromTopLeft<T>(this T o, int top, int left) where T : IPositionable { return Keep(o, () => Place(o, left, top, UIxAnchor.Left, UIyAnchor.Top)); }
	public static T pixelsFromTopRight<T>(this T o) where T : IPositionable { return pixelsFromTopRight(o, 0, 0); }
	public static T pixelsFromTopRight<T>(this T o, int top, int right) where T : IPositionable { return pixelsFromTopRight(o, top, right, UIyAnchor.Top, UIxAnchor.Right); }
	public static T pixelsFromTopRight<T>(this T o, int top, int right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x - right, top, ax, ay)); }
	public static T pixelsFromBottomLeft<T>(this T o, int bottom, int left) where T : IPositionable { return pixelsFromBottomLeft(o, bottom, left, UIyAnchor.Bottom, UIxAnchor.Left); }
	public static T pixelsFromBottomLeft<T>(this T o, int bottom, int left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, left, ParentSize(o).y - bottom, ax, ay)); }
	public static T pixelsFromBottomRight<T>(this T o, int bottom, int right) where T : IPositionable { return Keep(o, () => Place(o, ParentSize(o).x - right, ParentSize(o).y - bottom, UIxAnchor.Right, UIyAnchor.Bottom)); }

	// percent: a second offset runs from the parent's centre along the other axis -------------

	public static T positionCenter<T>(this T o) where T : IPositionable { return positionFromCenter(o, 0f, 0f); }
	public static T positionFromTop<T>(this T o, float top) where T : IPositionable { return positionFromTop(o, top, 0f); }
	public static T positionFromTop<T>(this T o, float top, float x) where T : IPositionable { return positionFromTop(o, top, x, UIyAnchor.Top, UIxAnchor.Center); }
	public static T positionFromTop<T>(this T o, float top, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, (0.5f + x) * ParentSize(o).x, top * ParentSize(o).y, ax, ay)); }
	public static T positionFromBottom<T>(this T o, float bottom) where T : IPositionable { return positionFromBottom(o, bottom, 0f); }
	public static T positionFromBottom<T>(this T o, float bottom, float x) where T : IPositionable { return positionFromBottom(o, bottom, x, UIyAnchor.Bottom, UIxAnchor.Center); }
	/// <summary>The fraction runs down the screen from the bottom edge: negative is inwards.</summary>
	public static T positionFromBottom<T>(this T o, float bottom, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, (0.5f + x) * ParentSize(o).x, (1f + bottom) * ParentSize(o).y, ax, ay)); }
	public static T positionFromLeft<T>(this T o, float left) where T : IPositionable { return positionFromLeft(o, 0f, left); }
	public static T positionFromLeft<T>(this T o, float y, float left) where T : IPositionable { return positionFromLeft(o, y, left, UIyAnchor.Center, UIxAnchor.Left); }
	public static T positionFromLeft<T>(this T o, float y, float left, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, left * ParentSize(o).x, (0.5f + y) * ParentSize(o).y, ax, ay)); }
	public static T positionFromRight<T>(this T o, float right) where T : IPositionable { return positionFromRight(o, 0f, right); }
	public static T positionFromRight<T>(this T o, float y, float right) where T : IPositionable { return positionFromRight(o, y, right, UIyAnchor.Center, UIxAnchor.Right); }
	public static T positionFromRight<T>(this T o, float y, float right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, (1f - right) * ParentSize(o).x, (0.5f + y) * ParentSize(o).y, ax, ay)); }
	public static T positionFromCenter<T>(this T o, float y, float x) where T : IPositionable { return positionFromCenter(o, y, x, UIyAnchor.Center, UIxAnchor.Center); }
	public static T positionFromCenter<T>(this T o, float y, float x, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, (0.5f + x) * ParentSize(o).x, (0.5f + y) * ParentSize(o).y, ax, ay)); }
	/// <summary>Offsets from the bottom-right corner, negative inwards.</summary>
	public static T positionFromBottomRight<T>(this T o, float bottom, float right) where T : IPositionable { return positionFromBottomRight(o, bottom, right, UIyAnchor.Bottom, UIxAnchor.Right); }
	public static T positionFromBottomRight<T>(this T o, float bottom, float right, UIyAnchor ay, UIxAnchor ax) where T : IPositionable { return Keep(o, () => Place(o, (1f + right) * ParentSize(o).x, (1f + bottom) * ParentSize(o).y, ax, ay)); }
}
