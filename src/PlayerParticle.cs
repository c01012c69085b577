/*
 * Base for player-following effects: it finds the tagged player in Awake, starts the effect one
 * frame after Start, and restarts it on each later enable.
 */
using UnityEngine;
using System.Collections;

public abstract class PlayerParticle : MonoBehaviour {
	protected PlatformPlayer player;
	/// <summary>
	/// Stays false until the delayed first start, so an OnEnable before then doesn't start the
	/// effect twice.
	/// </summary>
	private bool started;

	protected abstract void StartParticle();
	protected abstract void CorrectTransform(Rectangle playerBounds);

	protected virtual void Awake() {
		this.started = false;
		this.player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	// Use this for initialization
	private IEnumerator Start () {
		yield return null;
		StartParticle();
		this.started = true;
	}

	void OnEnable() {
		if (this.started)
			StartParticle();
	}
}
