/*
 * Calls Launch on the player for every mostly upward gesture, with no state check here.
 */
using UnityEngine;

public class FlutterFly : CAndWControl {
	
	public void Start() {
		this.controls.OnDirection += (sender, id, direction) => {
			if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0F)
				this.controls.Player.Launch();
		};
	}
}
