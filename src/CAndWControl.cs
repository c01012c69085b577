/*
 * Base for input behaviours that react to gesture events from the sibling PlayerControls
 * component.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerControls))]
public abstract class CAndWControl : MonoBehaviour {
	protected PlayerControls controls;

	/// <summary>
	/// Caches controls in Awake so subclasses can subscribe in Start; overrides must call base.
	/// </summary>
	protected virtual void Awake() {
		this.controls = GetComponent(typeof(PlayerControls)) as PlayerControls;
	}
}
