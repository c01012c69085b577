/*
 * Gopher that pops up when the player enters its trigger, loops its animation for exposeTime
 * seconds, then goes back down. Its DarknessCheck can be pulled only during that exposed window. A
 * pull disables the trigger, cancels the timer and makes it hide.
 */
using UnityEngine;
using System.Collections;

public class Gopher : MonoBehaviour {
	public float exposeTime = 2.0f;
	private OTAnimatingSprite _sprite;
	private DarknessCheck _check;

	private void Awake() {
		_sprite = GetComponentInChildren<OTAnimatingSprite>();
		_sprite.onAnimationFinish = OnAnimationFinish;
		_check = GetComponent<DarknessCheck>();
		_check.canBePulled = false;
		_check.onPull += delegate {
			collider.enabled = false;
			StopAllCoroutines();
			_sprite.PlayOnce("Hiding");
		};
	}
	
	private void Start() {
		_sprite.PlayOnce("Hiding");
	}
	
	private void OnTriggerEnter(Collider other) {
		// Reacts only while hidden, so entering again during the pop-up cycle does not restart it.
		if (other.CompareTag("Player") && _sprite.animationFrameset == "Hiding") {
			_sprite.PlayOnce("PopUp");
		}
	}
	
	private void OnAnimationFinish(OTObject obj) {
		switch(_sprite.animationFrameset) {
			case "PopUp":
				StartCoroutine(Animate());
				break;
			case "PopDown":
				_sprite.PlayOnce("Hiding");
				break;
		}
	}
	
	private IEnumerator Animate() {
		_check.canBePulled = true;
		_sprite.PlayLoop("Animate");
		yield return new WaitForSeconds(exposeTime);
		_sprite.PlayOnce("PopDown");
		_check.canBePulled = false;
	}
}
