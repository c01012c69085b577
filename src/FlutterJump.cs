/*
 * Drives a variable-height jump and replaces HopControl. On a wall or hanging, a horizontal swipe
 * away from the facing side makes a hang jump; otherwise an upward swipe jumps and records its
 * touch id. Holding that touch while rising adds upward force that cancels part of gravity, and
 * releasing it turns the jump into a fall.
 */
using UnityEngine;

public class FlutterJump : CAndWControl {
	/// <summary>
	/// -1 means no jump touch is tracked.
	/// </summary>
	private int jumpId = -1;
	
	public void Start() {
		// Removes HopControl so upward swipes don't also hop; its OnDestroy drops its handler.
		Destroy(this.controls.GetComponent<HopControl>());
		
		this.controls.OnDirection += (sender, id, direction) => {
			if (this.controls.Player.Status == PlayerStatus.Climb || this.controls.Player.Status == PlayerStatus.Hanging) {
				if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
					switch (this.controls.Player.Facing) {
					case PlayerDirection.Left:
						if (direction.x > 0F)
							this.controls.Player.HangJump(PlayerDirection.Right);
						break;
					case PlayerDirection.Right:
						if (direction.x < 0F)
							this.controls.Player.HangJump(PlayerDirection.Left);
						break;
					}
				}
			} else if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x) && direction.y > 0F) {
				this.jumpId = id;
				this.controls.Player.Jump();
			}
		};
		this.controls.OnDirectionHold += (sender, id) => {
			// Adds g·(1 − min/max) per second, leaving an effective gravity of g·min/max. If the
			// jump launches at sqrt(2·g·minHeight), the apex reaches maxHeight; with min 2 and max
			// 4, gravity is halved and the rise doubles from 2 to 4.
			if (this.controls.Player.Status == PlayerStatus.Jumping && this.controls.Player.velocity.y > 0F && id == this.jumpId)
				this.controls.Player.ApplyForce(new Vector2(0F, this.controls.Player.Settings.gravity.acceleration * (1F - this.controls.Player.Settings.jump.minHeight/this.controls.Player.Settings.jump.maxHeight) * Time.deltaTime));
		};
		this.controls.OnDirectionRelease  += (sender, id) => {
			// Only the jumping touch counts, and resetting the id stops later holds from adding
			// force.
			if (id == this.jumpId) {
				this.jumpId = -1;
				if (this.controls.Player.Jumping())
					this.controls.Player.Status = PlayerStatus.Falling;
			}
		};
	}
}
