/*
 * Asks this GameObject's PlatformCollidableAI to refit its collider to its sprite.
 */
using UnityEngine;

public class AIPlatformSnapUtil : MonoBehaviour 
{

	/// <summary>
	/// Requires a PlatformCollidableAI on this GameObject, otherwise the call throws.
	/// </summary>
	public void MatchCollider()
	{
		((PlatformCollidableAI) gameObject.GetComponent(typeof(PlatformCollidableAI))).UpdateColliderToSprite();
	}
}
