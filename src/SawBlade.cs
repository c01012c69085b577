/*
 * Saw blade hazard with a looping saw sound. It plays a hit sound and injures the player on every
 * physics step they overlap it while vulnerable. Unless it is stationary, a coroutine glides it
 * back and forth along one axis, centred on its start position and spanning distance in total. The
 * editor draws that path when the object is selected.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlatformSound))]
[RequireComponent(typeof(OTSprite))]
public class SawBlade : MonoBehaviour {
	public enum MovePattern {
		Horizontal,
		Vertical	
	}
	
	public MovePattern movePattern;

	public float smoothAmount = 1.0f;
	public float maxSpeed = 1.0f;
	public float distance = 5.0f;
	public float stopPoint = 0.01f;

	public bool stationary = false;
	public bool reverseDirection = false;

	public float loopVolume = 0.2f;
	public float loopMaxDist = 13.0f;
	public float loopMinDist = 1.0f;

	private PlatformSound _sound;
	private AudioSource sawLoop;

	private Vector2 startPos;
	private float velocity;

	private PlatformPlayer _player;

	void OnDrawGizmosSelected() {
		if (!stationary) {
			switch (movePattern) {
				case MovePattern.Horizontal:
					Gizmos.DrawLine(new Vector3(transform.position.x-distance/2, transform.position.y, transform.position.z), new Vector3(transform.position.x+distance/2, transform.position.y, transform.position.z));
					break;
				case MovePattern.Vertical:
					Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y-distance/2, transform.position.z), new Vector3(transform.position.x, transform.position.y+distance/2, transform.position.z));
					break;
			}

		}
	}

	void Awake() {
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sound = GetComponent<PlatformSound>();

		// The path is centred on this point as it stands in Awake.
		startPos.x = transform.position.x;
		startPos.y = transform.position.y;

		// The loop uses the public loop settings and priority 128, and logarithmic rolloff is set
		// on the returned source.
		sawLoop = _sound.SetupAudioSource(_sound["Loop"], false, true, loopVolume, 128, audio.spread, loopMinDist, loopMaxDist);
		sawLoop.rolloffMode = AudioRolloffMode.Logarithmic;
		sawLoop.Play();
	}

	void Start () {
		GetComponent<OTSprite>().enabled = false;
		if (!stationary) {
			StartCoroutine(MoveSaw());
		}
	}

	void OnTriggerStay(Collider other) {
		if (other.tag == "Player" && _player.Vulnerable) {
			_sound.PlayGenericSound("Hit");
			_player.Injure(DamageElement.Normal);
		}
	}

	IEnumerator MoveSaw() {
		float newPos;

		while(true) {
			switch (movePattern) {
				case MovePattern.Horizontal:
					if (!reverseDirection) {
						// SmoothDamp eases toward the far end at no more than maxSpeed and carries
						// its speed between frames in velocity. That single field is shared by
						// both directions and both axes.
						newPos = Mathf.SmoothDamp(transform.position.x, startPos.x + distance/2.0f, ref velocity, smoothAmount, maxSpeed);
					} 
					else {
						newPos = Mathf.SmoothDamp(transform.position.x, startPos.x - distance/2.0f, ref velocity, smoothAmount, maxSpeed);
					}

					transform.position = new Vector3(newPos, transform.position.y, transform.position.z);

					// Turns stopPoint short of the end because SmoothDamp only approaches its
					// target. For example, with start 0, distance 5 and stopPoint 0.01, it
					// reverses above 2.49 and again below -2.49.
					if (transform.position.x > startPos.x + ((distance/2.0f) - stopPoint)) {
						reverseDirection = true;
					} else if (transform.position.x < startPos.x - ((distance/2.0f) - stopPoint)) {
						reverseDirection = false;
					}

					break;

				case MovePattern.Vertical:
					if (!reverseDirection) {
						newPos = Mathf.SmoothDamp(transform.position.y, startPos.y + distance/2.0f, ref velocity, smoothAmount, maxSpeed);
					} 
					else {
						newPos = Mathf.SmoothDamp(transform.position.y, startPos.y - distance/2.0f, ref velocity, smoothAmount, maxSpeed);
					}

					transform.position = new Vector3(transform.position.x, newPos, transform.position.z);

					if (transform.position.y > startPos.y + ((distance/2.0f) - stopPoint)) {
						reverseDirection = true;
					} else if (transform.position.y < startPos.y - ((distance/2.0f) - stopPoint)) {
						reverseDirection = false;
					}

					break;
			}
			// Waits one frame between steps, so the blade advances once per rendered frame.
			yield return null;
		}
	}
}
