/*
 * Routes gestures to climb attacks by status: vertical swipes while climbing a wall, horizontal
 * swipes on a ceiling, and nothing otherwise.
 */
using UnityEngine;

public class ClimbAttackControl : CAndWControl {

	// Use this for initialization
	void Start () {
		this.controls.OnDirection += (sender, id, direction) => {
			switch (this.controls.Player.Status) {
			case PlayerStatus.Climb:
				if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
					this.controls.Player.VerticalClimbAttack();
				break;
			case PlayerStatus.CeilingClimbing:
				if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
					this.controls.Player.HorizontalClimbAttack();
				break;
			}
		};
	}
}
