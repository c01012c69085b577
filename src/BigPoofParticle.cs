/*
 * Anchors the particle burst at the bottom centre of the player's bounds.
 */
using UnityEngine;

public class BigPoofParticle : PlayerShurikenParticle {
	
	protected override void CorrectTransform (Rectangle playerBounds) {
		this.transform.position = player.BoundingBox.BottomCenter;
	}
}
