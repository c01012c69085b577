using UnityEngine;

/// <summary>
/// Scenery the player can bump into: the player's touch goes to OnPlayerCollision until it breaks,
/// and while shaking the sprite tips towards its target angle and back.
/// </summary>
[RequireComponent(typeof(PlatformSound))]
public abstract class BushType : MonoBehaviour {
	public enum Status {
		Sitting,
		Shaking,
		Breaking
	}

	/// <summary>
	/// Degrees per second; the sign is the side it tips to.
	/// </summary>
	public float shakeSpeed = 90f;
	public float shakeAngle = 12f;

	protected Status status = Status.Sitting;
	protected PlatformPlayer player;
	protected OTSprite _sprite;
	protected PlatformSound _sound;

	private float targetRotation;
	private bool tippedOver;

	protected virtual void Awake() {
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sprite = GetComponentInChildren<OTSprite>();
		_sound = GetComponent<PlatformSound>();
	}

	protected abstract void OnPlayerCollision(Collider other);

	protected void OnTriggerStay(Collider other) {
		if(status != Status.Breaking && other.CompareTag("Player")) {
			OnPlayerCollision(other);
		}
	}

	/// <summary>
	/// Aims the wobble at shakeAngle on the side shakeSpeed points to.
	/// </summary>
	protected void SetTargetRotation() {
		targetRotation = shakeSpeed < 0 ? -shakeAngle : shakeAngle;
		tippedOver = false;
	}

	protected virtual void Update() {
		if(status != Status.Shaking) return;
		float angle = Signed(_sprite.rotation);
		float goal = tippedOver ? 0f : targetRotation;
		float step = Mathf.Abs(shakeSpeed) * Time.deltaTime;
		if(Mathf.Abs(goal - angle) <= step) {
			_sprite.rotation = goal;
			if(tippedOver) status = Status.Sitting;
			tippedOver = true;
		}
		else {
			_sprite.rotation = angle + Mathf.Sign(goal - angle) * step;
		}
	}

	static float Signed(float degrees) {
		return degrees > 180f ? degrees - 360f : degrees;
	}
}
