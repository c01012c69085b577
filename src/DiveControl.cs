/*
 * A mostly downward gesture requests a dive in any state, while any upward gesture during a dive
 * switches the player to falling.
 */
using UnityEngine;

public class DiveControl : CAndWControl {

	// Use this for initialization
	protected void Start () {
		this.controls.OnDirection += (sender, id, direction) => {
			if (direction.y < 0F && Mathf.Abs(direction.y) > Mathf.Abs(direction.x)) {
				this.controls.Player.Dive();
			} else if (direction.y > 0F && this.controls.Player.Status == PlayerStatus.Diving) {
				this.controls.Player.Fall();
			}
		};
	}
}
