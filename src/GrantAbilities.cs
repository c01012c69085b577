/*
 * On Awake, records every listed ability as learned in GameProgress.instance.
 */
using UnityEngine;

public class GrantAbilities : MonoBehaviour {
	[Tooltip("These will be granted for free when this script runs")]
	public CollectibleAbility[] abilities;

	protected void Awake() {
		foreach(var a in abilities)
			GameProgress.instance.Learn(a);
	}
}
