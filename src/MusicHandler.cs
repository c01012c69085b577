using UnityEngine;

/// <summary>
/// The level music on the object named "MusicHandler", played when the Music setting is on. It
/// starts by itself only while enabled.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicHandler : MonoBehaviour {
	protected void Start() {
		Play();
	}

	public void Play() {
		if(UserPrefs.Boolean["Music"] && !audio.isPlaying) {
			audio.loop = true;
			audio.Play();
		}
	}

	public void Stop() {
		audio.Stop();
	}
}
