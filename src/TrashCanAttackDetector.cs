/*
 * Trigger zone that makes its parent trash can attack while the player is inside and the can is
 * shaking and able to attack. A horizontal zone picks the flipped attack when the player is to its
 * right. A vertical zone attacks upward.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class TrashCanAttackDetector : MonoBehaviour {

	const string _detectTag = "Player";
	
	TrashCan _parent;

	public enum DetectDirection {
		Horizontal,
		Vertical
	}
	public DetectDirection direction;
	
	void Awake () {
		
		_parent = transform.parent.GetComponent<TrashCan>();
	}
	
	void OnTriggerStay (Collider other) {
		if (other.CompareTag(_detectTag) && _parent.attackAble && _parent.status == LandMineAIBase.Status.Shaking) {
			switch(direction) {
				case DetectDirection.Horizontal:
					if (other.transform.position.x > transform.position.x) {
						_parent.InitiateAttack(true);
					} else {
						_parent.InitiateAttack(false);
					}
					break;
				case DetectDirection.Vertical:
					_parent.InitiateUpAttack();
					break;
			}
		}
	}
	
}
