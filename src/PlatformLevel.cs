using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A platform level: in Awake every collider on the "Platform" layer becomes a Platform, found by
/// its object's name, so platform names must be unique. Winning without losing a heart earns the
/// heart point.
/// </summary>
public class PlatformLevel : Level {
	public int platformLayer;
	private readonly Dictionary<string, Platform> platforms = new Dictionary<string, Platform>();
	private bool heartLost;
	private PlatformPlayer platformPlayer;
	private PlatformMenu hud;

	protected void Awake() {
		platformLayer = LayerMask.NameToLayer("Platform");
		foreach(Collider c in FindObjectsOfType(typeof(Collider))) {
			if(c.gameObject.layer == platformLayer && !platforms.ContainsKey(c.gameObject.name)) {
				platforms.Add(c.gameObject.name, new Platform(c.gameObject));
			}
		}
	}

	/// <summary>
	/// Watches the player's hearts for the point a run earns by losing none.
	/// </summary>
	protected void Start() {
		GameObject player = GameObject.FindWithTag("Player");
		platformPlayer = player == null ? null : player.GetComponent<PlatformPlayer>();
		hud = GetComponent<PlatformMenu>();
		if(platformPlayer == null) return;
		platformPlayer.OnHealthChanged += delta => {
			if(delta >= 0) return;
			heartLost = true;
			if(hud != null) hud.HeartPoint = false;
		};
	}

	/// <summary>
	/// The HUD's attack meter shows a pill for each attack chunk in use, counted whole.
	/// </summary>
	protected void Update() {
		if(platformPlayer != null && hud != null) hud.AttackPillsCount = Mathf.CeilToInt(platformPlayer.AttackChunksUsed);
	}

	protected override void RecordPoints(LevelProgressDetail detail) {
		if(!heartLost) detail.ThirdPoint = true;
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
