/*
 * Checks the level HUDs and end screens. Each test loads a scene, drives it with Commands taps and
 * key events, direct calls on HUD objects and simulated steps, then reads the UI description
 * lines. Progress and preferences are set before Load wherever the level must read them at start.
 * Count tallies description lines that hold an image name padded by spaces. The finds the first
 * live object of a type.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level HUDs, the space and falling levels, the intro run, the pedestal slideshow and the vignette.</summary>
public class HudTests : TestScene
{
	/// <summary>
	/// The padding spaces keep one name from matching inside another: counting " cw_life.png " does
	/// not count "cw_lifeTemp.png" or "cw_lifeLoss.png".
	/// </summary>
	int Count(string image) { return UI.Describe().Count(l => l.Contains(" " + image + " ")); }
	/// <summary>
	/// Returns one live object of the type, or null when there is none.
	/// </summary>
	T The<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	void Load(string level)
	{
		Host.LoadScene(level);
		// Two steps let the scene's HUD objects start before the test reads them.
		Host.Step(2);
	}

	[Fact]
	public void PauseStopsTimeAndShowsTheMenuAndPlayGoesOn()
	{
		Load("1-3");
		Assert.False(Shows("level_select.png"));
		Commands.Tap("pause_play_background.png");
		// Ten steps let the pause menu slide in before time stops; the second tap acts at once,
		// with no step.
		Host.Step(10);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Shows("level_select.png"));
		Assert.False(The<PlayerControls>().enabled);
		Commands.Tap("pause_play_background.png"); // the play button now shares the image
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shows("level_select.png"));
		Assert.True(The<PlayerControls>().enabled);
	}

	[Fact]
	public void MusicAndVibrateSettingsAreKeptAndTheMusicFollows()
	{
		// Music is forced on before load so the level starts its music and the toggle has
		// something to stop.
		UserPrefs.Boolean["Music"] = true;
		Load("1-3");
		var music = GameObject.Find("MusicHandler").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Commands.Tap("pause_play_background.png");
		Host.Step(10);
		Commands.Tap("audio.png");
		Assert.False(UserPrefs.Boolean["Music"]);
		Assert.False(music.isPlaying);
		Commands.Tap("vibrate.png");
		Assert.True(UserPrefs.Boolean["Rumble"]);
		// A second audio tap restarts the same source, so the setting and the playback follow each
		// other both ways.
		Commands.Tap("audio.png");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void TheControlsPopupShowsOnlyLearnedAbilities()
	{
		// 1-1 lists run but not peg grab, while 1-3 lists peg grab and dive, so the popup follows
		// what the player has learned.
		Load("1-1");
		Commands.Tap("pause_play_background.png");
		Host.Step(10);
		Commands.Tap("controls.png");
		Host.Step(2);
		Assert.True(Shows("run"));
		Assert.False(Shows("peg grab"));
		Load("1-3");
		Commands.Tap("pause_play_background.png");
		Host.Step(10);
		Commands.Tap("controls.png");
		Host.Step(2);
		Assert.True(Shows("peg grab"));
		Assert.True(Shows("dive"));
	}

	[Fact]
	public void HeartsFollowHealthAndTemporaryHearts()
	{
		// A TempHeart bought before load gives three normal hearts plus one temporary one. The
		// first hit spends the temporary heart and shows its loss image.
		GameProgress.instance.AddPurchase("TempHeart");
		Load("1-1");
		Assert.Equal(3, Count("cw_life.png"));
		Assert.Equal(1, Count("cw_lifeTemp.png"));
		var player = The<PlatformPlayer>();
		player.Injure(DamageElement.Normal);
		Assert.Equal(0, Count("cw_lifeTemp.png"));
		Assert.Equal(1, Count("cw_lifeLossTemp.png"));
		Host.Step(60);
		// The second hit, 60 steps later, takes a normal heart: two remain, plus a loss image that
		// fades out within 20 steps.
		player.Injure(DamageElement.Normal);
		Assert.Equal(2, Count("cw_life.png"));
		Assert.Equal(1, Count("cw_lifeLoss.png"));
		Host.Step(20);
		Assert.Equal(0, Count("cw_lifeLoss.png")); // faded away
	}

	[Fact]
	public void TheShopsExtraHeartStartsTheLevelWithOneMoreHeart()
	{
		// ExtraHeart gives four hearts at start, and a hit removes one of them.
		GameProgress.instance.AddPurchase("ExtraHeart");
		Load("1-1");
		Assert.Equal(4, Count("cw_life.png"));
		The<PlatformPlayer>().Injure(DamageElement.Normal);
		Assert.Equal(3, Count("cw_life.png"));
	}

	[Fact]
	public void AnAttackShowsAPillOnTheMeterUntilItsChunkHasEmptied()
	{
		Load("1-2");
		Assert.False(Shows("attackPill_Full.png"));
		// Pressing and releasing D starts an attack in 1-2, and the full pill shows on the meter.
		Commands.Run("key D down");
		Commands.Run("key D up");
		Host.Step(2);
		Assert.True(Shows("attackPill_Full.png"));
		// While the meter is in use, no empty-pill sprite sits at alpha 0.00.
		Assert.DoesNotContain(UI.Describe(), l => l.StartsWith("sprite attackPill_Empty.png") && l.Contains("alpha 0.00"));
		Host.Step(60); // the chunk empties in two seconds
		Assert.False(Shows("attackPill_Full.png"));
		Host.Step(80); // and the meter fades two seconds later
		// Every empty-pill line must read alpha 0.00; Assert.All also passes when there are no
		// such lines.
		Assert.All(UI.Describe().Where(l => l.StartsWith("sprite attackPill_Empty.png")), l => Assert.Contains("alpha 0.00", l));
	}

	[Fact]
	public void TheHudHooksShowCountsPointsPopupsAndTips()
	{
		Load("1-3");
		var hud = The<PlatformMenu>();
		// Setting the counters on PlatformMenu is enough: five steps later the icons and the "12"
		// and "2 / 3" labels are fully on screen.
		hud.OrbCount = 12;
		hud.BigOrbCount = 2;
		Host.Step(5);
		Assert.True(Whole("orb_icon.png") && Whole("\"12\"")); // slid up onto the screen
		Assert.True(Whole("level_orb.png") && Whole("\"2 / 3\""));
		// A DarknessOverlay of 0.5 shows the warning sprite at x -64, which the prefix match
		// checks.
		hud.DarknessOverlay = 0.5f;
		Assert.Contains(UI.Describe(), l => l.StartsWith("sprite darknessWarning.png at (-64,"));
		// OrbPoint and BabyPoint are shown in the pause menu, so the counts are taken after
		// pausing.
		hud.OrbPoint = true;
		hud.BabyPoint = true;
		Commands.Tap("pause_play_background.png");
		Host.Step(10);
		Assert.Equal(2, Count("level_orb.png")); // the point and the big orb counter
		Assert.Equal(1, Count("level_baby.png"));
		Commands.Tap("pause_play_background.png");
		// A popup text, an ability popup and a tip all appear within a few steps of their calls.
		hud.PopupText("Nice!");
		hud.AbilityPopup("You learned", "Dive", "swipe down twice");
		Host.Step(5);
		Assert.True(Shows("Nice!"));
		Assert.True(Shows("Dive"));
		hud.ShowTip("Keep_moving", 1f);
		Host.Step(3);
		Assert.True(Shows("Keep_moving"));
	}

	[Fact]
	public void TheWinScreenShowsPointsOrbsAndGoesToTheNextLevel()
	{
		// orbsCollected is changed between load and win; the screen must show 55, the value at win
		// time.
		GameProgress.instance.orbsCollected = 40;
		Load("1-3");
		GameProgress.instance.orbsCollected = 55;
		((PlatformProgress)GameProgress.instance["1-3"].detail).allOrbsCollected = true;
		The<Level>().Win(false);
		// 90 steps after Win(false) the level is completed, the third point is kept and the win
		// images are drawn.
		Host.Step(90);
		Assert.True(GameProgress.instance["1-3"].completed);
		Assert.True(GameProgress.instance["1-3"].detail.ThirdPoint); // no heart lost
		Assert.True(Shows("heart_yes_win.png"));
		Assert.True(Shows("orbs_win.png"));
		Assert.True(Shows("bab_caged_win.png"));
		Assert.True(Shows("55"));
		Assert.True(Shows("Level 1-3"));
		// next_level goes from 1-3 to S-1.
		Commands.Tap("next_level.png");
		Host.Step();
		Assert.Equal("S-1", Application.loadedLevelName);
	}

	[Fact]
	public void DeathShowsTheLoseScreenWhoseOffersBuyThroughPurchaseUtil()
	{
		// With 500 orbs, the assist heart is paid with orbs, and the balance falls to 400.
		GameProgress.instance.orbsCollected = 500;
		Load("1-3");
		var player = The<PlatformPlayer>();
		// Three hits 50 steps apart lose the third point; 40 more steps bring up the lose screen.
		for (int i = 0; i < 3; i++) { player.Injure(DamageElement.Normal); Host.Step(50); }
		Assert.False(GameProgress.instance["1-3"].detail.ThirdPoint);
		Host.Step(40);
		Assert.True(Shows("whoops!"));
		Assert.True(Shows("assist_heart.png"));
		Assert.True(Shows("next_level.png"), string.Join("\n", UI.Describe()));
		Commands.Tap("assist_heart.png");
		Commands.Tap("Use Orbs");
		Assert.True(GameProgress.instance.IsPurchaseActive("TempHeart"));
		Assert.Equal(400, GameProgress.instance.orbsCollected);
		// The second argument picks the fourth matching button, counting from one, as the level
		// buttons in the menu tests do.
		Commands.Tap("end_button_backing.png", 4); // level skip, after the shop, heart and head start
		Commands.Tap("Use Orbs");
		Assert.True(GameProgress.instance["1-3"].completed);
		// Replay reloads 1-3, and the TempHeart bought on the lose screen shows as one temporary
		// heart.
		Commands.Tap("replay.png");
		Host.Step();
		Assert.Equal("1-3", Application.loadedLevelName);
		Host.Step(3);
		Assert.Equal(1, Count("cw_lifeTemp.png"));
	}

	[Fact]
	public void TiltSteersTheShipAndTheSpaceHudKeepsScore()
	{
		Load("S-1");
		var ship = The<Spaceship>();
		Assert.Equal(3, Count("space_Life.png"));
		// A tilt of 0.5 held for 30 steps carries the ship past x 3.
		Commands.Run("tilt 0.5");
		Host.Step(30);
		Assert.True(ship.transform.position.x > 3f);
		// After tilt -0.1 the first 30 steps ease the speed; the next 30 must move the ship left
		// by 0.3 × maxSpeed, to two decimals. With a maxSpeed of 10, that is 3 units in one
		// second.
		Commands.Run("tilt -0.1");
		Host.Step(30);
		float x = ship.transform.position.x;
		Host.Step(30); // a second at the eased speed
		Assert.Equal(x - 0.3f * ship.maxSpeed, ship.transform.position.x, 2);
		ship.Injure();
		Assert.Equal(2, Count("space_Life.png"));
		var hud = The<SpaceHUD>();
		// The countdown, distance, race progress and popup are set through SpaceHUD, and the
		// labels show within three steps.
		hud.CountdownVisible = true;
		hud.CountdownDistance = 120;
		hud.RaceDarknessProgress = 0.5f;
		hud.PopupText("Faster!");
		Host.Step(3);
		Assert.True(Shows("120") && Shows("Faster!"));
		// The pause button is made visible first so it can be tapped.
		hud.PauseButtonVisible = true;
		Commands.Tap("spaceButton_Pause.png");
		Host.Step(10);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Whole("spaceButton_Replay.png")); // slid in before time stopped
		Commands.Tap("spaceButton_Play.png");
		// Two more hits after the earlier one use up the three lives; 60 steps later the lose
		// screen shows without a Next button.
		ship.Injure(); ship.Injure();
		Host.Step(60);
		Assert.True(Shows("spaceLose_Back.png"));
		Assert.False(Shows("spaceButton_Next.png"));
	}

	[Fact]
	public void TheSpaceWinScreenStarsNewPoints()
	{
		Load("S-1");
		((SpaceProgress)GameProgress.instance["S-1"].detail).oneStar = true;
		The<Level>().Win(false);
		Host.Step(60);
		Assert.True(Shows("spaceWin_Star.png"));
		Assert.True(Shows("spaceButton_Next.png"));
	}

	[Fact]
	public void TheFallingHudShowsHeartsSplattersTextAndEndScreens()
	{
		// Level P uses FallingGUI and FallPlayer; one Injure takes the hearts from three to two.
		Load("P");
		var gui = The<FallingGUI>();
		Assert.Equal(3, Count("cw_life.png"));
		The<FallPlayer>().Injure();
		Assert.Equal(2, Count("cw_life.png"));
		// Splatter, floating text and the boost sprite all show within ten steps; the clock effect
		// must be drawn at a non-zero alpha.
		gui.Splatter(new Vector2(0.1f, 0.1f));
		gui.FloatText("+100");
		gui.ShowBoostSprite();
		Host.Step(10);
		Assert.True(Shows("+100"));
		Assert.Contains(UI.Describe(), l => l.StartsWith("sprite splatter"));
		Assert.Contains(UI.Describe(), l => l.StartsWith("sprite clock_Effect.png") && !l.Contains("alpha 0.00"));
		The<Level>().Lose();
		Host.Step(60);
		Assert.True(Shows("LoseScreen_Falling.png"));
		// P is reloaded so the win path starts from a fresh level.
		Load("P");
		The<Level>().Win(false);
		Host.Step(60);
		Assert.True(GameProgress.instance["P"].completed);
	}

	[Fact]
	public void TheIntroRunsThePlayerInSilentlyAndGivesEverythingBackAtItsTrigger()
	{
		// Music is forced on so that the silence asserted below comes from the intro.
		UserPrefs.Boolean["Music"] = true;
		Load("2-2");
		var controls = The<PlayerControls>();
		var music = GameObject.Find("MusicHandler").GetComponent<AudioSource>();
		// Four steps into 2-2 the controls are off, the music is silent, the player runs and the
		// letterbox shows. 30 steps later the trigger has restored both and removed itself.
		Host.Step(4);
		Assert.False(controls.enabled);
		Assert.False(music.isPlaying);
		Assert.Equal(PlayerStatus.Running, The<PlatformPlayer>().Status);
		Assert.True(Shows("filler.png")); // the letterbox
		Host.Step(30);
		Assert.True(controls.enabled);
		Assert.True(music.isPlaying);
		Assert.Null(GameObject.Find("Intro Trigger"));
	}

	[Fact]
	public void ThePedestalPlaysItsSlidesInOrderAndATapSkipsTheWait()
	{
		Load("1-3");
		var show = The<PedestalSlideshow>();
		// Begin starts the slides, and a tap on the intro image moves on to slide 01. 30 steps are
		// less than a slide's stay, so slide 02 comes only after a tap.
		show.Begin();
		Host.Step(20);
		Assert.True(Shows("darkWorld_intro.png"));
		Commands.Tap("introOutro.png");
		Host.Step(20);
		Assert.True(Shows("darkWorld_01.png"));
		Host.Step(30); // under the three seconds a slide stays
		Assert.False(Shows("darkWorld_02.png"));
		Commands.Tap("darkWorld_01.png");
		Host.Step(20);
		Assert.True(Shows("darkWorld_02.png"));
		// End records the DarkForest pedestal as found and completes 1-3.
		show.End();
		Assert.True(GameProgress.instance.IsPedestalFound(PedestalSlideshow.SetSlides.DarkForest));
		Assert.True(GameProgress.instance["1-3"].completed);
	}

	[Fact]
	public void TheVignetteIsTheLargerOfItsAnimatedFloorAndTheRequest()
	{
		Load("1-3");
		var vignetting = The<Vignetting>();
		var mediator = The<VignettingMediator>();
		// A request of 0.1 is below the animated floor, so after 30 steps the intensity reads 0.6
		// to one decimal. A request of 0.9 is above the floor and shows at once, to three
		// decimals.
		mediator.Intesity = 0.1f;
		Host.Step(30); // the animated floor rises to 0.6 at one second
		Assert.Equal(0.6f, vignetting.intensity, 1);
		mediator.Intesity = 0.9f;
		Assert.Equal(0.9f, vignetting.intensity, 3);
		var animator = The<VignetteAnimator>();
		// With disableVigOnDestroy set, destroying the animator turns off both the Vignetting and
		// its mediator; Destroy takes effect at the end of the frame, so one step runs first.
		animator.disableVigOnDestroy = true;
		Object.Destroy(animator);
		Host.Step();
		Assert.False(vignetting.enabled);
		Assert.False(mediator.enabled);
	}
}
