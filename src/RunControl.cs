using UnityEngine;

public class RunControl : CAndWControl {
	/// <summary>
	/// A move counts as horizontal only when its x magnitude beats y; a perfect diagonal starts no
	/// run.
	/// </summary>
	void Start () {
		// start running when moving horizontally without attacking or climbing
		this.controls.OnDirection += (sender, id, direction) => {
			if(this.controls.Player.Status != PlayerStatus.Attacking && this.controls.Player.Status != PlayerStatus.Climb &&
			 Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
				this.controls.Player.BeginRun();
		};
	}
}
