/*
 * Checks the level list and credits against their data files. LevelManager.instance is filled by a
 * coroutine that reads level data through WWW, then the tests check parsed fields, name lookups
 * and medal thresholds. Loading a level changes the screen orientation at once, but the scene name
 * changes only after a Host step. Credits are parsed under a decimal-comma locale and are cached
 * after the first load.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Level data from Levels.xml and credits from Resources.</summary>
public class DataTests : TestScene
{
	class Runner : MonoBehaviour { }

	[Fact]
	public void LevelDataLoadsThroughWwwAsTheTitleRunsIt()
	{
		// A Runner component is needed because only a MonoBehaviour can start the loading
		// coroutine.
		var runner = new GameObject("Runner").AddComponent<Runner>();
		// The loading coroutine gets two Host frames to finish.
		runner.StartCoroutine(LevelManager.InstanceFromDefaultPath());
		Host.Step(2);

		var levels = LevelManager.instance;
		Assert.Equal(12, levels.Count);
		Assert.Equal("cutScene1", levels.levelNames[0]);
		Assert.Equal(LevelType.Space, levels["S-1"].type);
		Assert.Equal(LevelHidden.Heart, levels["1-2"].hidden);
		Assert.Equal("DarkCityGate", levels["2-1"].purchase);
		Assert.Equal("Portal", levels["P"].FriendlyNameOrName);
		Assert.Equal("2-2", levels[levels.IndexOf("2-1") + 1].name);
		Assert.False(levels["1-1"].skippable);
		Assert.True(levels.Contains("4-1"));
		Assert.False(levels.Contains("9-9"));
		Assert.Equal(-1, levels.IndexOf("9-9"));
		Assert.Equal(new[] { 1000, 2500, 5000 }, new[] { levels.bronze, levels.silver, levels.gold });
	}

	[Fact]
	public void LoadLevelTurnsTheScreenAndLoadsTheScene()
	{
		// The orientation and the requested name change at once, but the scene is loaded only at
		// the end of the frame, so loadedLevelName is checked after Host.Step.
		LevelManager.instance.LoadLevel("S-1");
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.Equal("S-1", LevelManager.instance.LastRequestedLevel);
		Host.Step();
		Assert.Equal("S-1", Application.loadedLevelName);

		LevelManager.instance.LoadLevel("1-1");
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		Host.Step();
		Assert.Equal("1-1", Application.loadedLevelName);
	}

	[Fact]
	public void AnUnknownLevelFallsBackToTheMenu()
	{
		LevelManager.instance.LoadLevel(99);
		Host.Step();
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
		Assert.Contains(Debug.Lines, l => l.Contains("Level 99 is not in manager."));
	}

	/// <summary>
	/// With bronze at 1000 and silver at 2500, 900 to 1000 reaches bronze, 1000 to 2400 stays
	/// within the bronze band, and 2400 to 2500 reaches silver.
	/// </summary>
	[Theory]
	[InlineData(900, 1000, true)]
	[InlineData(1000, 2400, false)]
	[InlineData(2400, 2500, true)]
	public void CrossingAMedalScore(int before, int after, bool crosses)
	{
		Assert.Equal(crosses, LevelManager.instance.CrossesMedal(before, after));
	}

	[Fact]
	public void CreditsLoadTheirGroupsOnce()
	{
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device whose locale writes a decimal comma
		// The cache is cleared so that this call parses the data under the de-DE culture.
		Credits.creditGroups = null;
		try { Credits.LoadCredits(); } finally { CultureInfo.CurrentCulture = culture; }
		var groups = Credits.creditGroups;
		Assert.Equal(7, groups.Length);
		Assert.Equal(Credits.TextFont.font3, groups[0].font);
		Assert.Equal(1.0f, groups[0].size);
		Assert.Equal("The Developers", groups[2].text);
		Assert.Equal(Credits.TextFont.font1, groups[2].font);
		Assert.Equal(0.6f, groups[2].size);
		Assert.Equal(Color.black, groups[6].color);
		// A second call keeps the cached array instead of parsing again.
		Credits.LoadCredits();
		Assert.Same(groups, Credits.creditGroups);
	}
}
