/*
 * Plays a one-shot sprite animation at a position the subclass chooses, then destroys the object
 * when the animation finishes.
 */
using UnityEngine;

public abstract class PlayerParticleObject : PlayerParticle {
	private OTAnimatingSprite sprite;
	/// <summary>
	/// Half turn about Y, used to mirror effects because Awake forces flipHorizontal off.
	/// </summary>
	protected static readonly Quaternion flippedHorizontally = Quaternion.Euler(0, 180F, 0);

	protected override void Awake() {
		base.Awake();
		this.sprite = GetComponentInChildren<OTAnimatingSprite>();
		this.sprite.flipHorizontal = false;
		this.sprite.onAnimationFinish = OnAnimationFinish;
	}

	protected override void StartParticle() {
		// Resets rotation before CorrectTransform so a subclass that rotates starts from identity
		// on each replay.
		this.transform.rotation = Quaternion.identity;
		CorrectTransform(player.BoundingBox);
		this.sprite.transform.localRotation = Quaternion.identity;
		this.sprite.Play();
	}

	private void OnAnimationFinish(OTObject owner) {
		OT.DestroyObject(gameObject);
	}
}
