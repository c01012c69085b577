using UnityEngine;

/// <summary>
/// Kept across scenes once the player has signed in to the social service, for the achievement
/// chime.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AchievementSound : MonoBehaviour {
	protected void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}
