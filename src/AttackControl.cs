/*
 * Makes a grounded player attack on a mostly horizontal gesture, but only when the gesture points
 * the way the player already faces.
 */
using UnityEngine;

public class AttackControl : CAndWControl {

	// Use this for initialization
	void Start () {
		this.controls.OnDirection += (sender, id, direction) => {
			// An exact diagonal (|x| == |y|) fails this test, so it never attacks.
			if (this.controls.Player.OnGround() && Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
				if (direction.x > 0F) {
					if (this.controls.Player.Facing == PlayerDirection.Right)
						this.controls.Player.GroundAttack();
				} else {
					if (this.controls.Player.Facing == PlayerDirection.Left)
						this.controls.Player.GroundAttack();
				}
			}
		};
	}
}
