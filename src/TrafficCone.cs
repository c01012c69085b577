/*
 * Traffic cone that rocks while the player stands in it and slows them. An attacking player knocks
 * it flying instead. Once knocked away, it spins along a launched arc, ignores any further
 * contact, and destroys itself after falling two units below the bottom edge of the view.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(OTSprite))]
[RequireComponent(typeof(PlatformSound))]
public class TrafficCone : MonoBehaviour {
	public enum State {
		Sitting,
		Shaking,
		Kill
	}
	private State state;

	private PlatformPlayer _player;
	private PlatformSound _sound;

	private Vector3 velocity;
	private Vector3 appliedVelocity;

	private float shakeTimer;

	public float rotationVel = 60.0f;
	
	void Awake() {
		_sound = GetComponent<PlatformSound>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		state = State.Sitting;
	}

	protected void Start() {
		GetComponent<OTSprite>().enabled = false;
	}
	
	void Update () {

		switch(state) {
		case State.Kill:
			// Each frame velocity.y drops by 0.2 while x stays the same, because appliedVelocity.x
			// is zero. For example, a cone launched at 3.5 upward stops rising after about 18
			// frames.
			velocity = new Vector3(velocity.x + appliedVelocity.x, velocity.y - appliedVelocity.y, 0.0f);
			transform.Translate(velocity * Time.deltaTime, Space.World);

			transform.Rotate(new Vector3(0, 0, (rotationVel * Time.deltaTime)));
			break;
		case State.Shaking:
			// Spin reverses every 0.2 seconds. The first flip comes 0.1 seconds after entry, half
			// a swing, so the cone rocks around upright.
			if (shakeTimer < Time.time) {
				rotationVel = -rotationVel;
				shakeTimer = Time.time + 0.2f;
			}
			
			transform.Rotate(new Vector3(0, 0, (rotationVel * Time.deltaTime)));
			break;
		}
		
	}

	public void OnTriggerStay(Collider other) {
		if (other.tag == "Player" && state != State.Kill) {
			if (_player.CheckAttacking()) {
				state = State.Kill;
				_player.State = PlayerState.Normal;
				_player.AttackMadeContact();
				StartCoroutine(KillObject());
				collider.enabled = false;
				GetComponent<OTSprite>().depth = -1;
				_sound.PlayGenericSound("Break");
				// Launch speed is 4.5 to 6.5 sideways and 2.5 to 4.5 upward, mirrored below when
				// the player faces left.
				velocity = new Vector3(Random.Range(0.0f, 2.0f) + 4.5f, Random.Range(0.0f, 2.0f) + 2.5f, 0);
				appliedVelocity = new Vector3(0, 0.2f, 0);
				// Integer Random.Range gives -50 to 49, and the 10 added below keeps the spin at
				// least 10 in size. For example, 0 becomes 10 and -3 becomes -13.
				rotationVel = Random.Range(-50, 50);

				if (rotationVel >= 0)
					rotationVel += 10;
				else
					rotationVel -= 10;

				if (_player.Facing == PlayerDirection.Left) {
					velocity = new Vector3(-velocity.x, velocity.y, velocity.z);
					appliedVelocity = new Vector3(-appliedVelocity.x, appliedVelocity.y, appliedVelocity.z);
				}
			} else {
				_player.State = PlayerState.Slowed;
			}
		}
	}

	public void OnTriggerEnter(Collider other) {

		if (other.CompareTag("Player")) {
			if (state != State.Kill) {
				_sound.PlayGenericSound("Tilt");
				state = State.Shaking;
				shakeTimer = Time.time + 0.1f;
			}
		}
	}

	public void OnTriggerExit(Collider other) {

		if (other.CompareTag("Player")) {
			if (state == State.Shaking) {
				state = State.Sitting;
				_player.State = PlayerState.Normal;
				GetComponent<OTSprite>().rotation = 0;
			}
		}
	}

	public IEnumerator KillObject() {

		float bottomBounds = OT.view.worldBounds.yMin - 2.0f;

		while (transform.position.y > bottomBounds) {
			yield return null;
		}

		Destroy(gameObject);
	}

}
