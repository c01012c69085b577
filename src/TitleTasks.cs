/*
 * Runs title-screen startup: Start calls Load, which sets up analytics, ads, default preferences,
 * sign-in and screen scaling, and starts three loading coroutines. Each coroutine raises taskCount
 * before its first yield and lowers it when its load completes. Once the count is back to zero,
 * Update grants items tied to completed progress and calls Loading.Load.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;

public class TitleTasks : MenuBase {

	/// <summary>
	/// Counts loads still running; zero in Update means all have finished.
	/// </summary>
	public int taskCount = 0;
	
	public override void Load() {
		FlurryWrapper.SetDebugLogEnabled(Debug.isDebugBuild);
		FlurryWrapper.StartSession("YOUR_FLURRY_API_KEY");
		new GameObject("Flurry Helper").AddComponent<FlurryAndroidHelper>();

		Chartboost.cacheInterstitial(CBLocation.locationFromName("Start Pressed"));
		Chartboost.cacheInterstitial(CBLocation.locationFromName("End Screen"));
		UnityEngine.Advertisements.Advertisement.allowPrecache = true;
		UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", Debug.isDebugBuild);

		// Create User Prefs as needed
		if(!UserPrefs.HasKey("Music")) {
			// Each default is written only when the key is absent, so saved choices survive later
			// launches.
			UserPrefs.Boolean["Music"] = true;	
		}
		if(!UserPrefs.HasKey("Rumble")) {
			UserPrefs.Boolean["Rumble"] = false;	
		}
		if(!UserPrefs.HasKey("ReviewedVersion")) {
			UserPrefs.String["ReviewedVersion"] = string.Empty;
		}
		if(!UserPrefs.HasKey("MinutesSinceReviewPrompt")) {
			UserPrefs.Float["MinutesSinceReviewPrompt"] = 0f;
		}
		if(!UserPrefs.HasKey("CloudSave")) {
			UserPrefs.Boolean["CloudSave"] = false;	
		}
		if(!UserPrefs.HasKey("PromptForCloudSave")) {
			UserPrefs.Boolean["PromptForCloudSave"] = false;	
		}
		if(Everyplay.IsSupported()) {
			if(!UserPrefs.HasKey("Everyplay")) {
				UserPrefs.String["Everyplay"] = "Off";
			}
			if(UserPrefs.String["Everyplay"] == "Facecam" || UserPrefs.String["Everyplay"] == "Audio") {
				Everyplay.FaceCamRequestRecordingPermission();
			}
		}
		else {
			// Without Everyplay support the setting is forced to Off even if a saved value exists.
			UserPrefs.String["Everyplay"] = "Off";
		}
		// Stamps the current real time under InterstitialShown on every launch.
		UserPrefs.Float["InterstitialShown"] = Time.realtimeSinceStartup;
		if(Debug.isDebugBuild && FindObjectOfType(typeof(FrameCounter)) == null) {
			new GameObject("FrameCounter").AddComponent<FrameCounter>();
		}
		Application.targetFrameRate = 30;

		StartCoroutine(LoadLevelMetadata());
		StartCoroutine(LoadPurchasableData());
		StartCoroutine(LoadSurvivalTips());

		GooglePlayGames.PlayGamesPlatform.Activate ();

		// authenticate user:
		Social.localUser.Authenticate ((bool signedIn) => {
			// handle success or failure
			Debug.Log (signedIn ? "Signed into social as " + Social.localUser.id : "Not signed into social");
			// Achievement data is loaded only after a successful sign-in, and the sound object is
			// created only if none exists.
			if(signedIn) {
				Social.LoadAchievements(AchievementData.ReceiveAchievements);
				Social.LoadAchievementDescriptions(AchievementData.ReceiveDescriptions);
				if(FindObjectOfType(typeof(AchievementSound)) == null) {
					new GameObject("Achievement Sound").AddComponent<AchievementSound>();
				}
			}
		});

		//Autofit scaling stuff.
		MenuBase.WidthRatio = Screen.width / MenuBase.baseScreenWidth;
		MenuBase.HeightRatio = Screen.height / MenuBase.baseScreenHeight;

		// Reads CloudSave after the defaults above, so the key exists here.
		GameProgress.cloudSave = UserPrefs.Boolean["CloudSave"];
		GameProgress.persistentDataPath = Application.persistentDataPath;
	}

	protected override void GoBack() {
		Application.Quit();
	}

	protected override void Update () {
		base.Update();
		if(taskCount == 0) {
			if(GameProgress.instance["S-1"].completed) {
				GameProgress.instance.AddPurchase("InfiniteSpaceModeFreemium", true);
			}
			if(GameProgress.instance["cutScene1"].completed) {
				GameProgress.instance.AddCollectedItem(LevelManager.instance["cutScene1"].hiddenItemName, true);
			}
			if(GameProgress.instance["cutScene2"].completed) {
				GameProgress.instance.AddCollectedItem(LevelManager.instance["cutScene2"].hiddenItemName, true);
			}
			Loading.Load();
		}
	}

	protected void Start() {
		Load();
	}

	protected IEnumerator LoadLevelMetadata() {
		// The increment runs synchronously when StartCoroutine is called, before the nested load
		// yields.
		taskCount += 1; //total of 1 task
		yield return StartCoroutine(LevelManager.InstanceFromDefaultPath());
		// Decrements only after the nested coroutine completes.
		taskCount -= 1;
	}

	protected IEnumerator LoadPurchasableData() {
		taskCount += 1; //total of 1 task
		yield return StartCoroutine(PurchasableData.InstanceFromDefaultPath());
		taskCount -= 1;
	}

	protected IEnumerator LoadSurvivalTips() {
		taskCount += 1; //total of 1 task
		yield return StartCoroutine(SurvivalTips.InstanceFromDefaultPath());
		taskCount -= 1;
	}
}
