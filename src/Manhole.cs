/*
 * Drives a manhole enemy's animation cycle: an attack ends in cooldown, shaking repeats while
 * maintainShake holds, and death removes the flies object and resets to sitting.
 */
using UnityEngine;

public class Manhole : LandMineAIBase {
	public GameObject flies;
	public override void OnAnimationFinish(OTObject owner) {
		switch(_sprite.animationFrameset) {
			case "Attacking":
				status = Status.CoolDown;
				_sprite.Play("Sitting");
				StartCoroutine(CoolDown());
				attackAble = false;
				break;
			case "Shaking":
				if(maintainShake) {
					_sprite.PlayOnce("Shaking");
				}
				else {
					_sprite.Play("Sitting");
					status = Status.Sitting;
				}
				break;
			case "Death":
				if(flies != null) {
					Destroy(flies);
				}
				_sprite.Play("Sitting");
				break;
		}
	}

	public override void OnAnimationFrame(OTObject owner) {
		switch(_sprite.frameIndex) {
			// Frames 43 through 50 are the window in which the attack is vulnerable; ManholeSprite
			// checks the same range.
			case 43:
				Vulnerable = true;
				break;
			case 50:
				Vulnerable = false;
				break;
			case 56:
				_sound.PlayGenericSound("Tilt");
				break;
		}
	}
}
