using UnityEngine;

/// <summary>
/// Debug builds only: counts frames per second across scenes and logs the rate every few seconds.
/// </summary>
public class FrameCounter : MonoBehaviour {
	public float interval = 5f;

	private float since;
	private int frames;

	protected void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	protected void Update() {
		frames++;
		since += Time.unscaledDeltaTime;
		if(since >= interval) {
			Debug.Log(string.Format("[fps] {0:F1}", frames / since));
			frames = 0;
			since = 0f;
		}
	}
}
