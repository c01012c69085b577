using UnityEngine;

/// <summary>
/// The gameplay camera: it follows the Player object at an offset, keeping its own depth.
/// </summary>
public class CamGeneralSettings : MonoBehaviour {
	public Vector2 offset = new Vector2(2f, 1f);
	private Transform target;

	protected void Start() {
		GameObject player = GameObject.FindWithTag("Player");
		if(player != null) target = player.transform;
	}

	protected void LateUpdate() {
		if(target == null) return;
		Vector3 p = transform.position;
		transform.position = new Vector3(target.position.x + offset.x, target.position.y + offset.y, p.z);
	}
}
