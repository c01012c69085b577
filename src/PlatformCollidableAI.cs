using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An AI body that stands on the level's platforms like the player does: it falls under gravity
/// and its own CollisionHandler keeps it on them. Its PlatformDetectorHelper child fills
/// Platforms.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PlatformCollidableAI : MonoBehaviour, ICollidable {
	public float gravity = 30f;
	public float maxFallingSpeed = 15f;

	private readonly HashSet<Platform> platforms = new HashSet<Platform>();
	private CollisionHandler handler;
	private float fallingSpeed;

	public Rectangle BoundingBox {
		get {
			Bounds b = collider.bounds;
			return new Rectangle(b.center.x, b.center.y, b.size.x, b.size.y);
		}
	}

	public ICollection<Platform> Platforms {
		get { return platforms; }
	}

	public Vector2 Position {
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	protected void Awake() {
		handler = new CollisionHandler(this);
	}

	protected void Update() {
		fallingSpeed = Mathf.Min(fallingSpeed + gravity * Time.deltaTime, maxFallingSpeed);
		handler.ApplyMovement(new Vector2(0f, -fallingSpeed * Time.deltaTime));
		if(handler.OnTop()) fallingSpeed = 0f;
	}

	/// <summary>
	/// Fits the box collider to the sprite: the sprite's size (its scale, so its world size is its
	/// lossy scale), centred on it.
	/// </summary>
	public void UpdateColliderToSprite() {
		OTSprite sprite = GetComponentInChildren<OTSprite>();
		BoxCollider box = GetComponent<BoxCollider>();
		Vector3 scale = sprite.transform.lossyScale;
		Vector3 own = transform.lossyScale;
		box.size = new Vector3(scale.x / own.x, scale.y / own.y, box.size.z);
		Vector3 offset = transform.InverseTransformPoint(sprite.transform.position);
		box.center = new Vector3(offset.x, offset.y, box.center.z);
	}
}
