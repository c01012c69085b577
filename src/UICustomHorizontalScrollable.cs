using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level pages' paged scroller: a drag past minTouchActivate pixels tells onTouchMinReach
/// once, so the menu can ignore the tap that ends a swipe.
/// </summary>
public class UICustomHorizontalScrollable : UIScrollableHorizontalLayout {
	public float minTouchActivate = 10f;
	public bool clipping = true;

	public delegate void TouchEvent();

	public TouchEvent onTouchMinReach;

	private float dragged;
	private bool reached;

	public UICustomHorizontalScrollable(UIToolkit manager, int spacing) : base(manager, spacing) {
	}

	public override void onTouchBegan(Touch touch, Vector2 touchPos) {
		dragged = 0f;
		reached = false;
		base.onTouchBegan(touch, touchPos);
	}

	public override void onTouchMoved(Touch touch, Vector2 touchPos) {
		dragged += touch.deltaPosition.x;
		if(!reached && Mathf.Abs(dragged) > minTouchActivate) {
			reached = true;
			if(onTouchMinReach != null) onTouchMinReach();
		}
		base.onTouchMoved(touch, touchPos);
	}

	/// <summary>
	/// Takes every child out and destroys it.
	/// </summary>
	public void Clear() {
		foreach(UIObject child in new List<UIObject>(_children)) {
			removeChild(child, true);
		}
	}
}
