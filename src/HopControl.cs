/*
 * Calls Hop on each mostly upward gesture; the named handler lets OnDestroy unsubscribe when
 * FlutterJump destroys this component.
 */
using UnityEngine;

public class HopControl : CAndWControl {

	// Use this for initialization
	protected void Start () {
		this.controls.OnDirection += Hop;
	}

	protected void OnDestroy () {
		if (this.controls != null)
			this.controls.OnDirection -= Hop;
	}
	
	protected void Hop(object sender, int id, Vector2 direction) {
		if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0F)
			this.controls.Player.Hop();
	}
}
