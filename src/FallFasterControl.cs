/*
 * Calls Fall on each mostly downward gesture, using a named handler so OnDestroy can unsubscribe
 * it.
 */
using UnityEngine;

public class FallFasterControl : CAndWControl {

	// Use this for initialization
	protected void Start () {
		this.controls.OnDirection += (Fall);
	}

	protected void OnDestroy () {
		// Skips unsubscribing when Awake never cached the controls.
		if (this.controls != null)
			this.controls.OnDirection -= (Fall);
	}

	private void Fall(object sender, int id, Vector2 direction) {
		if (direction.y < 0F && Mathf.Abs(direction.y) > Mathf.Abs(direction.x)) {
			this.controls.Player.Fall();
		}
	}
}
