/*
 * Turns a mostly horizontal gesture into an air attack toward that side, only while airborne, not
 * sliding and not climbing.
 */
using UnityEngine;

public class AttackInAirControl : CAndWControl {

	// Use this for initialization
	void Start () {
		this.controls.OnDirection += (sender, id, direction) => {
			// Passing the abs test means x is non-zero, so the Left branch only takes negative x.
			if (this.controls.Player.InAir() && this.controls.Player.Status != PlayerStatus.Sliding && !this.controls.Player.CheckClimbing() && Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
				this.controls.Player.AirAttack((direction.x > 0F) ? PlayerDirection.Right : PlayerDirection.Left);
		};
	}
}
