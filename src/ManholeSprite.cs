/*
 * Resolves player contact with the manhole sprite according to the parent's status, either
 * killing, disarming or injuring.
 */
using UnityEngine;

public class ManholeSprite : LandMineSprite {
	protected override void OnTriggerStay(Collider other) {
		if(other.CompareTag("Player")) {
			switch(_parent.status) {
				// An attack landing within frames 43 to 50 kills; an attack outside that window
				// disarms the manhole into SteppedOn instead, and only a player who is not
				// attacking is injured.
				case LandMineAIBase.Status.Attacking:
					//checkattacking special case...
					if(_player.CheckAttacking() && _sprite.frameIndex >= 43 && _sprite.frameIndex <= 50) {
						_player.AttackMadeContact();
						_parent.audio.Stop();
						_parent.Die();
						AchievementData.KilledEnemyCount += 1;
					}
					else {
						if(_player.CheckAttacking()) {
							if(_sprite.frameIndex < 43 || _sprite.frameIndex > 50 ) {
								_parent.audio.Stop();
								_sprite.Play("Sitting");
								_parent.status = LandMineAIBase.Status.SteppedOn;
								_parent.attackAble = false;
								// Leaves the switch, skipping the injury.
								break;
							}
						}
						_player.Injure(DamageElement.Normal);
					}
					break;
				case LandMineAIBase.Status.Shaking:
					_sprite.Play("Sitting");
					_parent.status = LandMineAIBase.Status.SteppedOn;
					_parent.attackAble = false;
					break;
				case LandMineAIBase.Status.SteppedOn:
					_parent.StopCoroutine("SteppedOn");
					break;
			}
		}
	}
}
