/*
 * Shadow creature whose head and body bob up and down until a collider on the darkness layer
 * touches it. Then it plays the pull sound, stops bobbing, shows the body's pull frame, destroys
 * the head and enables DarknessPull. Finally it removes this component.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(DarknessPull))]
[RequireComponent(typeof(PlatformSound))]
public class ShadowCreature : MonoBehaviour {
	private const int darknessLayer = 14;
	public OTSprite headSprite;
	public OTSprite bodySprite;
	public int pullFrame;
	public float headAnimateDistance = 0.2f;
	public float headAnimateIntervals = 0.25f;
	public float bodyAnimateDistance = 0.2f;
	public float bodyAnimateIntervals = 0.25f;
	public float laughPos = 0.9f;
	private DarknessPull pullScript;
	private PlatformSound sound;
	private bool laughed;

	private void Awake() {
		pullScript = GetComponent<DarknessPull>();
		pullScript.enabled = false;
		sound = GetComponent<PlatformSound>();
	}

	private void Start() {
		if (headSprite != null) {
			// The head gets the negated distance, so it starts moving opposite to the body.
			StartCoroutine(Animate(headSprite, headAnimateIntervals, -headAnimateDistance));
		}
		if (bodySprite != null) {
			StartCoroutine(Animate(bodySprite, bodyAnimateIntervals, bodyAnimateDistance));
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == darknessLayer) {
			sound.PlayGenericSound("Pull");
			StopAllCoroutines();
			// Disabled so the trigger cannot fire again before this component is removed.
			collider.enabled = false;
			if (bodySprite != null) {
				bodySprite.frameIndex = pullFrame;
			}
			pullScript.enabled = true;
			if (headSprite != null) {
				Destroy(headSprite.gameObject);
			}
			Destroy(this);
		}
	}

	private IEnumerator Animate(OTSprite sprite, float interval, float distance) {
		while (true) {
			yield return new WaitForSeconds(interval);
			// Each step moves by distance and then flips its sign, so the sprite alternates
			// between two heights. For example, 0.2 moves up 0.2 and then back down 0.2.
			sprite.transform.Translate(0.0f, distance, 0.0f, Space.World);
			distance = -distance;
			if (!laughed) {
				// The laugh plays once, the first time the body (the head when there is none) is
				// left of laughPos in the viewport, 0.9 meaning 90% across the screen.
				Vector3 view = Camera.main.WorldToViewportPoint((bodySprite != null ? bodySprite : sprite).transform.position);
				if (view.x < laughPos) {
					sound.PlayGenericSound("Laugh");
					laughed = true;
				}
			}
		}
	}
}
