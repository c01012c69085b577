using UnityEngine;

/// <summary>
/// Drags its object into the darkness, down and to the left, faster and faster, and removes it
/// once it is well outside the level. Its defaults pull on their own when it is added at run time.
/// </summary>
public class DarknessPull : MonoBehaviour {
	public Vector3 velocity = Vector3.zero;
	public Vector3 acceleration = new Vector3(-5f, -3f, 0f);
	public float margin = 5f;

	void Update() {
		velocity += acceleration * Time.deltaTime;
		transform.Translate(velocity * Time.deltaTime, Space.World);
		Rect bounds = OT.view.worldBounds;
		Vector3 p = transform.position;
		if(p.x < bounds.xMin - margin || p.y < bounds.yMin - margin) {
			Destroy(gameObject);
		}
	}
}
