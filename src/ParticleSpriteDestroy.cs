using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Breaks a sprite into pieces: the sprite is hidden and pieces fly out, away from the player when
/// asked, fall, and are gone after their lifetime, taking this object with them when asked.
/// </summary>
public class ParticleSpriteDestroy : MonoBehaviour {
	public int pieces = 6;
	public float speed = 4f;
	public float gravity = 20f;
	public float lifetime = 0.8f;

	/// <summary>
	/// awayFromPlayer flings the pieces the way the player faces; destroyWhenDone removes this
	/// object once the pieces are gone.
	/// </summary>
	public void StartParticle(PlatformPlayer player, OTSprite sprite, bool awayFromPlayer, bool destroyWhenDone) {
		float side = awayFromPlayer ? (player.Facing == PlayerDirection.Right ? 1f : -1f) : 0f;
		Vector2 origin = sprite.position;
		if(sprite.gameObject == gameObject) sprite.enabled = false;
		else sprite.gameObject.SetActive(false);

		var flying = new List<Transform>();
		var velocities = new List<Vector2>();
		for(int i = 0; i < pieces; i++) {
			GameObject piece = new GameObject(name + " piece");
			piece.transform.position = origin;
			piece.AddComponent<OTSprite>();
			flying.Add(piece.transform);
			velocities.Add(new Vector2(side * speed + Random.Range(-speed, speed) / 2f, Random.Range(speed / 2f, speed)));
		}
		StartCoroutine(Fly(flying, velocities, destroyWhenDone));
	}

	IEnumerator Fly(List<Transform> flying, List<Vector2> velocities, bool destroyWhenDone) {
		for(float t = 0f; t < lifetime; t += Time.deltaTime) {
			for(int i = 0; i < flying.Count; i++) {
				velocities[i] = new Vector2(velocities[i].x, velocities[i].y - gravity * Time.deltaTime);
				flying[i].Translate(velocities[i] * Time.deltaTime, Space.World);
			}
			yield return null;
		}
		foreach(Transform piece in flying) Destroy(piece.gameObject);
		if(destroyWhenDone) Destroy(gameObject);
	}
}
