using UnityEngine;

/// <summary>
/// Eases the menu camera towards target, keeping its own depth; menus slide into view this way.
/// </summary>
public class CameraOrthelloSmoothMoveToPosition : MonoBehaviour {
	public Vector3 target;
	public float smoothTime = 0.3f;

	private Vector2 speed;

	protected void Start() {
		target = transform.position;
	}

	protected void Update() {
		Vector3 p = transform.position;
		float x = Mathf.SmoothDamp(p.x, target.x, ref speed.x, smoothTime);
		float y = Mathf.SmoothDamp(p.y, target.y, ref speed.y, smoothTime);
		transform.position = new Vector3(x, y, p.z);
	}
}
