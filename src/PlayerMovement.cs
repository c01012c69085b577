using UnityEngine;

/// <summary>
/// Movement shared by the player's bodies: a push away from something the player walked into.
/// </summary>
public class PlayerMovement : MonoBehaviour {
	public float pushSpeed = 6f;
	public float pushDuration = 0.2f;

	protected float pushTimeLeft;
	protected float pushDirection;

	/// <summary>
	/// Knocks the player back, away from the source's side, for pushDuration.
	/// </summary>
	public void Push(GameObject source) {
		pushDirection = (transform.position.x < source.transform.position.x) ? -1f : 1f;
		pushTimeLeft = pushDuration;
	}
}
