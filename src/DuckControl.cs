/*
 * Starts a duck on a mostly downward swipe while grounded and stops it when the touch that started
 * it is released.
 */
using UnityEngine;

public class DuckControl : CAndWControl {
	/// <summary>
	/// Defaults to 0 and is never cleared, so a release of id 0 or of the last ducking id calls
	/// StopDuck again.
	/// </summary>
	private int duckFinger = 0;
	
	public void Start() {
		this.controls.OnDirection += (sender, id, direction) => {
			if (this.controls.Player.OnGround() && Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y < 0F) {
				this.controls.Player.BeginDuck();
				this.duckFinger = id;
			}
		};

		this.controls.OnDirectionRelease += (sender, id) => {
			if (id == this.duckFinger)
				this.controls.Player.StopDuck();
		};
	}
}
