/*
 * Owl whose head turns to face the player. It looks left or right once the player is more than
 * frontCheck units to that side, and back to the front when they come closer. A pull on the
 * parent's DarknessCheck ends this: it enables the parent's DarknessPull, disables the parent
 * collider, destroys the head sprite component, sets the body to frame pulledIndex and disables
 * Update.
 */
using UnityEngine;

public class Owl : MonoBehaviour {
	private enum HeadDirection {
		Left,
		Front,
		Right
	}


	public float frontCheck = 3.0f;
	public int pulledIndex = 11;
	private OTAnimatingSprite headSprite;
	private PlatformPlayer player;
	private Vector3 lastPlayerPos;
	private HeadDirection headDirection = HeadDirection.Front;

	private void Awake() {
		headSprite = GetComponentInChildren<OTAnimatingSprite>();
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		lastPlayerPos = Vector3.zero;

		DarknessCheck check = transform.parent.GetComponent<DarknessCheck>();
		DarknessPull pull = transform.parent.GetComponent<DarknessPull>();
		pull.enabled = false;

		OTSprite bodySprite = GetComponent<OTSprite>();

		check.onPull += delegate {
			pull.enabled = true;
			transform.parent.collider.enabled = false;
			Destroy(headSprite);
			bodySprite.frameIndex = pulledIndex;
			enabled = false;
		};
	}

	private void Start() {
		headSprite.PlayOnce("Front");
	}

	private void Update() {
		// Keeps the last known position when no player is found.
		if (player != null) {
			lastPlayerPos = player.transform.position;
		}

		switch(headDirection) {
			case HeadDirection.Left:
				// For example, with frontCheck 3 the head turns left once the player is more than
				// 3 units to the left, and it returns to the front when that gap falls below 3.
				if (transform.position.x - lastPlayerPos.x < frontCheck) {
					headSprite.PlayOnce("Front");
					headDirection = HeadDirection.Front;
				}
				break;
			case HeadDirection.Front:
				if (transform.position.x - lastPlayerPos.x > frontCheck) {
					headSprite.PlayOnce("Left");
					headDirection = HeadDirection.Left;
				} else if (lastPlayerPos.x - transform.position.x > frontCheck) {
					headSprite.PlayOnce("Right");
					headDirection = HeadDirection.Right;
				}
				break;
			case HeadDirection.Right:
				if (lastPlayerPos.x - transform.position.x < frontCheck) {
					headSprite.PlayOnce("Front");
					headDirection = HeadDirection.Front;
				}
				break;
		}
	}
}
