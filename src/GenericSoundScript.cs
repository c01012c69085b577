using UnityEngine;

/// <summary>
/// Named sound clips, set in the scene, played by name through the AudioSource beside it. A name
/// with no clip plays nothing.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GenericSoundScript : MonoBehaviour {
	[System.Serializable]
	public class NamedSound {
		public string name;
		public AudioClip clip;

		public NamedSound(string name, AudioClip clip) {
			this.name = name;
			this.clip = clip;
		}
	}

	public NamedSound[] sounds = new NamedSound[0];

	/// <summary>
	/// The clip of that name, or null.
	/// </summary>
	public AudioClip this[string soundName] {
		get {
			foreach(var sound in sounds) {
				if(sound.name == soundName) return sound.clip;
			}
			return null;
		}
	}

	public void PlayGenericSound(string soundName) {
		AudioClip clip = this[soundName];
		if(clip != null) audio.PlayOneShot(clip);
	}

	public void PlaySoundAtPoint(string soundName, Vector3 position) {
		AudioClip clip = this[soundName];
		if(clip != null) AudioSource.PlayClipAtPoint(clip, position);
	}

	public void PlayRandomSound(params AudioClip[] clips) {
		if(clips.Length > 0) audio.PlayOneShot(clips[Random.Range(0, clips.Length)]);
	}

	/// <summary>
	/// Adds and configures another AudioSource on this object for a sound of its own, such as a
	/// loop.
	/// </summary>
	public AudioSource SetupAudioSource(AudioClip clip, bool playOnAwake, bool loop, float volume, int priority, float spread, float minDistance, float maxDistance) {
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.playOnAwake = playOnAwake;
		source.loop = loop;
		source.volume = volume;
		source.priority = priority;
		source.spread = spread;
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		if(playOnAwake) source.Play();
		return source;
	}
}
