using UnityEngine;

/// <summary>
/// Tells onPull, once, when the darkness (layer 14) reaches this object while it can be pulled.
/// </summary>
public class DarknessCheck : MonoBehaviour {
	private const int darknessLayer = 14;

	public bool canBePulled = true;
	public event System.Action onPull;

	private bool pulled;

	void OnTriggerEnter(Collider other) {
		Check(other);
	}

	void OnTriggerStay(Collider other) {
		Check(other);
	}

	void Check(Collider other) {
		if(!pulled && canBePulled && other.gameObject.layer == darknessLayer) {
			pulled = true;
			if(onPull != null) onPull();
		}
	}
}
