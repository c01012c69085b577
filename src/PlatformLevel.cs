using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A platform level: in Awake every collider on the "Platform" layer becomes a Platform, found by
/// its object's name, so platform names must be unique.
/// </summary>
public class PlatformLevel : Level {
	public int platformLayer;
	readonly Dictionary<string, Platform> platforms = new Dictionary<string, Platform>();

	protected void Awake() {
		platformLayer = LayerMask.NameToLayer("Platform");
		foreach(Collider c in FindObjectsOfType(typeof(Collider))) {
			if(c.gameObject.layer == platformLayer && !platforms.ContainsKey(c.gameObject.name)) {
				platforms.Add(c.gameObject.name, new Platform(c.gameObject));
			}
		}
	}

	public IEnumerable<Platform> Platforms {
		get { return platforms.Values; }
	}

	/// <summary>
	/// Null for a name that is no platform.
	/// </summary>
	public Platform GetPlatformByName(string platformName) {
		Platform platform;
		return platforms.TryGetValue(platformName, out platform) ? platform : null;
	}
}
