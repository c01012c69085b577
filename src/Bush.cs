/*
 * Breakable bush. When an attacking player touches it, it adds to whichever achievement counters
 * are switched on and shatters. When a vulnerable player touches it without attacking, it shakes
 * away from the player, injures them and pushes them back.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSpriteDestroy))]
public class Bush : BushType, IKillable {

	public bool buckarooAchievemnt = false;
	public bool agressiveLandscapingAchievement = true;

	ParticleSpriteDestroy _particle;

	public bool Vulnerable {
		get; private set;
	}

	protected override void Awake() {
		base.Awake();
		_particle = GetComponent<ParticleSpriteDestroy>();
		Vulnerable = true;
	}

	public void Die () {
		// Cleared before the break effects start. Awake is the only place that sets it back to
		// true.
		Vulnerable = false;
		_sprite.pivot = OTObject.Pivot.Center;
		_sound.PlaySoundAtPoint("Break", transform.position);
		_particle.StartParticle(player, _sprite, true, true);
		status = Status.Breaking;
	}
	
	protected override void OnPlayerCollision (Collider other) {
		if (player.CheckAttacking()) {
			player.AttackMadeContact();
			if (agressiveLandscapingAchievement) {
				AchievementData.DestroyedBushCount++;
			}
			
			if (buckarooAchievemnt) {
				AchievementData.DestroyedCactiCount ++;
			}
			
			Die();
		} else if (player.Vulnerable) {
			status = Status.Shaking;
			// Flips shakeSpeed so its sign points away from the player. A player on the left turns
			// a positive speed negative, and a player on the right turns a negative speed
			// positive.
			if (player.transform.position.x < transform.position.x && shakeSpeed > 0) {
				shakeSpeed = -shakeSpeed;
			} else if (player.transform.position.x > transform.position.x && shakeSpeed < 0) {
				shakeSpeed = -shakeSpeed;
			}
			SetTargetRotation();
			player.Injure(DamageElement.Normal);
			player.GetComponent<PlayerMovement>().Push(gameObject);
		}
	}
}
