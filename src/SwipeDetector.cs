/*
 * Turns raw touches into swipe events. Each touch that begins inside frame is tracked by finger
 * id. OnSwipe fires once when the touch moves farther from its start than swipeThreshold inches.
 * After that, OnSwipeHold fires on every moved or stationary frame, and OnTouchUp fires when the
 * finger lifts. Touches that never cross the threshold raise no event.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeDetector : MonoBehaviour
{
	/// <summary>
	/// Entries are added on Began inside frame and removed on Ended or Canceled.
	/// </summary>
	Dictionary<int, TouchTrackingInfo> _trackingInfo;

	private class TouchTrackingInfo
	{
		public Vector2 startPosition;
		public double startTime;

		/// <summary>
		/// Set once OnSwipe has fired, which stops any further OnSwipe for this touch.
		/// </summary>
		public bool eventFired;

		public TouchTrackingInfo( Vector2 position, double time )
		{
			this.startPosition = position;
			this.startTime = time;
		}
	}

	/// <summary>
	/// Converted to pixels with Screen.dpi: at 326 dpi, 0.07 inches is about 22.8 pixels. A dpi of
	/// 0 makes the threshold 0, so any movement is a swipe.
	/// </summary>
	public float swipeThreshold = 0.07f;	// inches
	public double tapDelay = 0.1;

	/// <summary>
	/// Uses the same pixel coordinates as Touch.position and takes the screen size when the
	/// component is created.
	/// </summary>
	public Rect frame = new Rect( 0, 0, Screen.width, Screen.height );

	public event System.Action<object,int,Vector2> OnSwipe;
	public event System.Action<object,int> OnSwipeHold;
	public event System.Action<object,int> OnTouchUp;

	public float PixelThreshold
	{
		get { return swipeThreshold * Screen.dpi; }
	}

	public float SqrPixelThreshold
	{
		// Squared so the distance can be compared through sqrMagnitude without a square root.
		get { return this.PixelThreshold * this.PixelThreshold; }
	}

	void Awake()
	{
		this._trackingInfo = new Dictionary<int, TouchTrackingInfo>();
	}

	void Update()
	{
		for( int i = 0 ; i < Input.touchCount ; i++ ) {
			var touch = Input.GetTouch(i);

			switch( touch.phase ) {
			case TouchPhase.Began:
				// is in frame
				if( this.frame.Contains(touch.position) ) {
					var info = new TouchTrackingInfo( touch.position, Time.time );
					this._trackingInfo.Add( touch.fingerId, info );
				}
				break;

			case TouchPhase.Stationary:
			case TouchPhase.Moved:
				if( this._trackingInfo.ContainsKey(touch.fingerId) ) {
					if( this._trackingInfo[touch.fingerId].eventFired ) {
						if( this.OnSwipeHold != null ) this.OnSwipeHold( this, touch.fingerId );
					}
					else this.DetectAndFire( this._trackingInfo[touch.fingerId], touch );
				}
				break;

			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if( this._trackingInfo.ContainsKey(touch.fingerId) ) {
					var info = this._trackingInfo[touch.fingerId];
					this._trackingInfo.Remove(touch.fingerId);

					// The last check on release catches a swipe whose movement first shows in the
					// ending frame, so OnSwipe fires before OnTouchUp.
					this.DetectAndFire( info, touch );
					if( info.eventFired ) {
						if( this.OnTouchUp != null ) this.OnTouchUp( this, touch.fingerId );
					}
				}

				break;
			}
		}
	}

	void DetectAndFire( TouchTrackingInfo info, Touch touch )
	{
		if( info.eventFired ) {
			return;
		}

		var dist = touch.position - info.startPosition;
		if( dist.sqrMagnitude > this.SqrPixelThreshold ) {
			// The vector passed is the full movement from the start position to the current
			// position, in pixels.
			if( this.OnSwipe != null ) this.OnSwipe( this, touch.fingerId, touch.position - info.startPosition );
			info.eventFired = true;
		}
	}
}
