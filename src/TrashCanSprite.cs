/*
 * Trash can body that starts vulnerable. An attacking player breaks it and adds to the trash and
 * kill counts, and any other contact injures the player on each physics step.
 */
using UnityEngine;

public class TrashCanSprite : LandMineSprite {

	protected override void Awake() {
		base.Awake();
		Vulnerable = true;
	}

	protected override void OnTriggerStay(Collider other) {
		if (other.CompareTag("Player")) {
			if (_player.CheckAttacking()) {
				_player.AttackMadeContact();
				_parent.Die();
				AchievementData.DestroyedTrashCount++;
				AchievementData.KilledEnemyCount++;
			} else {
				_player.Injure(DamageElement.Normal);
			}
		}
	}

	protected override void OnTriggerExit(Collider other) {
		if (other.CompareTag("Player")) {
			PlayerContact = false;
		}
	}
}
