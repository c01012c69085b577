/*
 * Places the trail at the player's feet while keeping its own depth, mirrors it when facing left
 * and tilts it while sliding.
 */
using UnityEngine;

public class TrailParticle : PlayerParticleObject {
	
	protected override void CorrectTransform(Rectangle playerBounds) {
		this.transform.position = new Vector3(playerBounds.Center.x, playerBounds.Bottom, this.transform.position.z);
		if (this.player.Facing == PlayerDirection.Left)
			this.transform.rotation = PlayerParticleObject.flippedHorizontally;
		// Rotate is relative, so the tilt stacks on any mirror, and StartParticle's reset stops it
		// from building up.
		if (this.player.Status == PlayerStatus.Sliding)
			this.transform.Rotate(0F, 0F, -45F);
	}
}
