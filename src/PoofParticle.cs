/*
 * Puts the poof sprite at the bottom centre of the player's bounds, at z 0.
 */
using UnityEngine;

public class PoofParticle : PlayerParticleObject {
	
	protected override void CorrectTransform(Rectangle playerBounds) {
		this.transform.position = new Vector3(playerBounds.Center.x, playerBounds.Bottom, 0);
	}
}
