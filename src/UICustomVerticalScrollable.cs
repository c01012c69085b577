/*
 * Extends a vertical scroll layout with touch callbacks, optional clipping of partly visible
 * children, a scrollbar and a hide toggle. The touch handlers share the drag state inherited from
 * the base. onTouchBegan resets it, and onTouchMoved accumulates delta, rubber-bands overscroll
 * and records velocities. onTouchEnded either finishes a child's touch or starts deceleration.
 * BuildSidebar creates the bar sprites and starts UpdateScrollbar, which follows the scroll
 * position until DestroyScrollbar clears its flag.
 */
using UnityEngine;

public class UICustomVerticalScrollable : UIScrollableVerticalLayout {
	
	public delegate void TouchEvent();
	
	public TouchEvent onTouchStart;
	public TouchEvent onTouchStop;
	public TouchEvent onTouchMinReach;
	
	public bool clipping = false;
	public float minTouchActivate = 3f;
	
	private bool minTouchActivated = false;
	
	
	private UISprite frontBarSprite;
	private UISprite backBarSprite;
	private bool scrollBarEnabled = false;
	private Vector3 unhiddenPosition;
	
	public UICustomVerticalScrollable( UIToolkit manager, int spacing ) : base( manager, spacing ) {}
	
	override protected void clipChild( UISprite child ) {
		if( clipping == false || child == null ) return;
		
		// Frame edges are negated to compare with child y values; topBool holds when the child's
		// top edge lies inside the frame, bottomBool when its bottom edge does.
		bool topBool = child.position.y < -touchFrame.yMin && child.position.y > -touchFrame.yMax;
		bool bottomBool = child.position.y - child.height < -touchFrame.yMin && child.position.y - child.height > -touchFrame.yMax;
		
		if( topBool && bottomBool ) {
			if( child.clipped ) {
				//Clear clipping
				child.clipped = false;
			}
			child.hidden = false;
		}
		else if( topBool || bottomBool ) {
			child.beginUpdates();
			child.hidden = false;
			if( topBool ) {
				//Clip bottom
				float height = child.position.y + touchFrame.yMax;
				// Visible height is the part above the frame's lower edge, e.g. yMax 300 with the
				// top at -250 leaves 50; sizes are divided by scale before clipping.
				child.uvFrameClipped = child.uvFrame.rectClippedToBounds( child.width/child.scale.x, height/child.scale.y, UIClippingPlane.Bottom, child.manager.textureSize );
				child.setClippedSize( (child.width)/child.scale.x, height/child.scale.y, UIClippingPlane.Bottom );
			}
			else {
				//Clip top
				float height = child.height - child.position.y - touchFrame.yMin;
				child.uvFrameClipped = child.uvFrame.rectClippedToBounds( child.width/child.scale.x, height/child.scale.y, UIClippingPlane.Top, child.manager.textureSize );
				child.setClippedSize( (child.width)/child.scale.x, height/child.scale.y, UIClippingPlane.Top );
			}
			child.endUpdates();
		}
		else {
			child.hidden = true;
		}
		
		base.recurseAndClipChildren( child );
	}
	
	override public void onTouchBegan( Touch touch, Vector2 touchPos ) {
		if( _activeTouchable != null ) {
			_activeTouchable.highlighted = false;
			_activeTouchable = null;
		}
		
		_deltaTouch = 0;
		_isDragging = true;
		_velocities.Clear();
		minTouchActivated = false;
		
		_manager.StartCoroutine( checkDelayedContentTouch() );
		if (onTouchStart != null) {
			onTouchStart();
		}
		
	}
	
	override public void onTouchMoved( Touch touch, Vector2 touchPos ) {
		_deltaTouch += touch.deltaPosition.y;
		_lastTouch = touch;

		// Fires once per touch when the accumulated drag passes minTouchActivate, 3 by default.
		if (!minTouchActivated && onTouchMinReach != null && Mathf.Abs(_deltaTouch) > minTouchActivate) {
			onTouchMinReach();
			minTouchActivated = true;
		}
		
		if( _activeTouchable != null && Mathf.Abs( _deltaTouch ) > TOUCH_MAX_DELTA_FOR_ACTIVATION ) {
			_activeTouchable.onTouchEnded( touch, touchPos, true );
			_activeTouchable = null;
		}
		
		float newScrollPosition = _scrollPosition - touch.deltaPosition.y;
		// Valid scroll positions run from _minEdgeInset.y up to 0.
		_isDraggingPastExtents = newScrollPosition > 0 || newScrollPosition < _minEdgeInset.y;
		if( _isDraggingPastExtents ) {
			float dist = 0;	// Distance that we are dragging past an edge.
			if( newScrollPosition > 0 )	// Top
				dist = newScrollPosition;
			else	// Bottom
				dist = Mathf.Abs( _contentHeight + newScrollPosition - height );
			
			// This ratio function is just something I came up with.
			float ratio = dist / height;
			// Overscroll damping is 0.04 raised to dist/height: at the edge the full delta
			// applies, half a height past it only 0.2 of it, a full height past it 0.04.
			newScrollPosition = _scrollPosition - touch.deltaPosition.y * Mathf.Pow( 0.04f, ratio );
		}
		_scrollPosition = newScrollPosition;
		layoutChildren();
		
		// Add it to the current velocities
		if( _velocities.Count == 3 )
			_velocities.Dequeue();
		// Keeps the three most recent velocities, in units per second, for deceleration.
		_velocities.Enqueue( touch.deltaPosition.y / Time.deltaTime );
	}
	
	override public void onTouchEnded( Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame ) {
		_isDragging = false;
		
		if (onTouchStop != null) {
			onTouchStop();
		}
		
		if( _activeTouchable != null ) {
			if( onScrollEnd != null ) onScrollEnd();	// Only called if a child object was touched first.  HACK
			_activeTouchable.onTouchEnded( touch, touchPos, true );
			_activeTouchable.highlighted = false;
			_activeTouchable = null;
		}
		else {
			_manager.StartCoroutine( decelerate() );
		}
	}
	
	public void BuildSidebar (UIToolkit manager, string spriteName, float width, int depth) {
		float diff = 0;
		diff = Mathf.Abs(_contentHeight) - height;
		// No bar is built unless the content is taller than the view.
		if (diff <= 0) {
			return;
		}
		
		backBarSprite = manager.addSprite(spriteName, 0, 0, depth);
		backBarSprite.setSize(width, height);
		backBarSprite.SetPosition(new Vector2(touchFrame.x + touchFrame.width, position.y));
		frontBarSprite = manager.addSprite(spriteName, 0, 0, depth-1);
		// Thumb height is the view height minus the overflow, at least a tenth of the view: height
		// 400 with content 600 gives 200, with content 5000 gives 40.
		frontBarSprite.setSize(width, Mathf.Max(height-diff, height*0.1f));
		frontBarSprite.parentUIObject = backBarSprite;
		frontBarSprite.positionFromTop(0);
		
		frontBarSprite.color = new Color(0.5f, 0.5f, 0.5f);
		
		scrollBarEnabled = true;

		manager.StartCoroutine(UpdateScrollbar());
	}
	
	public void DestroyScrollbar () {
		if (backBarSprite != null) {
			backBarSprite.destroy();
			backBarSprite = null;
		}
		if (frontBarSprite != null) {
			frontBarSprite.destroy();
			frontBarSprite = null;
		}
		// Clearing the flag ends UpdateScrollbar's loop at its next check, before it reads the
		// released sprite.
		scrollBarEnabled = false;
		
		_manager.StopCoroutine("UpdateScrollbar");
	}
	
	private System.Collections.IEnumerator UpdateScrollbar () {
		while (scrollBarEnabled) {
			// The fraction is 0 at the top and 1 at the bottom extent; Mathf.Lerp clamps it, so
			// overscroll keeps the thumb at an end.
			float newPosition =Mathf.Lerp(position.y, position.y-(height-frontBarSprite.height), _scrollPosition/_minEdgeInset.y );
			frontBarSprite.SetPosition(new Vector2(frontBarSprite.position.x, newPosition));
			yield return null;
		}
	}
	
	public void ToggleHiddenScrollable (bool hide) {
		if (hide) {
			hidden = true;
			unhiddenPosition = position;
			this.position = new Vector3(position.x, position.y, position.z+15);
		}
		else {
			hidden = false;
			// A zero vector means no position was saved, so showing before any hide leaves the
			// position as is.
			if (unhiddenPosition != Vector3.zero) {
				this.position = unhiddenPosition;
			}
		}
	}
}
