using UnityEngine;

/// <summary>
/// The shop.
/// </summary>
public class CrowmartMenu : MonoBehaviour {
	/// <summary>
	/// The tab to open on ("Orb", "Baby" or "Assist"), or null for the first.
	/// </summary>
	public static string requestedTab;
}
