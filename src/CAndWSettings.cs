/*
 * Holds serializable movement tuning grouped by ability, and derives launch speeds and arc times
 * from constant-gravity kinematics.
 */
using System;
using UnityEngine;

[Serializable]
public class CAndWSettings {
	public BasicMovement movement;
	public Attack attack;
	/// <summary>
	/// FlutterJump divides by maxHeight, so it must be non-zero; minHeight sets the launch speed
	/// below.
	/// </summary>
	public Jump jump;
	public Fly fly;
	public Glide glide;
	public Duck duck;
	public Gravity gravity;
	public Dive dive;

	public double GroundJumpVerticalLaunchSpeed {
		// Uses v = sqrt(2·g·h), the speed that rises exactly h before stopping; with acceleration
		// 20 and minHeight 2.5, sqrt(100) = 10.
		get { return Math.Sqrt(2f * gravity.acceleration * jump.minHeight); }
	}

	public double WallJumpVerticalLaunchSpeed {
		get { return Math.Sqrt(2f * gravity.acceleration * jump.wallJumpHeight); }
	}

	public double WallJumpArcTime {
		// Time to rise and fall back to launch height, 2v/g; with v = 10 and g = 20 that is 1
		// second.
		get { return 2d * WallJumpVerticalLaunchSpeed / gravity.acceleration; }
	}

	public double HopVerticalLaunchSpeed {
		get { return Math.Sqrt(2F * this.gravity.acceleration * this.jump.hopHeight); }
	}

	public double FlapLaunchSpeed {
		get { return Math.Sqrt(2F * this.gravity.acceleration * this.fly.inAirLaunchHeight); }
	}

	/// <summary>
	/// Same up-and-down time as the wall jump, using the in-air launch height.
	/// </summary>
	public double FlapTime {
		get { return 2 * this.FlapLaunchSpeed / this.gravity.acceleration; }
	}

	[Serializable]
	public class BasicMovement {
		public float runningSpeed;
		public float slidingSpeed;
		public float climbingSpeed;
		public float walkingSpeed;
	}

	[Serializable]
	public class Attack {
		public float speed;
		public float duration;
		public int chunks;
		public float chunksEmptiedPerSecond;
	}

	[Serializable]
	public class Jump {
		public float minHeight;
		public float maxHeight;
		public float wallJumpHeight;
		public float hopHeight;
	}

	[Serializable]
	public class Fly {
		public float inAirLaunchHeight;
		public int maxTaps;
	}

	[Serializable]
	public class Glide {
		public float maxHorizontalSpeed;
		public float horizontalAcceleration;
		public float maxFallingSpeed;
	}

	[Serializable]
	public class Duck {
		public float speed;
		public float maximumSpeed;
		public float minimumDuration;
		public float maxSpeedDuration;
		public float slowdownDuration;
		public float minimumSpeed;
	}

	[Serializable]
	public class Gravity {
		/// <summary>
		/// Treated as a positive magnitude; a value of 0 makes every launch speed 0 and both time
		/// properties NaN (0/0).
		/// </summary>
		public float acceleration;
		public float maxFallingSpeed;
	}

	[Serializable]
	public class Dive {
		public float speed;
	}
}
