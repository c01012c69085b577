/*
 * Places the attack burst sprite at the player's leading edge and mid-height: the left side when
 * facing left, otherwise the right.
 */
using UnityEngine;

public class AttackBurstParticle : PlayerParticleObject {

	protected override void CorrectTransform(Rectangle playerBounds) {
		if (this.player.Facing == PlayerDirection.Left)
			this.transform.position = new Vector3(playerBounds.Left, playerBounds.Center.y, 0);
		else
			this.transform.position = new Vector3(playerBounds.Right, playerBounds.Center.y, 0);
	}
}
