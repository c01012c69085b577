/*
 * Keeps the achievement and description arrays exactly as the two Receive methods hand them over,
 * and four counters that go straight to PlayerPrefs on every read and write, each reading 0 until
 * first set.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Achievement state loaded from the social service after sign-in, and the counters the game
/// keeps towards them, saved in PlayerPrefs.
/// </summary>
public static class AchievementData {
	/// <summary>
	/// Both arrays stay null until their Receive method is called.
	/// </summary>
	public static IAchievement[] Achievements { get; private set; }
	public static IAchievementDescription[] Descriptions { get; private set; }

	public static void ReceiveAchievements(IAchievement[] achievements) {
		Achievements = achievements;
	}

	public static void ReceiveDescriptions(IAchievementDescription[] descriptions) {
		Descriptions = descriptions;
	}

	/// <summary>
	/// Each ++ on a counter is a PlayerPrefs read followed by a write.
	/// </summary>
	public static int DestroyedTrashCount {
		get { return PlayerPrefs.GetInt("DestroyedTrashCount", 0); }
		set { PlayerPrefs.SetInt("DestroyedTrashCount", value); }
	}

	public static int KilledEnemyCount {
		get { return PlayerPrefs.GetInt("KilledEnemyCount", 0); }
		set { PlayerPrefs.SetInt("KilledEnemyCount", value); }
	}

	public static int DestroyedBushCount {
		get { return PlayerPrefs.GetInt("DestroyedBushCount", 0); }
		set { PlayerPrefs.SetInt("DestroyedBushCount", value); }
	}

	public static int DestroyedCactiCount {
		get { return PlayerPrefs.GetInt("DestroyedCactiCount", 0); }
		set { PlayerPrefs.SetInt("DestroyedCactiCount", value); }
	}
}
