/*
 * Hittable body of the dark flower, whose child hitboxes are enabled only while the player
 * overlaps it. If the player attacks during the shake, the parent switches to SteppedOn and
 * attacks are blocked. While the player stays on it, the parent's SteppedOn coroutine is stopped,
 * and leaving restarts it.
 */
using UnityEngine;

public class DarkFlowerSprite : LandMineSprite, IKillable {

	LandMineHitBox[] _hitBoxes;

	protected override void Awake() {
		_parent = transform.parent.GetComponent<LandMineAIBase>();
		_sound = transform.parent.GetComponent<GenericSoundScript>();
		_sprite = GetComponent<OTAnimatingSprite>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();

		_hitBoxes = GetComponentsInChildren<LandMineHitBox>();
		// Hitboxes start off and the sprite starts invulnerable. The parent flower sets Vulnerable
		// when its attack animation ends.
		ToggleHitboxes(false);
		Vulnerable = false;
	}

	protected override void OnTriggerEnter (Collider other) {
		if (other.CompareTag("Player")) {
			ToggleHitboxes(true);
			PlayerContact = true;
		}
	}

	protected override void OnTriggerStay (Collider other) {
		if (other.CompareTag("Player")) {
			PlayerContact = true;

			switch(_parent.status) {
				case LandMineAIBase.Status.Shaking:
					if (_player.CheckAttacking()) {
						_sprite.Play("Sitting");
						_parent.status = LandMineAIBase.Status.SteppedOn;
						_parent.attackAble = false;
					}
					break;
				case LandMineAIBase.Status.SteppedOn:
					_parent.StopCoroutine("SteppedOn");
					break;
			}
		}
	}

	protected override void OnTriggerExit (Collider other) {
		if (other.CompareTag("Player")) {
			PlayerContact = false;
			ToggleHitboxes(false);
			
			if (_parent.status == LandMineAIBase.Status.SteppedOn) {
				_parent.StartCoroutine("SteppedOn");
			}
		}
	}

	protected override void ToggleHitboxes (bool enabled) {
		for(int i = 0; i < _hitBoxes.Length; i ++) {
			_hitBoxes[i].collider.enabled = enabled;
		}
	}
}
