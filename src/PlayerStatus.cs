/// <summary>
/// What the platform player is doing; each action checks it before it acts.
/// </summary>
public enum PlayerStatus {
	Idle,
	Running,
	Hopping,
	Jumping,
	Falling,
	Diving,
	Ducking,
	Attacking,
	AirAttacking,
	Climb,
	CeilingClimbing,
	VerticalClimbAttacking,
	HorizontalClimbAttacking,
	Hanging,
	Sliding,
	Dead
}
