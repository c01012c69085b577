using UnityEngine;

/// <summary>
/// Which way the screen may turn. Callers lock it before setting Screen.orientation themselves.
/// </summary>
public static class ScreenRotationManager {
	/// <summary>
	/// Stops auto-rotation; the current orientation stays until a caller sets another.
	/// </summary>
	public static void Lock() {
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
	}

	/// <summary>
	/// Lets the screen turn between the two landscape sides only.
	/// </summary>
	public static void AutoRotateLandscape() {
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	/// <summary>
	/// The portrait side the device is held in, upright unless it is upside down now.
	/// </summary>
	public static ScreenOrientation preferredPortrait {
		get {
			return Screen.orientation == ScreenOrientation.PortraitUpsideDown ? ScreenOrientation.PortraitUpsideDown : ScreenOrientation.Portrait;
		}
	}

	/// <summary>
	/// The landscape side the device is held in, left unless it is right now.
	/// </summary>
	public static ScreenOrientation preferredLandscape {
		get {
			return Screen.orientation == ScreenOrientation.LandscapeRight ? ScreenOrientation.LandscapeRight : ScreenOrientation.LandscapeLeft;
		}
	}
}
