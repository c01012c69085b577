/*
 * Hides this grab point's sprite and catches the player while it overlaps the peg, sits below the
 * peg's centre, has learned WallHop and isn't already hanging. A catch faces the player by the
 * sprite's flip, sets hanging and moves the player so its top centre meets the collider's top
 * centre. snap blocks repeat catches until something leaves the trigger.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Peg : MonoBehaviour {
	private PlatformPlayer player;
	private OTSprite sprite;
	private BoxCollider boxCollider;
	private bool snap;

	public void Awake()
	{
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		sprite = GetComponent<OTSprite>();
		boxCollider = GetComponent<BoxCollider>();
		snap = true;
	}
	
	// Use this for initialization
	protected void Start () {
		this.sprite.enabled = false;
	}

	protected void OnTriggerStay(Collider other) {
		if (this.snap && other.CompareTag("Player"))
			CatchPeg();
	}

	public void OnTriggerExit(Collider other) {
		// Any collider leaving re-arms snap, not only the player.
		this.snap = true;
	}

	private void CatchPeg() {
		if (player.Status != PlayerStatus.Hanging && player.BoundingBox.Center.y < boxCollider.bounds.center.y && GameProgress.instance.IsLearned(CollectibleAbility.WallHop)) {
			player.Facing = (sprite.flipHorizontal) ? PlayerDirection.Left : PlayerDirection.Right;
			player.Status = PlayerStatus.Hanging;
			// Moves by the gap between the two top-centre points; a peg top at (5, 3) and a player
			// top at (4.5, 2.8) give a move of (0.5, 0.2).
			player.Handler.ApplyMovement(new Vector2(boxCollider.bounds.center.x, boxCollider.bounds.max.y) - player.BoundingBox.TopCenter);
			this.snap = false;
		}
	}
}
