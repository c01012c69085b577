using UnityEngine;
using System.Collections;

/// <summary>
/// A trap that sits, shakes while the player is near, attacks, then cools down. Stepping on it
/// while it shakes disarms it until the player has left for a while; an attack kills it.
/// Subclasses that override Awake set up these same fields themselves.
/// </summary>
[RequireComponent(typeof(PlatformSound))]
public class LandMineAIBase : MonoBehaviour {
	public enum Status {
		Sitting,
		Shaking,
		Attacking,
		SteppedOn,
		CoolDown,
		Death
	}

	public Status status = Status.Sitting;
	public bool attackAble = true;
	public float coolDownTime = 2f;
	public float steppedOnTime = 1.5f;

	public bool Vulnerable { get; protected set; }

	protected bool maintainShake;
	protected OTAnimatingSprite _sprite;
	protected PlatformSound _sound;
	protected PlatformPlayer _player;
	protected LandMineShakeDetector shakeDetector;
	protected LandMineAttackDetector attackDetector;
	protected LandMineSprite spriteObject;

	protected virtual void Awake() {
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
		attackDetector = GetComponentInChildren<LandMineAttackDetector>();
		spriteObject = GetComponentInChildren<LandMineSprite>();
		_sound = GetComponent<PlatformSound>();

		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sprite.onAnimationFinish = OnAnimationFinish;
		_sprite.onAnimationFrame = OnAnimationFrame;
		_sprite.Play("Sitting");

		// The body and attack colliders wake only while the player is near.
		ToggleColliders(false);
	}

	public virtual void OnAnimationFinish(OTObject owner) {
	}

	public virtual void OnAnimationFrame(OTObject owner) {
	}

	public virtual void ToggleColliders(bool enable) {
		_sprite.collider.enabled = enable;
		if(attackDetector != null) attackDetector.collider.enabled = enable;
	}

	public virtual void InitiateAttack() {
		if(attackAble) {
			status = Status.Attacking;
			_sprite.PlayOnce("Attacking");
			audio.Stop();
			_sound.PlayGenericSound("Attack");
		}
	}

	/// <summary>
	/// Shaking starts only from rest while the trap can attack; otherwise the rustle stops. Either
	/// way it remembers whether the player still wants it shaking.
	/// </summary>
	public virtual void EnableShake(bool enable) {
		if(status == Status.Sitting && enable && attackAble) {
			status = Status.Shaking;
			_sprite.PlayOnce("Shaking");
			audio.Play();
		}
		else {
			audio.Stop();
		}
		maintainShake = enable;
	}

	/// <summary>
	/// Breaks the trap for good: no colliders, no attacks, no pending cool-down.
	/// </summary>
	public virtual void Die() {
		status = Status.Death;
		ToggleColliders(false);
		attackAble = false;
		shakeDetector.collider.enabled = false;

		_sprite.PlayOnce("Death");
		_sound.PlayGenericSound("Break");
		StopAllCoroutines();
	}

	/// <summary>
	/// After an attack: rest, then sit armed again, shaking at once if the player is still near.
	/// </summary>
	protected IEnumerator CoolDown() {
		yield return new WaitForSeconds(coolDownTime);
		Rearm();
	}

	/// <summary>
	/// Started by name when the player leaves a disarmed trap, and stopped by name while the
	/// player is back on it.
	/// </summary>
	protected IEnumerator SteppedOn() {
		yield return new WaitForSeconds(steppedOnTime);
		Rearm();
	}

	void Rearm() {
		status = Status.Sitting;
		attackAble = true;
		_sprite.Play("Sitting");
		if(maintainShake) EnableShake(true);
	}
}
