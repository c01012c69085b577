/*
 * Sets the player's facing from mostly horizontal direction input, except while climbing, hanging,
 * sliding or climb-attacking vertically.
 */
using UnityEngine;

public class TurnControl : CAndWControl {
	protected void Start () {
		// turn while not climbing or wall-interacting
		this.controls.OnDirection += (sender, id, direction) => {
			// Ties and mostly vertical input leave facing unchanged, and since |x| > |y| here, x
			// is never zero.
			if(this.controls.Player.Status != PlayerStatus.Climb &&
			   this.controls.Player.Status != PlayerStatus.Hanging &&
			   this.controls.Player.Status != PlayerStatus.Sliding &&
			   this.controls.Player.Status != PlayerStatus.VerticalClimbAttacking &&
			   Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
				if(direction.x > 0)
					controls.Player.Facing = PlayerDirection.Right;
				else
					controls.Player.Facing = PlayerDirection.Left;
		};
	}
}
