using UnityEngine;

/// <summary>
/// A small hurt trigger under a land mine's body, enabled while the player touches the body: an
/// attacking player breaks a vulnerable body here, any other touch injures.
/// </summary>
public class LandMineHitBox : MonoBehaviour {
	private LandMineSprite _body;
	private PlatformPlayer _player;

	void Awake() {
		_body = transform.parent.GetComponent<LandMineSprite>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	void OnTriggerStay(Collider other) {
		if(other.CompareTag("Player")) {
			if(_player.CheckAttacking()) {
				if(_body.Vulnerable) {
					_player.AttackMadeContact();
					_body.Die();
					AchievementData.KilledEnemyCount++;
				}
			}
			else {
				_player.Injure(DamageElement.Normal);
			}
		}
	}
}
