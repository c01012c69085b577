using UnityEngine;

/// <summary>
/// Kept across scenes for the analytics session, which it notes when the app pauses and resumes.
/// </summary>
public class FlurryAndroidHelper : MonoBehaviour {
	protected void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	protected void OnApplicationPause(bool paused) {
		if(!paused) FlurryWrapper.StartSession("YOUR_FLURRY_API_KEY");
	}
}
