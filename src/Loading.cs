using UnityEngine;

/// <summary>
/// Scene changes. Load() goes to the menu scene, Load(name) to the named scene; the engine loads
/// at the end of the frame, so calling either every frame is harmless.
/// </summary>
public static class Loading {
	public const string menuSceneName = "Menu";

	public static void Load() {
		Load(menuSceneName);
	}

	public static void Load(string sceneName) {
		Application.LoadLevel(sceneName);
	}
}
