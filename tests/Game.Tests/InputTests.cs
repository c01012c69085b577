/*
 * Checks that SwipeDetector raises neither OnSwipe nor OnTouchUp when a touch begins outside its
 * frame or moves too little.
 */
using UnityEngine;
using Xunit;

/// <summary>The swipe detector's frame and threshold (PlatformerTests drive the controls).</summary>
public class InputTests : TestScene
{
	[Fact]
	public void TouchOutsideTheFrameOrTooShortRaisesNothing()
	{
		var detector = new GameObject("Swipe").AddComponent<SwipeDetector>();
		// The frame spans y 100 to 640, so the touch at y 50 lies outside it; the touch at y 200
		// is inside but moves only 2 pixels.
		detector.frame = new Rect(0, 100, 960, 540);
		int count = 0;
		// Both handlers bump the same counter, so the final 0 covers both events.
		detector.OnSwipe += (s, id, v) => count++;
		detector.OnTouchUp += (s, id) => count++;

		// A step follows each SetTouches so that the detector sees began and ended on separate
		// frames.
		Host.SetTouches(Finger(100, 50, TouchPhase.Began)); Host.Step();
		Host.SetTouches(Finger(300, 50, TouchPhase.Ended)); Host.Step();
		Host.SetTouches(Finger(100, 200, TouchPhase.Began)); Host.Step();
		Host.SetTouches(Finger(102, 200, TouchPhase.Ended)); Host.Step();

		Assert.Equal(0, count);
	}
}
