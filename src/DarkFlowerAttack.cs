/*
 * Trigger zone for the dark flower's attack. Entering it clears the flower's playerLeft flag.
 * Leaving it during an attack withdraws the flower at once if the attack has finished, and
 * otherwise only marks that the player left.
 */
using UnityEngine;

public class DarkFlowerAttack : LandMineAttackDetector {
	protected DarkFlowerScript flower;

	protected override void Awake () {
		base.Awake();
		flower = transform.parent.GetComponent<DarkFlowerScript>();
	}

	protected void OnTriggerEnter (Collider other) {
		if (other.CompareTag("Player")) {
			flower.playerLeft = false;
		}
	}

	protected void OnTriggerExit (Collider other) {
		if (other.CompareTag("Player") && _parent.status == LandMineAIBase.Status.Attacking) {
			if (flower.attackDone) {
				flower.Withdraw();
			} else {
				flower.playerLeft = true;
			}
		}
	}
}
