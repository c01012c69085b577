/*
 * Dark flower enemy built on the land-mine AI. It sits, shakes with a looping twitch sound,
 * attacks, then withdraws into a cooldown. Withdrawal waits for two events in either order: the
 * attack animation ending and the player leaving the attack zone. attackDone and playerLeft record
 * whichever comes first, and the second one calls Withdraw. Animation-finish callbacks drive these
 * state changes, and the end of the death animation destroys the object.
 */
using UnityEngine;

public class DarkFlowerScript : LandMineAIBase {

	public bool attackDone;
	public bool playerLeft;
	AudioSource twitchLoop;
	
	protected override void Awake () {
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		shakeDetector = GetComponentInChildren<LandMineShakeDetector>();
		attackDetector = GetComponentInChildren<DarkFlowerAttack>();
		spriteObject = GetComponentInChildren<DarkFlowerSprite>();
		_sound = GetComponent<PlatformSound>();

		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		// The twitch loop gets its own source, built from this object's AudioSource volume,
		// priority, spread and distances, so it starts and stops apart from one-shot sounds.
		twitchLoop = _sound.SetupAudioSource(_sound["Twitching"], false, true, audio.volume, audio.priority, audio.spread, audio.minDistance, audio.maxDistance);
		_sprite.onAnimationFinish = OnAnimationFinish;
		_sprite.onAnimationFrame = OnAnimationFrame;
		_sprite.Play("Sitting");
		
		ToggleColliders(false);
		Vulnerable = false;
	}

	public override void OnAnimationFinish (OTObject owner) {
		switch(_sprite.animationFrameset) {
			case "Attacking":
				// The sprite can be hit only from the end of the attack until Withdraw.
				spriteObject.Vulnerable = true;
				if (playerLeft) {
					Withdraw ();
				} else {
					attackDone = true;
				}
				break;
			case "Withdraw":
				_sprite.Play("Sitting");
				StartCoroutine(CoolDown());
				attackAble = false;
				break;
			case "Shaking":
				// While shaking stays enabled, the one-shot shake replays each time it ends. This
				// makes a loop that ends at the next finish after EnableShake(false).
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

	public override void ToggleColliders (bool enable) {
		_sprite.collider.enabled = enable;
		attackDetector.collider.enabled = enable;
	}

	public override void InitiateAttack () {
		if (attackAble) {
			status = Status.Attacking;
			_sprite.PlayOnce("Attacking");
			if (twitchLoop.isPlaying) {
				twitchLoop.Stop();
			}
			_sound.PlayGenericSound("Attack");
		}
	}

	public override void EnableShake (bool enable) {
		if (status == Status.Sitting && enable && attackAble) {
			if (twitchLoop.clip != null) {
				twitchLoop.Play();
			}
			status = Status.Shaking;
			_sprite.PlayOnce("Shaking");
		} else {
			twitchLoop.Stop();
		}

		maintainShake = enable;
	}

	public override void Die () {
		status = Status.Death;
		ToggleColliders (false);
		attackAble = false;
		shakeDetector.collider.enabled = false;

		_sprite.PlayOnce("Death");
		_sound.PlayGenericSound("Break");
		twitchLoop.Stop();
		StopAllCoroutines();
	}

	public void Withdraw () {
		spriteObject.Vulnerable = false;
		attackDone = false;
		playerLeft = false;
		status = Status.CoolDown;
		_sprite.PlayOnce("Withdraw");
		_sound.PlayGenericSound("Fall");
	}
}
