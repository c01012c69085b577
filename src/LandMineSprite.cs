using UnityEngine;

/// <summary>
/// The trigger body of a land mine, a child of it. An attacking player breaks it while it is
/// vulnerable; any other touch injures. Leaving a disarmed trap lets it re-arm.
/// </summary>
public class LandMineSprite : MonoBehaviour {
	protected LandMineAIBase _parent;
	protected GenericSoundScript _sound;
	protected OTAnimatingSprite _sprite;
	protected PlatformPlayer _player;

	public bool Vulnerable { get; set; }
	public bool PlayerContact { get; protected set; }

	protected virtual void Awake() {
		_parent = transform.parent.GetComponent<LandMineAIBase>();
		_sound = transform.parent.GetComponent<GenericSoundScript>();
		_sprite = GetComponent<OTAnimatingSprite>();
		_player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	protected virtual void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player")) {
			PlayerContact = true;
		}
	}

	protected virtual void OnTriggerStay(Collider other) {
		if(other.CompareTag("Player")) {
			if(_player.CheckAttacking()) {
				if(Vulnerable) {
					_player.AttackMadeContact();
					Die();
				}
			}
			else {
				_player.Injure(DamageElement.Normal);
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other) {
		if(other.CompareTag("Player")) {
			PlayerContact = false;
			if(_parent.status == LandMineAIBase.Status.SteppedOn) {
				_parent.StartCoroutine("SteppedOn");
			}
		}
	}

	protected virtual void ToggleHitboxes(bool enabled) {
	}

	/// <summary>
	/// Dies once: the body and its hitboxes no longer break or hurt.
	/// </summary>
	public void Die() {
		Vulnerable = false;
		ToggleHitboxes(false);
		_parent.Die();
	}
}
