/*
 * Trash can enemy on the land-mine AI. While its shake is enabled and it can attack, it shakes
 * with its AudioSource playing. Its attack detectors then launch either a sideways attack, flipped
 * when the player is on the right, or an upward one. Every attack animation ends in cooldown and
 * back to sitting. Dying stops coroutines and destroys the flies object if set, and the end of the
 * death animation destroys the can.
 */
using UnityEngine;


public class TrashCan : LandMineAIBase {

	public GameObject flies;
	TrashCanAttackDetector[] attackDetectors;

	protected override void Awake () {
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
		attackDetectors = GetComponentsInChildren<TrashCanAttackDetector>();
		spriteObject = GetComponentInChildren<LandMineSprite>();
		_sound = GetComponent<PlatformSound>();

		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		_sprite.onAnimationFinish = OnAnimationFinish;
		_sprite.onAnimationFrame = OnAnimationFrame;
		_sprite.Play("Sitting");
	
		ToggleColliders(false);
	}

	public override void InitiateAttack () {
		// Only the overloads that pick a direction start an attack.
		Debug.LogWarning("Tashcan's standard initiate attack does nothing, try InitiateAttack(bool)");
	}

	public override void EnableShake (bool enable) {
		if (status == Status.Sitting && enable && attackAble) {
			status = Status.Shaking;
			_sprite.PlayOnce("Shaking");
			audio.Play();
		} else {
			audio.Stop();
		}

		maintainShake = enable;
	}

	public override void ToggleColliders (bool enable) {
		_sprite.collider.enabled = enable;

		for (int i = 0; i < attackDetectors.Length; i ++) {
			attackDetectors[i].collider.enabled = enable;
		}
	}

	public override void Die () {
		status = Status.Death;
		ToggleColliders (false);
		attackAble = false;
		shakeDetector.collider.enabled = false;

		_sprite.PlayOnce("Death");
		_sound.PlayGenericSound("Break");
		StopAllCoroutines ();
		if (flies != null) {
			Destroy(flies);
		}
	}
	
	public override void OnAnimationFinish (OTObject owner) {
		switch(_sprite.animationFrameset) {
			// All three attack animations end the same way: cooldown, sitting, and attackAble
			// cleared.
			case "AttackingFLIP":
			case "AttackingUp":
			case "Attacking":
				status = Status.CoolDown;
				_sprite.Play("Sitting");
				StartCoroutine(CoolDown());
				attackAble = false;
				break;
			case "Shaking":
				// While the shake stays enabled, the one-shot shake replays each time it ends.
				// This makes a loop that stops at the next finish after EnableShake(false).
				if (maintainShake) {
					_sprite.PlayOnce("Shaking");
				} else {
					_sprite.Play("Sitting");
					status = Status.Sitting;
				}
				break;
			case "Death":
				Destroy(gameObject);
				break;
		}
	}

	public void InitiateAttack(bool flip) {
		// Does nothing unless attackAble. Any shake audio still playing is stopped before the
		// attack sound.
		if (attackAble) {
			status = Status.Attacking;
			if (flip) {
				_sprite.PlayOnce("AttackingFLIP");
			} else {
				_sprite.PlayOnce("Attacking");
			}

			if (audio.isPlaying) {
				audio.Stop();
			}

			_sound.PlayGenericSound("Attack");
		}
	}

	public void InitiateUpAttack() {
		if (attackAble) {
			status = Status.Attacking;
			_sprite.PlayOnce("AttackingUp");
			if (audio.isPlaying) {
				audio.Stop();
			}
			_sound.PlayGenericSound("Attack");
		}
	}
}
