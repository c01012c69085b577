/*
 * Drives the title, level select, gate, infinite space and shop screens with Commands taps, swipes
 * and key events. Each test checks the loaded scene, GameProgress, UserPrefs and the UI
 * description. Progress is set before ToMenu loads the menu scene and steps twice, so the menus
 * are drawn from it. Shown joins the description for use in failure messages.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The title screen and the menus, driven by taps and swipes as a player would.</summary>
public class MenuTests : TestScene
{
	/// <summary>
	/// Used as an assertion message so that a failed check prints every visible element.
	/// </summary>
	static string Shown() { return string.Join("\n", UI.Describe()); }

	void ToMenu()
	{
		Host.LoadScene(Loading.menuSceneName);
		Host.Step(2);
	}

	[Fact]
	public void TheTitleSetsPreferencesLoadsDataGrantsRewardsAndGoesToTheMenu()
	{
		// Completing S-1 and cutScene2 before the title makes it grant the
		// InfiniteSpaceModeFreemium purchase and CityFilm, but not FirstFilm.
		GameProgress.instance["S-1"].completed = true;
		GameProgress.instance["cutScene2"].completed = true;
		Host.LoadScene("Title");
		Host.Step();
		var title = Object.FindObjectOfType<TitleTasks>();
		// One step in, three load tasks are pending and the defaults are set: music on, rumble
		// off, a target of 30 fps. Two more steps switch to the menu scene.
		Assert.Equal(3, title.taskCount); // the three loads are under way
		Assert.True(UserPrefs.Boolean["Music"]);
		Assert.False(UserPrefs.Boolean["Rumble"]);
		Assert.Equal("Off", UserPrefs.String["Everyplay"]);
		Assert.Equal(30, Application.targetFrameRate);
		Host.Step(2);
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
		Assert.True(GameProgress.instance.IsPurchaseActive("InfiniteSpaceModeFreemium"));
		Assert.True(GameProgress.instance.IsItemCollected("CityFilm"));
		Assert.False(GameProgress.instance.IsItemCollected("FirstFilm"));
		Host.Step(2);
		Assert.True(Shows("mode_story.png"));
	}

	[Fact]
	public void TheTitleKeepsAPlayersSettings()
	{
		// A stored Music false survives the title, so the title does not overwrite a value that is
		// already set.
		UserPrefs.Boolean["Music"] = false;
		Host.LoadScene("Title");
		Host.Step();
		Assert.False(UserPrefs.Boolean["Music"]);
	}

	[Fact]
	public void LevelSelectShowsProgressPagesAndStartsAnUnlockedLevel()
	{
		// With cutscene 1 and 1-1 done and 1-1's animal found, the forest page shows 1-1's points
		// and marks 1-2 as next.
		GameProgress.instance["cutScene1"].completed = true;
		GameProgress.instance["1-1"].completed = true;
		((PlatformProgress)GameProgress.instance["1-1"].detail).animalCollected = true;
		ToMenu();
		Commands.Tap("mode_story.png");
		Host.Step(2);
		Assert.True(Shows("The Forest"));
		Assert.True(Shows("level_baby.png")); // 1-1's points
		Assert.True(Shows("level_orb_no.png"));
		Assert.True(Shows("level_button_stroke.png")); // 1-2 is next
		Assert.True(Shows("?")); // 1-2's hidden heart not found

		Commands.Tap("level_button.png", 3); // 1-3: locked, nothing happens
		Host.Step(2);
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
		Commands.Tap("level_button.png", 2); // 1-2
		Host.Step();
		Assert.Equal("1-2", Application.loadedLevelName);
	}

	[Fact]
	public void LevelPagesTurnBySwipeAndByTheirButtonsAndBackReturnsToTheTop()
	{
		// UnlockLevels opens every page, so the swipes and buttons can reach the later worlds.
		GameProgress.instance.UnlockLevels();
		ToMenu();
		Commands.Tap("mode_story.png");
		Host.Step(2);
		// A swipe from x 700 to x 200 turns forward one page; 15 steps let the slide finish.
		Commands.Swipe(700, 400, 200, 400);
		Host.Step(15);
		Assert.True(Shows("The Moon"), Shown());
		Assert.True(Shows("levelButton_S-1.png"));
		// The Desert button jumps straight to its page; the second arrow image goes back one page,
		// to the City.
		Commands.Tap("worldSelect_Desert.png");
		Host.Step(15);
		Assert.True(Shows("The Desert"));
		Commands.Tap("level_select_arrow.png", 2); // the left arrow: back a page
		Host.Step(15);
		Assert.True(Shows("The City"));
		Commands.Tap("back.png");
		Host.Step(2);
		Assert.True(Shows("mode_story.png"));
		Assert.False(Shows("The City"));
		Commands.Tap("mode_story.png");
		Commands.Run("key Escape down"); // the back key goes back one menu, not two
		Assert.True(Shows("mode_story.png"));
		// quitRequested stays false, so Escape on the level page did not quit the game.
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void ALevelBehindAGateOpensItsGateAndTheGateSellsIt()
	{
		GameProgress.instance.UnlockLevels();
		// With 1500 orbs, opening the gate for 1000 leaves 500 and loads 2-1.
		GameProgress.instance.orbsCollected = 1500;
		ToMenu();
		Commands.Tap("mode_story.png");
		Host.Step(2);
		Commands.Tap("worldSelect_DarkCity.png");
		Host.Step(15);
		Commands.Tap("level_button.png", 1); // 2-1, behind DarkCityGate
		Host.Step(2);
		Assert.Equal("DarkCityGate", Application.loadedLevelName);
		Assert.True(Shows("Open for 1000 orbs"));
		Commands.Tap("Open for 1000 orbs");
		Commands.Tap("Use Orbs");
		Host.Step();
		Assert.Equal("2-1", Application.loadedLevelName);
		Assert.Equal(500, GameProgress.instance.orbsCollected);
	}

	[Fact]
	public void InfiniteSpaceShowsTheBestScoreAndEarnedMedalsAndPlays()
	{
		GameProgress.instance.AddPurchase("InfiniteSpaceModeFreemium");
		// A best of 2600 shows the bronze and silver medals but not gold, and 5000 is also on
		// screen.
		GameProgress.instance.longestSpace = 2600;
		ToMenu();
		Commands.Tap("mode_infinite.png");
		Host.Step(2);
		Assert.True(Shows("2600"));
		Assert.True(Shows("infiniteSpaceMedal_BRONZE.png"));
		Assert.True(Shows("infiniteSpaceMedal_SILVER.png"));
		Assert.False(Shows("infiniteSpaceMedal_GOLD.png"));
		Assert.True(Shows("5000"));
		Commands.Tap("games_leaderboards_white.png");
		// Leaderboards are not available on this platform, so a dialog line is logged, and Ok
		// closes it.
		Assert.Contains("[dialog] Leaderboards: Leaderboards not available on this platform. [Ok]", Debug.Lines);
		Commands.Tap("Ok");
		// The play button loads InfiniteSpace with the screen in portrait.
		Commands.Tap("levelButton_S1.png");
		Host.Step();
		Assert.Equal("InfiniteSpace", Application.loadedLevelName);
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
	}

	[Fact]
	public void InfiniteSpaceStaysShutUntilS1GrantsIt()
	{
		ToMenu();
		// Without the purchase, tapping infinite mode only opens a dialog, and Ok leaves the top
		// menu showing.
		Commands.Tap("mode_infinite.png");
		Assert.Contains(Debug.Lines, l => l.StartsWith("[dialog] Infinite Space:"));
		Commands.Tap("Ok");
		Assert.True(Shows("mode_story.png"));
	}

	[Fact]
	public void TheShopOpensOnItsTabAndBuysWithOrbsOrRealMoney()
	{
		GameProgress.instance.orbsCollected = 1000;
		ToMenu();
		Commands.Tap("mode_crowmart.png");
		Host.Step();
		Assert.True(Shows("Orbs: 1000"));
		Assert.True(Shows("Orb Pack (store)"));
		// The store item completes no payment: no purchase is left in progress and OrbPack is not
		// stored.
		Commands.Tap("Orb Pack (store)");
		Host.Step(3);
		Assert.False(PurchaseUtil.PurchaseInProgress);
		Assert.False(GameProgress.instance.IsPurchaseStored("OrbPack")); // unpaid

		Commands.Tap("tab_Assist.png");
		Assert.True(Shows("Extra Heart 800 orbs"));
		Assert.False(Shows("Level Skip 300 orbs")); // the lose screen's, not the shop's
		Assert.True(Whole("\"Reveal Transmissions 400 orbs\""), Shown()); // the last row fits
		Commands.Tap("tab_Baby.png");
		Assert.True(Shows("Helper Baby 500 orbs"));
		Assert.False(Shows("Snowy Baby 300 orbs")); // needs the helper baby first
		// Buying with orbs spends 500, turns the button to ON and unlocks Snowy Baby. Toggling it
		// to OFF is saved to GameProgress.LocalPath as active="False".
		Commands.Tap("Helper Baby 500 orbs");
		Commands.Tap("Use Orbs");
		Assert.True(Shows("Helper Baby ON"), Shown());
		Assert.True(Shows("Orbs: 500"));
		Assert.True(Shows("Snowy Baby 300 orbs"));
		Commands.Tap("Helper Baby ON");
		Assert.True(Shows("Helper Baby OFF"));
		Assert.Contains("active=\"False\"", File.ReadAllText(GameProgress.LocalPath));
		Commands.Tap("back.png");
		Host.Step();
		Assert.True(Shows("mode_story.png"));
	}
}
