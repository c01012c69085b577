/// <summary>
/// The abilities the player learns. Saved by name in progress.xml; scenes store them as numbers,
/// so the order is kept.
/// </summary>
public enum CollectibleAbility {
	Attack,
	AttackInAir,
	BigFlap,
	Flutter,
	Glide,
	Duck,
	ClimbAttack,
	Dive,
	WallHop
}
