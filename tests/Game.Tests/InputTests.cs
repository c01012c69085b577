using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 1: swipes past the threshold and the W/A/S/D keys.</summary>
public class InputTests : TestScene
{
	[Fact]
	public void SwipeFiresOnceThenHoldsThenReleases()
	{
		var detector = new GameObject("Swipe").AddComponent<SwipeDetector>();
		var events = new List<string>();
		detector.OnSwipe += (s, id, v) => events.Add("swipe " + (v.x > 0 ? "right" : "left"));
		detector.OnSwipeHold += (s, id) => events.Add("hold");
		detector.OnTouchUp += (s, id) => events.Add("up");

		Host.SetTouches(Finger(100, 100, TouchPhase.Began)); Host.Step();
		Host.SetTouches(Finger(105, 100, TouchPhase.Moved)); Host.Step();
		Assert.Empty(events); // 5 px is under 0.07 inch at 160 dpi
		Host.SetTouches(Finger(140, 100, TouchPhase.Moved)); Host.Step();
		Host.SetTouches(Finger(140, 100, TouchPhase.Stationary)); Host.Step();
		Host.SetTouches(Finger(140, 100, TouchPhase.Ended)); Host.Step();

		Assert.Equal(new[] { "swipe right", "hold", "up" }, events);
	}

	[Fact]
	public void TouchOutsideTheFrameOrTooShortRaisesNothing()
	{
		var detector = new GameObject("Swipe").AddComponent<SwipeDetector>();
		detector.frame = new Rect(0, 100, 960, 540);
		int count = 0;
		detector.OnSwipe += (s, id, v) => count++;
		detector.OnTouchUp += (s, id) => count++;

		Host.SetTouches(Finger(100, 50, TouchPhase.Began)); Host.Step();
		Host.SetTouches(Finger(300, 50, TouchPhase.Ended)); Host.Step();
		Host.SetTouches(Finger(100, 200, TouchPhase.Began)); Host.Step();
		Host.SetTouches(Finger(102, 200, TouchPhase.Ended)); Host.Step();

		Assert.Equal(0, count);
	}
}
