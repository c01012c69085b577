/*
 * Keeps a bird hidden until the player touches it, then flies it away from the player and destroys
 * it once it rises above the view. ScareBird sets the horizontal direction, widens the trigger and
 * starts BirdFly, which moves the sprite each frame. Contact with layer 14 instead hands movement
 * over to DarknessPull.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// City bird.
/// </summary>
[RequireComponent(typeof(GenericSoundScript))]
[RequireComponent(typeof(OTAnimatingSprite))]
public class CityBird : MonoBehaviour {
	public enum Status {
		Sitting,
		Flying,
		Pulled
	}
	
	public Status status = Status.Sitting;
	
	public float yVelocity = 4.5f;
	public float minXVel = 1.5f;
	public float maxXVel = 3f;
	public float xAccel = -0.75f;

	public float maxRotation = 20f;
	public bool canBePulled = true;

	public float scaredColliderRadius = 6f;

	private OTAnimatingSprite _sprite;
	private GenericSoundScript _sound;
	private PlatformPlayer _player;

	private Vector3 velocity;
	/// <summary>
	/// Set once in ScareBird, so later player contact falls through to the pull check.
	/// </summary>
	private bool scared = false;

	private void Awake() {
		_sprite = GetComponent<OTAnimatingSprite>();
		_sound = GetComponent<GenericSoundScript>();
		
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

		velocity = new Vector3(0f, yVelocity ,0f);
	}

	private void Start() {
		_sprite.PlayOnce("Sitting");
		_sprite.enabled = false;
	}

	private void OnTriggerEnter(Collider other) {
		if(!scared && other.CompareTag("Player")) {
			ScareBird();
		}
		else if(canBePulled && other.gameObject.layer == 14) {
			Pull();
		}
	}

	private void ScareBird() {
		scared = true;

		_sprite.enabled = true;
		_sound.PlayGenericSound("Fly");
		SphereCollider sc = GetComponent<SphereCollider>();
		if(sc != null) {
			sc.radius = scaredColliderRadius;
		}

		_sprite.PlayLoop("Flying");

		// With the player on the right, all three are negated, so defaults 1.5, 3, -0.75 become
		// -1.5, -3, 0.75 and the bird flies left.
		if(_player.transform.position.x > transform.position.x) {
			xAccel = -xAccel;
			minXVel = -minXVel;
			maxXVel = -maxXVel;
		}

		velocity.x = Random.Range(minXVel, maxXVel);

		StartCoroutine(BirdFly());
	}

	private void Pull() {
		DarknessPull _pull = gameObject.AddComponent<DarknessPull>();
		if(scared) {
			StopAllCoroutines();
			_pull.velocity = new Vector3(velocity.x - 1, velocity.y, velocity.z);
			_pull.acceleration.y = -3;
			_pull.acceleration.x = -5;
		}
		else {
			_sprite.enabled = true;
		}
		collider.enabled = false;
		_sprite.PlayOnce("Pulled");
		// Only this script is destroyed; the GameObject stays for DarknessPull to move.
		Destroy(this);
	}

	private IEnumerator BirdFly() {

		bool inBounds = true;
		float yBounds = OT.view.worldBounds.yMax + 1;

		while(inBounds) {
			velocity.x += xAccel * Time.deltaTime;
			// Once speed drops below the minimum magnitude it is pinned there and acceleration
			// stops, e.g. 3 falling by 0.75 per second reaches 1.5 after two seconds.
			if(Mathf.Abs(velocity.x) < Mathf.Abs(minXVel)) {
				velocity.x = minXVel;
				xAccel = 0;
			}
			// Tilt scales with speed: 3 gives 20 degrees, 1.5 gives 10.
			float currentRotation = Mathf.Lerp(0f, maxRotation, Mathf.Abs(velocity.x / maxXVel));

			if(velocity.x > 0) {
				_sprite.rotation = 360f - currentRotation;
			}
			else {
				_sprite.rotation = currentRotation;
			}

			_sprite.position = new Vector2(_sprite.position.x + velocity.x * Time.deltaTime, _sprite.position.y + velocity.y * Time.deltaTime);

			if(transform.position.y > yBounds) {
				inBounds = false;
			}

			yield return null;
		}

		Destroy(gameObject);
	}
}
