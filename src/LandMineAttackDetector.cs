using UnityEngine;

/// <summary>
/// The trigger in front of a land mine: a player in it while the trap shakes and can attack
/// sets off the attack.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class LandMineAttackDetector : MonoBehaviour {
	protected LandMineAIBase _parent;

	protected virtual void Awake() {
		_parent = transform.parent.GetComponent<LandMineAIBase>();
	}

	protected void OnTriggerStay(Collider other) {
		if(other.CompareTag("Player") && _parent.attackAble && _parent.status == LandMineAIBase.Status.Shaking) {
			_parent.InitiateAttack();
		}
	}
}
