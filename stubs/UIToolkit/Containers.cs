// Stand-in for UIToolkit's containers: UIAbstractContainer, UIHorizontalLayout, the touchable
// container and UIScrollableHorizontalLayout with paging, which a drag scrolls and which settles
// on a page when the finger lifts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIAbstractContainer : UIObject
{
	public enum UIContainerVerticalAlignMode { Top, Middle, Bottom, Center }

	protected readonly List<UIObject> _children = new List<UIObject>();
	protected float _width, _height;
	protected bool _suspendUpdates;
	public int spacing;
	public UIEdgeInsets edgeInsets;
	public UIContainerVerticalAlignMode verticalAlignMode = UIContainerVerticalAlignMode.Top;

	protected UIAbstractContainer(int spacing) { this.spacing = spacing; }

	public override float width { get { return _width; } }
	public override float height { get { return _height; } }

	public override bool hidden
	{
		get { return base.hidden; }
		set { base.hidden = value; foreach (var c in _children) c.hidden = value; }
	}

	public void addChild(params UIObject[] children)
	{
		foreach (var c in children) { _children.Add(c); c.parentUIObject = this; }
		if (!_suspendUpdates) layoutChildren();
	}

	/// <summary>Keeps the child where it is unless it is also removed from its toolkit.</summary>
	public void removeChild(UIObject child, bool removeFromManager)
	{
		_children.Remove(child);
		if (removeFromManager) child.destroy();
		else { var p = child.position; child.parentUIObject = null; child.position = p; }
		if (!_suspendUpdates) layoutChildren();
	}

	public void beginUpdates() { _suspendUpdates = true; }
	public void endUpdates() { _suspendUpdates = false; layoutChildren(); }

	public void matchSizeToContentSize()
	{
		_width = contentWidth;
		_height = contentHeight;
		refreshPosition();
	}

	protected float contentWidth { get { return edgeInsets.left + edgeInsets.right + _children.Sum(c => c.width) + Math.Max(0, _children.Count - 1) * spacing; } }
	protected float contentHeight { get { return edgeInsets.top + edgeInsets.bottom + (_children.Count == 0 ? 0 : _children.Max(c => c.height)); } }

	/// <summary>Left to right with spacing, each aligned vertically in the container.</summary>
	protected virtual void layoutChildren()
	{
		float x = edgeInsets.left + scrollOffset;
		float rowHeight = Math.Max(_height - edgeInsets.top - edgeInsets.bottom, _children.Count == 0 ? 0 : _children.Max(c => c.height));
		foreach (var c in _children) {
			float y = edgeInsets.top;
			if (verticalAlignMode == UIContainerVerticalAlignMode.Middle || verticalAlignMode == UIContainerVerticalAlignMode.Center) y += (rowHeight - c.height) / 2f;
			else if (verticalAlignMode == UIContainerVerticalAlignMode.Bottom) y += rowHeight - c.height;
			var o = c.originOffset;
			c.localPosition = new Vector3(x + o.x, -(y + o.y), c.localPosition.z);
			x += c.width + spacing;
		}
	}

	protected virtual float scrollOffset { get { return 0f; } }

	public override void destroy()
	{
		foreach (var c in _children.ToList()) c.destroy();
		base.destroy();
	}
}

public class UIHorizontalLayout : UIAbstractContainer
{
	public UIHorizontalLayout(int spacing) : base(spacing) { }
}

public abstract class UIAbstractTouchableContainer : UIAbstractContainer, ITouchable
{
	protected UIToolkit _manager;
	protected float _scrollPosition;
	protected bool _isDragging;
	protected ITouchable _activeTouchable;
	protected float _deltaTouch;
	protected const float TOUCH_MAX_DELTA_FOR_ACTIVATION = 5f;
	/// <summary>Called when a drag has settled.</summary>
	public Action onScrollEnd;
	public bool highlighted { get; set; }

	protected UIAbstractTouchableContainer(UIToolkit manager, int spacing) : base(spacing)
	{
		_manager = manager;
		client.transform.parent = manager.transform;
		manager.register(this);
	}

	public void setSize(float width, float height) { _width = width; _height = height; layoutChildren(); }

	public Rect touchFrame { get { return screenFrame; } }
	public bool hitTest(Vector2 point) { return touchFrame.Contains(point); }
	public bool acceptsTouches { get { return visible; } }
	public ITouchable touchOwner { get { return this; } }
	protected override float scrollOffset { get { return _scrollPosition; } }

	/// <summary>The child touchable under the finger gets the tap unless the finger drags.</summary>
	public virtual void onTouchBegan(Touch touch, Vector2 touchPos)
	{
		_isDragging = false;
		_deltaTouch = 0f;
		_activeTouchable = null;
		foreach (var c in _children.OfType<ITouchable>().Concat(AllTouchables()))
			if (c.acceptsTouches && c.hitTest(touchPos)) { _activeTouchable = c; break; }
		if (_activeTouchable != null) _activeTouchable.onTouchBegan(touch, touchPos);
	}

	IEnumerable<ITouchable> AllTouchables()
	{
		return _manager.touchables.Where(t => t != this && t.touchOwner == this);
	}

	public virtual void onTouchMoved(Touch touch, Vector2 touchPos)
	{
		_deltaTouch += touch.deltaPosition.x;
		if (!_isDragging && Math.Abs(_deltaTouch) > TOUCH_MAX_DELTA_FOR_ACTIVATION) {
			_isDragging = true;
			if (_activeTouchable != null) { _activeTouchable.highlighted = false; _activeTouchable = null; }
		}
		if (_isDragging) { _scrollPosition += touch.deltaPosition.x; layoutChildren(); }
	}

	public virtual void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		if (_activeTouchable != null) _activeTouchable.onTouchEnded(touch, touchPos, _activeTouchable.hitTest(touchPos));
		_activeTouchable = null;
	}
}

public class UIScrollableHorizontalLayout : UIAbstractTouchableContainer
{
	public bool pagingEnabled;
	public float pageWidth;
	UIAnimationRunner scroll;

	public UIScrollableHorizontalLayout(UIToolkit manager, int spacing) : base(manager, spacing) { }

	float minScroll { get { return Math.Min(0f, _width - contentWidth); } }
	/// <summary>Pages are laid out, and stepped, a page width plus the spacing apart.</summary>
	float pageStep { get { return pageWidth + spacing; } }

	public int getPageNumber() { return pageWidth <= 0f ? 0 : Mathf.RoundToInt(-_scrollPosition / pageStep); }

	public void scrollTo(int newPosition, bool animated)
	{
		float target = Mathf.Clamp(newPosition, minScroll, 0f);
		if (scroll != null) scroll.stopped = true;
		if (!animated) { _scrollPosition = target; layoutChildren(); return; }
		scroll = new UIAnimationRunner();
		UI.instance.StartCoroutine(scroll.Run(this, target));
	}

	public void scrollToPage(int page) { scrollTo(-Mathf.RoundToInt(page * pageStep), true); }

	/// <summary>After a drag a paged scroller settles on the next page in the drag's direction.</summary>
	public override void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		bool dragged = _isDragging;
		base.onTouchEnded(touch, touchPos, touchWasInsideTouchFrame);
		_isDragging = false;
		if (!dragged) return;
		if (pagingEnabled && pageWidth > 0f) {
			int page = Mathf.Clamp(_deltaTouch < 0 ? Mathf.CeilToInt(-_scrollPosition / pageStep) : Mathf.FloorToInt(-_scrollPosition / pageStep), 0, int.MaxValue);
			scrollToPage(page);
		}
		else scrollTo(Mathf.RoundToInt(_scrollPosition), false);
	}

	internal void setScroll(float value) { _scrollPosition = value; layoutChildren(); }

	internal class UIAnimationRunner
	{
		internal bool stopped;
		internal IEnumerator Run(UIScrollableHorizontalLayout layout, float target)
		{
			float from = layout._scrollPosition, t = 0f, duration = 0.3f;
			while (!stopped && t < duration) {
				t += Time.unscaledDeltaTime;
				layout.setScroll(Mathf.Lerp(from, target, Easing.Quartic.easeOut(Mathf.Clamp01(t / duration))));
				yield return null;
			}
			if (stopped) yield break;
			layout.setScroll(target);
			if (layout.onScrollEnd != null) layout.onScrollEnd();
		}
	}
}
