using UnityEngine;

/// <summary>
/// The land mine's proximity trigger: the player coming near wakes the trap's colliders and sets
/// it shaking; leaving stops the shake.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class LandMineShakeDetector : MonoBehaviour {
	private LandMineAIBase _parent;

	void Awake() {
		_parent = transform.parent.GetComponent<LandMineAIBase>();
	}

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Player") && _parent.status != LandMineAIBase.Status.Death) {
			_parent.ToggleColliders(true);
			_parent.EnableShake(true);
		}
	}

	void OnTriggerExit(Collider other) {
		if(other.CompareTag("Player") && _parent.status != LandMineAIBase.Status.Death) {
			_parent.EnableShake(false);
		}
	}
}
