/*
 * Turns touch swipes, through a SwipeDetector it adds to itself, and the W, S, A and D keys into
 * three direction events that ability controls subscribe to. On Start it also attaches ability
 * components to the player's GameObject according to what GameProgress reports as learned. Swipe
 * and hold events pass on only while this component is enabled, but releases always pass on. Key
 * input is read only when something calls ApplyInput.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(PlatformPlayer))]
public class PlayerControls : MonoBehaviour {

	//**********************************************************************************
	// events
	//**********************************************************************************

	public event Action<object, int, Vector2> OnDirection;                              // finger, direction vector
	public event Action<object, int> OnDirectionHold;                                   // finger
	public event Action<object, int> OnDirectionRelease;                                // finger

	//**********************************************************************************
	// properties
	//**********************************************************************************

	public PlatformPlayer Player { get; private set; }


	//**********************************************************************************
	// methods 
	//**********************************************************************************

	void Awake () {
		// RequireComponent guarantees a PlatformPlayer on this GameObject, so Player is set before
		// Start reads it.
		Player = GetComponent<PlatformPlayer>();
	}

	void Start () {
		// One twelfth of the screen height: for example, 1080 pixels rounds to 90, which gives the
		// swipe frame a height of 990.
		int bottomStripHeight = Mathf.RoundToInt(Screen.height * 0.0833333333f);             // assumed not to touch the bottom of the screen
		var swipeDetector = gameObject.AddComponent<SwipeDetector>();
		swipeDetector.frame = new Rect(0, 0, Screen.width, Screen.height - bottomStripHeight);
		// The sender is replaced with this component, so subscribers see PlayerControls rather
		// than the SwipeDetector.
		swipeDetector.OnSwipe += (sender, fingerId, vector) => { if(enabled && this.OnDirection     != null) this.OnDirection    (this, fingerId, vector); };
		swipeDetector.OnSwipeHold += (sender, fingerId)     => { if(enabled && this.OnDirectionHold != null) this.OnDirectionHold(this, fingerId); };
		// Unlike swipe and hold, release is not checked against enabled, so it is forwarded even
		// while this component is disabled.
		swipeDetector.OnTouchUp += (sender, fingerId)       => { if(this.OnDirectionRelease         != null) this.OnDirectionRelease(this, fingerId); };

		var playerObject = Player.gameObject;
		if(GameProgress.instance.IsLearned(CollectibleAbility.Attack))
			playerObject.GetOrAddComponent<AttackControl>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.AttackInAir))
			playerObject.GetOrAddComponent<AttackInAirControl>();
		// With BigFlap learned the player gets FlutterJump, otherwise HopControl; this branch adds
		// one of the two, never both.
		if(GameProgress.instance.IsLearned(CollectibleAbility.BigFlap))
			playerObject.GetOrAddComponent<FlutterJump>();
		else
			playerObject.GetOrAddComponent<HopControl>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.Flutter))
			playerObject.GetOrAddComponent<FlutterFly>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.Glide))
			playerObject.GetOrAddComponent<GlideControl>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.Duck))
			playerObject.GetOrAddComponent<DuckControl>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.ClimbAttack))
			playerObject.GetOrAddComponent<ClimbAttackControl>();
		if(GameProgress.instance.IsLearned(CollectibleAbility.Dive))
			playerObject.GetOrAddComponent<DiveControl>();
	}

	/// <summary>
	/// Each key reports as its own finger id: the down frame fires OnDirection, later held frames
	/// fire OnDirectionHold and the up frame fires OnDirectionRelease, none of them gated on
	/// enabled. If OnDirection has no subscribers, the down frame falls through to the hold branch.
	/// </summary>
	public void ApplyInput() {
		// detect any key press for testing in editor --------------------------

		if(Input.GetKeyDown(KeyCode.W)     && this.OnDirection != null)
			this.OnDirection(this, 0, Vector2.up);
		else if(Input.GetKey(KeyCode.W)    && this.OnDirectionHold != null)
			this.OnDirectionHold(this, 0);
		else if(Input.GetKeyUp(KeyCode.W)  && this.OnDirectionRelease != null)
			this.OnDirectionRelease(this, 0);

		if(Input.GetKeyDown(KeyCode.S)     && this.OnDirection != null)
			this.OnDirection(this, 1, new Vector2(0f, -1f));
		else if(Input.GetKey(KeyCode.S)    && this.OnDirectionHold != null)
			this.OnDirectionHold(this, 1);
		else if(Input.GetKeyUp(KeyCode.S)  && this.OnDirectionRelease != null)
			this.OnDirectionRelease(this, 1);

		if(Input.GetKeyDown(KeyCode.A)     && this.OnDirection != null)
			this.OnDirection(this, 2, new Vector2(-1f, 0f));
		else if(Input.GetKey(KeyCode.A)    && this.OnDirectionHold != null)
			this.OnDirectionHold(this, 2);
		else if(Input.GetKeyUp(KeyCode.A)  && this.OnDirectionRelease != null)
			this.OnDirectionRelease(this, 2);

		if(Input.GetKeyDown(KeyCode.D)     && this.OnDirection != null)
			this.OnDirection(this, 3, Vector2.right);
		else if(Input.GetKey(KeyCode.D)    && this.OnDirectionHold != null)
			this.OnDirectionHold(this, 3);
		else if(Input.GetKeyUp(KeyCode.D)  && this.OnDirectionRelease != null)
			this.OnDirectionRelease(this, 3);
	}
}
