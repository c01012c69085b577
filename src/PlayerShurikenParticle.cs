/*
 * Places a ParticleSystem via the subclass, plays it and destroys the object once one duration has
 * passed.
 */
using UnityEngine;
using System.Collections;

public abstract class PlayerShurikenParticle : PlayerParticle {
	protected ParticleSystem ps;

	protected override void Awake() {
		base.Awake();
		this.ps = GetComponent(typeof(ParticleSystem)) as ParticleSystem;
	}

	protected override void StartParticle () {
		CorrectTransform(player.BoundingBox);
		this.ps.Play();
		StartCoroutine(CleanUp());
	}

	private IEnumerator CleanUp() {
		// Waits in scaled game time, so pausing Time.timeScale also delays cleanup.
		yield return new WaitForSeconds(this.ps.duration);
		this.ps.Stop();
		OT.DestroyObject(this.gameObject);
	}
}
