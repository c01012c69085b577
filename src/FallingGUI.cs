/*
 * Builds and drives the in-game HUD and menus for a falling level, layered over the PauseMenu
 * base. Start creates a black panel that HidePauseMenu parks off the right edge and ShowPauseMenu
 * slides in; it holds pause/play, level select, retry, sound, controls and vibrate buttons. The
 * hearts follow the player's HealthChanged event. The controls popup gets its own toolkit on first
 * use and is hidden and shown after that. The win and lose screens first destroy the pause
 * widgets, then bounce a panel in. The win screen reveals stars earned this run by comparing the
 * progress snapshot taken in Awake with the level's current progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The HUD and menu for Falling
/// </summary>
public class FallingGUI : PauseMenu
{
    #region Private Constants

    private const string controlsPopupBacking = "Controls_ButtonBacking.png";
    private const float baseTextScale = 1.0f / 3;
    private const float pointTextScale = 0.3999996f;
    private const float orbCounterTextScale = 2.0f / 3;

    // Pause menu button positions
    private const int pauseButtonX = -48;
    private const int pauseButtonY = 40;

    /// <summary>
    /// X offsets for the two button columns of the pause panel, given to BuildMenuButton in
    /// unscaled pixels.
    /// </summary>
    private const int leftColumn = -185;
    private const int rightColumn = -77;

    /// <summary>
    /// Y offsets for the three button rows: retry and level select on top, sound and controls in
    /// the middle, vibrate at the bottom.
    /// </summary>
    private const int topButtonRow = 151;
    private const int middleButtonRow = 241;
    private const int bottomButtonRow = 325;

    // Controls position
    private const int controlsPopupX = -130;
    private const int controlsPopupY = 15;

    private const float baseFontScale = 0.33f;

    /// <summary>
    /// Shared y offset of the three win-screen stars, whose x offsets are -160, 0 and 160.
    /// </summary>
    private const int winScreenPointY = -12;

    /// <summary>
    /// Seconds for both the fade in and the fade out of the booster overlay.
    /// </summary>
    private const float boostFadeDuration = 1.0f;

    #endregion

    #region Public Variables

    /// <summary>
    /// Has no initializer, so it is 0 unless set elsewhere. It is the lower bound of the random
    /// fade-in time in ShowSplatter.
    /// </summary>
    public float splatterMinimumFadeInDuration;

    #endregion

    #region Public Constants

    public float splatterMaximumFadeInDuration = 0.2f;

    /// <summary>
    /// Seconds ShowSplatter waits after starting the fade-in before it starts the fade-out, so the
    /// fade-in time is counted inside it.
    /// </summary>
    public float splatterDuration = 6.0f;

    public float splatterMinimumFadeOutDuration = 0.4f;

    public float splatterMaximumFadeOutDuration = 0.8f;

    /// <summary>
    /// ShowSplatter picks one entry at random for each splatter, and Splatter does nothing when the
    /// array is empty.
    /// </summary>
    public string[] splatterImages = new string[]
    {
        "splatter1.png",
        "splatter2.png",
        "splatter3.png",
        "splatter4.png"
    };

    #endregion

    #region Private Variables

    /// <summary>
    /// Set at the end of ShowControls and HideControls, and read by ToggleControls to choose
    /// between them.
    /// </summary>
    private bool controlsShowing;

    /// <summary>
    /// Level progress taken as a Clone in Awake, before the run can change it. ShowWinMenu compares
    /// it with the current progress to tell stars that were already held from stars earned just
    /// now.
    /// </summary>
    private FallingProgress previousProgress;
    
    // Pause/play buttons
    private UIButton _pauseButton;
    private UISprite _pauseSprite;
    private UIButton _playButton;
    private UISprite _playSprite;

    // In game menu buttons
    private UISprite _menuBackground;
    private UIButton _menuSoundButton;
    private UIButton _menuVibrateButton;
    private UISprite _menuStripOne;
    private UISprite _menuStripTwo;

    /// <summary>
    /// Full-height overlay that starts fully transparent, faded by ShowBoostSprite and
    /// HideBoostSprite.
    /// </summary>
    private UISprite _boosterSprite;

    #region Controls

    private UIButton controlsButton;
    private UITextInstance controlsLabel;

    /// <summary>
    /// Font shared by the panel label, the end-screen orb count, floating texts and the Everyplay
    /// button.
    /// </summary>
    private UIText hurryUp;

    #endregion

    #region Popup Menu Variables

    /// <summary>
    /// Popup font, toolkit and backing are built on the first ShowControls and reused on later
    /// calls.
    /// </summary>
    UIText controlsFont;
    UIToolkit controlsPopupToolkit;
    UISprite controlsPopupBackgroud;

    #endregion

    #endregion

    #region Terribly Confusing & Hacky Implementation Details

    private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(0.35f, 0.4125f);
    /// <summary>
    /// Sits 0.075 left of the orb icon: (0.35 - 0.075, 0.4125) = (0.275, 0.4125).
    /// </summary>
    private static readonly Vector2 END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(-0.075f, 0.0f);
    /// <summary>
    /// Gap in unscaled pixels between end-screen buttons in the horizontal layout.
    /// END_BUTTON_OFFSET is the first offset given to the container's pixelsFromCenter.
    /// </summary>
    private const float END_BUTTON_SPACING = 60f;
    private const float END_BUTTON_OFFSET = 126.0f;
    private const float END_LEFT_COLUMN = -0.4f;
    private const float END_SHARE_SPACING = 0.25f;
    private const float END_SHARE_MIDDLE = 0.0f;
    /// <summary>
    /// Works out to -0.25, with the bottom at +0.25. Only the top value is passed to the Everyplay
    /// button.
    /// </summary>
    private const float END_SHARE_TOP = END_SHARE_MIDDLE - END_SHARE_SPACING;
    private const float END_SHARE_BOTTOM = END_SHARE_MIDDLE + END_SHARE_SPACING;
    private const float END_COMPLEX_FONT_SCALE = 0.3f;

    /// <summary>
    /// Facecam preview offsets, measured from the top-left origin set in PositionFacecam.
    /// </summary>
    private const int FACECAM_X = 11;
    private const int FACECAM_Y = 65;
    #endregion

    #region Public

    #region Menu Visibility

    /// <summary>
    /// The setter ignores its value, so setting it through the base class has no effect in this
    /// HUD.
    /// </summary>
    protected override bool GameMenuVisibility { set { } }

    /// <summary>
    /// True (menu open) disables the pause button and shows the play button and its icon. False
    /// hides them and enables pause again.
    /// </summary>
    protected override bool MenuVisibility
    {
        set
        {
            _pauseButton.disabled = value;
            bool oppositeVisibility = !value;
            _playButton.hidden = oppositeVisibility;
            _playSprite.hidden = oppositeVisibility;
        }
    }

    private void ToggleControls()
    {
        if (controlsShowing)
            HideControls();
        else
            ShowControls();
    }

    /// <summary>
    /// Button and icon are separate objects, so both must be hidden together.
    /// </summary>
    protected override bool PauseButtonVisibility
    {
        set
        {
            _pauseButton.hidden = !value;
            _pauseSprite.hidden = !value;
        }
    }

    #endregion

    #endregion

    #region Private

    #region Unity Delegates

    /// <summary>
    /// The snapshot is keyed by the loaded level's name and taken here, before any play in the
    /// level can update that entry.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        previousProgress = (FallingProgress)GameProgress.instance[Application.loadedLevelName].detail.Clone();
    }
    
    protected override void Start()
    {
        // Layout values are authored for a 640-pixel-high screen. On a 960-pixel screen the factor
        // is 1.5, so pauseOffsets become 20 * 1.5 = 30.
        ScaleFactor = Screen.height / 640f;

		// Booster particle flicker effect
		this._boosterSprite = UI.firstToolkit.addSprite("clock_Effect.png", 0, 0, controlsPopupY);
		// Scales the overlay to screen height and keeps its aspect ratio. A 320-high sprite on a
		// 640 screen gives ratio 2, so both sides double. Alpha is then set to 0 so it stays
		// invisible until ShowBoostSprite.
		float ratio = Screen.height / this._boosterSprite.height;
		this._boosterSprite.setSize(this._boosterSprite.width * ratio, this._boosterSprite.height * ratio);
		this._boosterSprite.positionCenter();
		Color spriteColor = this._boosterSprite.color;
		spriteColor.a = 0;
		this._boosterSprite.color = spriteColor;

        base.Start();

        UIEdgeOffsets pauseOffsets = new UIEdgeOffsets(Mathf.RoundToInt(20f * ScaleFactor));
        UIEdgeOffsets buttonOffsets = new UIEdgeOffsets(Mathf.RoundToInt(17f * ScaleFactor));

        this.hurryUp = new UIText("falling_hurry_up", "falling_hurry_up_0.png");

        #region Build PauseMenu

        // Black panel 274 scaled pixels wide, 40 scaled pixels taller than the screen, anchored
        // top-right. HidePauseMenu later moves it off screen.
        _menuBackground = UI.firstToolkit.addSprite("filler.png", 0, 0, 1);
        this._menuBackground.setSize(274f * ScaleFactor, Screen.height + (40f * ScaleFactor));
        this._menuBackground.pixelsFromTopRight();
        this._menuBackground.color = Color.black;

		// Parented to the panel's parent rather than the panel, so it stays put while the panel
		// slides. It is then enlarged by the base press scale factor.
		_pauseButton = this.BuildMenuButton("pause_play_background.png", _menuBackground.parentUIObject, pauseButtonX, pauseButtonY, pauseOffsets, this.PauseGame, 1);

        // So it appears above the in-game menu background when that slides on screen
        _pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 3f);
        _pauseButton.setSize(_pauseButton.width * base.buttonPressScaleFactor, _pauseButton.height * base.buttonPressScaleFactor);

        _pauseSprite = this.BuildMenuSprite("pause.png", _pauseButton, 0, 0, 2);
        _pauseSprite.positionCenter();
        _pauseSprite.setSize(_pauseSprite.width * base.buttonPressScaleFactor, _pauseSprite.height * base.buttonPressScaleFactor);

        // The play button and its icon are attached to the panel, so they slide in with it. The
        // icon is placed relative to its button first and only then reparented to the panel.
        _playButton = this.BuildMenuButton("pause_play_background.png", _menuBackground, -58, 60, pauseOffsets, this.UnpauseGame, 1);
        _playButton.setSize(_playButton.width * base.buttonPressScaleFactor, _playButton.height * base.buttonPressScaleFactor);
        _playSprite = this.BuildMenuSprite("play.png", _playButton, 0, 0);
        // Play buttons are comedically off center, let's fix that...
        _playSprite.positionFromCenter(0, 0.05f);
        _playSprite.setSize(_playSprite.width * base.buttonPressScaleFactor, _playSprite.height * base.buttonPressScaleFactor);
        _playSprite.parentUIObject = _menuBackground;

        PauseMenu.BuildMenuLabel(this.hurryUp, "Portal", this._menuBackground, -135, 50, 2.0f / 3);

        // Thin separator strips, 210 by 3 scaled pixels, placed at -0.34 and 0.07 from the panel
        // centre.
        _menuStripOne = UI.firstToolkit.addSprite("filler.png", 0, 0);
        _menuStripOne.parentUIObject = _menuBackground;
        _menuStripOne.setSize(210f * ScaleFactor, 3f * ScaleFactor);
        _menuStripOne.positionFromCenter(-0.34f, 0f);

        UIButton btnLevels = this.BuildMenuButton("level_select.png", _menuBackground, rightColumn, topButtonRow, buttonOffsets, this.LoadMainMenu, 0.75f);

        UIButton btnRetry = this.BuildMenuButton("replay.png", _menuBackground, leftColumn, topButtonRow, buttonOffsets, this.ReloadLevel, 0.8f);

        _menuSoundButton = this.BuildMenuButton("audio.png", _menuBackground, leftColumn, middleButtonRow, buttonOffsets, this.ToggleMusic);

		// Show whether the music is on or off
        _menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;

		UIButton btnControls = this.BuildMenuButton("controls.png", _menuBackground, rightColumn, middleButtonRow, buttonOffsets, this.ToggleControls);

        _menuVibrateButton = this.BuildMenuButton("vibrate.png", _menuBackground, leftColumn, bottomButtonRow, buttonOffsets, this.ToggleVibrate);
        if (!this.GetVibrateButtonFunction())
        {
			// Turn the vibrate button off if this device doesn't have vibrate capability
            _menuVibrateButton.color = Color.gray;
            _menuVibrateButton.disabled = true;
        }
        else
        {
			// Set the vibrate button to the correct state
            this.UpdateVibrateButton();
        }

        _menuStripTwo = UI.firstToolkit.addSprite("filler.png", 0, 0);
        _menuStripTwo.parentUIObject = _menuBackground;
        _menuStripTwo.setSize(210f * ScaleFactor, 3f * ScaleFactor);
        _menuStripTwo.positionFromCenter(0.07f, 0f);

        #endregion

        #region Build The Hearts

        // Requires an object tagged Player carrying a FallPlayer. UpdateHealth passes a difference
        // to ChangeHearts, and passing the full health here matches that only while no hearts
        // exist yet.
        FallPlayer player = GameObject.FindWithTag("Player").GetComponent<FallPlayer>();
        this.ChangeHearts(player.Health);
        // The delegate reads player.Health when the event fires, not when it is subscribed.
        player.HealthChanged += delegate { this.UpdateHealth(player.Health); };

        #endregion

        #region Finish UI

        // Leaves the HUD unpaused: play button hidden, pause enabled, panel parked off screen and
        // rotation locked.
        MenuVisibility = false;
        this.HidePauseMenu();

        #endregion
    }

    protected override void PositionFacecam()
    {
        Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopLeft);
        Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
        Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
    }
    #endregion

    #region UI Building

    /// <summary>
    /// Hearts are parented to the panel's parent, so they do not slide with the pause panel.
    /// </summary>
    protected override void AddHeart()
    {
        base.AddHeart(UI.firstToolkit, "cw_life.png", _menuBackground.parentUIObject, 55, 32, 10);
    }

    protected override void RemoveHeart()
    {
        base.RemoveHeart("cw_lifeLoss.png");
    }

	#endregion

	#region Pause Menu

	/// <summary>
	/// Allows landscape auto-rotation while paused. Over 0.25 s it moves the panel's x to
	/// Screen.width minus its width, so its right edge meets the screen edge, and keeps y and z.
	/// </summary>
	protected override void ShowPauseMenu()
	{
        ScreenRotationManager.AutoRotateLandscape();
        this._menuBackground.manager.StartCoroutine(new UIAnimation(this._menuBackground, 0.25f, UIAnimationProperty.Position, this._menuBackground.position, new Vector3(Screen.width - this._menuBackground.width, this._menuBackground.position.y, this._menuBackground.position.z), Easing.Linear.easeInOut, false).animate());
    }

    /// <summary>
    /// Locks rotation and snaps the panel, with no animation, to minus its own width from the
    /// right, parking it just past the screen edge.
    /// </summary>
    protected override void HidePauseMenu()
    {
        ScreenRotationManager.Lock();
		this._menuBackground.pixelsFromRight(Mathf.RoundToInt(-this._menuBackground.width));
    }

    #endregion

    #region Controls

    /// <summary>
    /// Each piece is checked on its own: a missing piece is built, and one that exists is unhidden.
    /// The toolkit's GameObject stays inactive while its layer, parent, material, config name and
    /// toolkit layer are set, then it is activated and its texture loaded.
    /// </summary>
    protected override void ShowControls()
    {
        if (controlsPopupToolkit == null)
        {
            GameObject go = new GameObject("ControlsPopups");
            go.SetActive(false);
            go.layer = UI.instance.layer;
            go.transform.parent = UI.instance.transform;

            controlsPopupToolkit = go.AddComponent<UIToolkit>();
            controlsPopupToolkit.material = UI.firstToolkit.material;
            controlsPopupToolkit.texturePackerConfigName = "Platformer Controls Popups";
            controlsPopupToolkit.layer = -5;

            go.SetActive(true);
            controlsPopupToolkit.loadTextureAndPrepareForUse();

            controlsFont = new UIText(controlsPopupToolkit, "platform_controls_hurryUp", "platform_controls_hurryUp_0.png");
            controlsFont.wrapMode = UITextLineWrapMode.MinimumLength;
            controlsFont.lineWrapWidth = 500f * ScaleFactor;
        }

        if (controlsPopupBackgroud == null)
        {
            controlsPopupBackgroud = controlsPopupToolkit.addSprite("controls_background.png", 0, 0);
            controlsPopupBackgroud.setSize(controlsPopupBackgroud.width * ScaleFactor, controlsPopupBackgroud.height * ScaleFactor);
            // With ScaleFactor 1 this offsets the backing by 15 and -130 pixels from the centre.
            controlsPopupBackgroud.pixelsFromCenter(Mathf.RoundToInt(15f * ScaleFactor), Mathf.RoundToInt(controlsPopupX * ScaleFactor));
        }
        else
            controlsPopupBackgroud.hidden = false;
        
        if (controlsButton == null)
        {
            // Attached to the backing only long enough to align with its bottom, then detached.
            // The top touch offset is the backing height minus the button height, which stretches
            // the touch area over the whole popup. A 400-high backing and an 80-high button give
            // 320. Tapping anywhere on the popup then calls HideControls.
            controlsButton = UIButton.create(controlsPopupToolkit, "portal.png", "portal.png", 0, 0);
            controlsButton.setSize(controlsButton.width * ScaleFactor, controlsButton.height * ScaleFactor);
            controlsButton.parentUIObject = controlsPopupBackgroud;
            controlsButton.pixelsFromBottom(0);
            controlsButton.parentUIObject = null;
            controlsButton.onTouchUpInside += (UIButton button) =>
            {
                HideControls();
            };

            UIEdgeOffsets touchOffset = new UIEdgeOffsets(Mathf.RoundToInt(controlsPopupBackgroud.height - controlsButton.height), 0, 0, 0);
            controlsButton.normalTouchOffsets = touchOffset;
            controlsButton.highlightedTouchOffsets = touchOffset;
        }
        else
            controlsButton.hidden = false;

        if (controlsLabel == null)
        {
            // Uses the popup font, which wraps at 500 scaled pixels. The text is top-aligned 0.03
            // from the backing's top.
            controlsLabel = controlsFont.addTextInstance("Rotate your device to the left or right to move!", 0, 0, 0.56333274f * ScaleFactor, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
            controlsLabel.parentUIObject = controlsPopupBackgroud;
            controlsLabel.positionFromTop(0.03f, 0);
        }
        else
            controlsLabel.hidden = false;

        // Show the controls
        controlsShowing = true;
    }

    /// <summary>
    /// May run before ShowControls ever has, so each null check skips pieces that were never built.
    /// The objects are only hidden and are reused by the next ShowControls.
    /// </summary>
    protected override void HideControls()
    {
        if (controlsPopupBackgroud != null)
        controlsPopupBackgroud.hidden = true;

        if (controlsButton != null)
            controlsButton.hidden = true;

        if (controlsLabel != null)
            controlsLabel.hidden = true;

        // Hide the popup menu
        controlsShowing = false;
    }

    #endregion

    #region Game End

    /// <summary>
    /// Two mirrored darkness sprites are added first. The buttons, orb icon and label, optional
    /// Everyplay button and stars are then built, the whole group bounces in from the screen
    /// centre, and newly earned stars are animated last.
    /// </summary>
    protected override IEnumerator ShowWinMenu()
    {
        CleanUpForEnd();

        // Each half is half the screen wide and twice its height. The right one is turned 180
        // degrees about y so it mirrors the left.
        UISprite rightDarknessEffect = UI.firstToolkit.addSprite("darknessWarning.png", 0, 0, 4);
        rightDarknessEffect.setSize(Screen.width * 0.5f, Screen.height * 2);
        rightDarknessEffect.positionFromRight(-0.25f, 0);
        rightDarknessEffect.centerize();
        rightDarknessEffect.eulerAngles = new Vector3(0, 180, 0);
        rightDarknessEffect.alphaFrom(0.5f, 0, Easing.Linear.easeInOut);

        UISprite leftDarknessEffect = UI.firstToolkit.addSprite("darknessWarning.png", 0, 0, 4);
        leftDarknessEffect.setSize(Screen.width * 0.5f, Screen.height * 2);
        leftDarknessEffect.positionFromLeft(-0.25f, 0);
        leftDarknessEffect.alphaFrom(0.5f, 0, Easing.Linear.easeInOut);

        UISprite background = BuildEndBackground("WinScreen_Falling.png");
        UIAbstractContainer container = BuildEndContainer(background);

        // The buttons are built in a horizontal layout for spacing, then moved onto the background
        // so they keep those positions but follow its animation.
        List<UIButton> buttons = new List<UIButton>();
        buttons.Add(this.BuildEndMenuButton("popup_levelsButton.png", container, LoadMainMenu));
        buttons.Add(this.BuildEndMenuButton("popup_replayButton.png", container, ReloadLevel));
        buttons.Add(this.BuildEndMenuButton("popup_nextButton.png", container, LoadNextLevel));

        // Sprites that we need to animate, but don't behave like buttons
        List<UISprite> otherSprites = new List<UISprite>();
        otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));

        // Texts that we need to animate, but don't behave like buttons
        List<UITextInstance> otherTexts = new List<UITextInstance>();
        UITextInstance orbLabel = BuildEndOrbLabel();
        otherTexts.Add(orbLabel);

        // Support Everyplay Replay
        if (Everyplay.IsSupported())
        {
            otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, WIN_MENU_GREY, this.hurryUp, END_COMPLEX_FONT_SCALE, orbLabel).backing);
        }

        // A star sprite exists only if earned by now. It starts hidden when it was not held before
        // the run. With oneStar held earlier and twoStars earned now, point1 shows at once and
        // point2 is hidden, then animated with "Second Star".
        FallingProgress points = (FallingProgress)GameProgress.instance[Application.loadedLevelName].detail;

        UISprite point1 = null;
        if (points.oneStar)
        {
            point1 = BuildWinScreenPoint(kitManager, background, "Win_Point1.png", -160, winScreenPointY, -1);
            if (!this.previousProgress.oneStar)
                point1.hidden = true;
        }

        UISprite point2 = null;
        if (points.twoStars)
        {
            point2 = BuildWinScreenPoint(kitManager, background, "Win_Point2.png", 0, winScreenPointY, -1);
            if (!this.previousProgress.twoStars)
                point2.hidden = true;
        }

        UISprite point3 = null;
        if (points.threeStars)
        {
            point3 = BuildWinScreenPoint(kitManager, background, "Win_Point3.png", 160, winScreenPointY, -1);
            if (!this.previousProgress.threeStars)
                point3.hidden = true;
        }

        container.matchSizeToContentSize();
        container.pixelsFromCenter(Mathf.RoundToInt(END_BUTTON_OFFSET * ScaleFactor), 0);

        container.beginUpdates();
        foreach (UIButton button in buttons)
        {
            container.removeChild(button, false);
            button.parentUIObject = background;
        }
        container.endUpdates();

        //We bounce in every sprite from the center of the screen, bounce on bounce action
        Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);
        foreach (UISprite sprite in otherSprites)
        {
            sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
            sprite.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
        }
        foreach (UITextInstance label in otherTexts)
        {
            label.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
            label.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
        }

        background.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
        // Only the background's animation is awaited. The other sprites and labels run their 0.5 s
        // bounce alongside it.
        yield return StartCoroutine(background.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut).runningChain());

        // The buttons are recentred and enabled only once the bounce has finished.
        foreach (UIButton button in buttons)
        {
            ActuallyCenterize(button);
            button.disabled = false;
        }

        //Now that the menu has animated in, animate the points we've JUST earned in
        if (!this.previousProgress.oneStar && point1 != null)
            yield return AnimateWinScreenPoint(point1, "First Star");

        if (!this.previousProgress.twoStars && point2 != null)
            yield return AnimateWinScreenPoint(point2, "Second Star");

        if (!this.previousProgress.threeStars && point3 != null)
            yield return AnimateWinScreenPoint(point3, "Third Star");
    }

    /// <summary>
    /// Same sequence as ShowWinMenu but with no darkness sprites, no next-level button and no
    /// stars, and it uses DEATH_MENU_GREY for the Everyplay button.
    /// </summary>
    protected override IEnumerator ShowLoseMenu()
    {
        CleanUpForEnd();

        UISprite background = BuildEndBackground("LoseScreen_Falling.png");
        UIAbstractContainer container = BuildEndContainer(background);

        List<UIButton> buttons = new List<UIButton>();
        buttons.Add(this.BuildEndMenuButton("popup_levelsButton.png", container, LoadMainMenu));
        buttons.Add(this.BuildEndMenuButton("popup_replayButton.png", container, ReloadLevel));

        // Sprites that we need to animate, but don't behave like buttons
        List<UISprite> otherSprites = new List<UISprite>();
        otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));

        // Texts that we need to animate, but don't behave like buttons
        List<UITextInstance> otherTexts = new List<UITextInstance>();
        UITextInstance orbLabel = BuildEndOrbLabel();
        otherTexts.Add(orbLabel);
        
        // Support Everyplay Replay
        if (Everyplay.IsSupported())
        {
            otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, DEATH_MENU_GREY, this.hurryUp, END_COMPLEX_FONT_SCALE, orbLabel).backing);
        }

        container.matchSizeToContentSize();
        container.pixelsFromCenter(Mathf.RoundToInt(END_BUTTON_OFFSET * ScaleFactor), 0);

        container.beginUpdates();
        foreach (UIButton button in buttons)
        {
            container.removeChild(button, false);
            button.parentUIObject = background;
        }
        container.endUpdates();

        //We bounce in every sprite from the center of the screen, bounce on bounce action
        Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);
        foreach (UISprite sprite in otherSprites)
        {
            sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
            sprite.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
        }
        foreach (UITextInstance label in otherTexts)
        {
            label.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
            label.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
        }

        background.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
        yield return StartCoroutine(background.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut).runningChain());

        foreach (UIButton button in buttons)
        {
            ActuallyCenterize(button);
            button.disabled = false;
        }
    }

    protected override void UpdateMusicButton()
    {
        // Enabled colour when the Music preference is on, disabled colour otherwise.
        _menuSoundButton.color = UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR;
    }

    /// <summary>
    /// Ends on its first step, so a caller waiting on a tip continues at once.
    /// </summary>
    protected override IEnumerator Tip(string text, float duration)
    {
        yield break;
    }

    /// <summary>
    /// Destroys the pause-panel widgets before an end screen. The controls button and label exist
    /// only if the popup was ever opened, hence the null checks. It then allows landscape rotation
    /// and fades the letterbox.
    /// </summary>
    private void CleanUpForEnd()
    {
        _pauseButton.destroy();
        _pauseSprite.destroy();
        _playButton.destroy();
        _playSprite.destroy();
        _menuSoundButton.destroy();
        _menuVibrateButton.destroy();
        _menuStripOne.destroy();
        _menuStripTwo.destroy();

        if (controlsButton != null)
            controlsButton.destroy();
        if (controlsLabel != null)
            controlsLabel.destroy();

        ScreenRotationManager.AutoRotateLandscape();
        FadeLetterBox(2);
    }

    #region Win Screen Stuff

    private static UISprite BuildEndBackground(string spriteName)
    {
        // Depth 1, scaled by ScaleFactor, set slightly off centre, then centerized.
        UISprite result = UI.firstToolkit.addSprite(spriteName, 0, 0, 1);
        result.setSize(result.width * ScaleFactor, result.height * ScaleFactor);
        result.positionFromCenter(0.00f, 0.10f);
        result.centerize();
        return result;
    }

    private static UIAbstractContainer BuildEndContainer(UIObject parent)
    {
        // Spacing is scaled. With ScaleFactor 1.5 the buttons are 60 * 1.5 = 90 pixels apart.
        UIAbstractContainer result = new UIHorizontalLayout(Mathf.RoundToInt(END_BUTTON_SPACING * ScaleFactor));
        result.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Center;
        result.parentUIObject = parent;
        return result;
    }

    private UITextInstance BuildEndOrbLabel()
    {
		// Shows startingOrbCount right-aligned. It is placed with the y value first and x negated:
		// positionFromCenter(0.4125, -0.275), right-anchored.
		UITextInstance result = this.hurryUp.addTextInstance(startingOrbCount.ToString(), 0, 0, ScaleFactor, 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
        result.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, -END_MENU_ORB_TEXT_POSITION.x, UIyAnchor.Center, UIxAnchor.Right);
        return result;
    }

	/// <summary>
	/// Unhides and recentres the star, then scales it up from zero, playing the named sound when
	/// the scale ends. It returns the coroutine of the drop from (0, -60 scaled) so the caller can
	/// wait for it.
	/// </summary>
	private Coroutine AnimateWinScreenPoint(UISprite sprite, string soundName)
	{
        sprite.hidden = false;
        ActuallyCenterize(sprite);
		sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Exponential.easeIn).onComplete = () => this.sound.PlayGenericSound(soundName);
        return StartCoroutine(sprite.positionFrom(0.5f, new Vector3(0, -60 * ScaleFactor, sprite.localPosition.z), Easing.Exponential.easeIn).runningChain());
	}

    #endregion

    #endregion

    #region Update Functions

    public void UpdateHealth(int currentHealth)
    {
        // Passes the difference to ChangeHearts. Health 3 with 5 hearts shown gives
        // ChangeHearts(-2).
        this.ChangeHearts(currentHealth - this.hearts.Count);
    }

    public void Splatter(Vector2 position)
    {
        if (splatterImages.Length > 0)
            StartCoroutine(ShowSplatter(position));
    }

    #endregion

    /// <summary>
    /// Returns the Coroutine so a caller can yield until the text is gone.
    /// </summary>
    public Coroutine FloatText(string text)
    {
        return StartCoroutine(FloatingText(text));
    }

    public IEnumerator FloatingText(string text)
    {
        // Over 2.5 s the text fades in, grows from 0.1 to full size and moves from a quarter down
        // the screen to its middle. It then holds 3 s. Over 0.25 s more it grows to 1.09, drops to
        // 0.525 of the height, fades out and is destroyed, about 5.75 s in all.
        UITextInstance instance = this.hurryUp.addTextInstance(text, 0, 0, 1.32f * ScaleFactor, 5);
        instance.alignMode = UITextAlignMode.Center;
        instance.verticalAlignMode = UITextVerticalAlignMode.Middle;
        instance.autoRefreshPositionOnScaling = false;
        instance.alphaFromTo(2.5f, 0.0f, 1.0f, Easing.Linear.easeInOut);
        instance.scaleFromTo(2.5f, new Vector3(0.1f, 0.1f, 0.1f), Vector3.one, Easing.Linear.easeInOut);
        yield return instance.positionFromTo(2.5f, new Vector3(Screen.width / 2, Screen.height / -4, 5), new Vector3(Screen.width / 2, Screen.height / -2, 5), Easing.Linear.easeInOut).chain();
        yield return new WaitForSeconds(3);
        instance.scaleTo(0.25f, new Vector3(1.09f, 1.09f, 1.09f), Easing.Linear.easeInOut);
        instance.positionTo(0.25f, new Vector3(Screen.width / 2, Screen.height * -0.525f, 5), Easing.Linear.easeInOut);
        instance.alphaTo(0.25f, 0.0f, Easing.Linear.easeInOut).onComplete = instance.destroy;
    }

	public void ShowBoostSprite()
	{
		// Both directions use the same one-second quartic ease, differing only in the target
		// alpha.
		this._boosterSprite.alphaTo(boostFadeDuration, 1, Easing.Quartic.easeOut);
    }

	public void HideBoostSprite()
	{
		this._boosterSprite.alphaTo(boostFadeDuration, 0, Easing.Quartic.easeOut);
	}

	private IEnumerator ShowSplatter(Vector2 position)
	{
		// Randomly pick a splatter
		UISprite splatter = UI.firstToolkit.addSprite(this.splatterImages[Random.Range(0, this.splatterImages.Length)], 0, 0, controlsPopupY);

      splatter.setSize(splatter.width * ScaleFactor, splatter.height * ScaleFactor);
      splatter.color = new Color(1f, 1f, 1f, 0f);
      splatter.positionFromCenter(position.y, position.x);
      splatter.eulerAngles = new Vector3(0f, 0f, Random.value * 360);
      splatter.alphaTo(Random.Range(splatterMinimumFadeInDuration, splatterMaximumFadeInDuration), 1f, Easing.Exponential.easeIn);
      
      yield return new WaitForSeconds(splatterDuration);
      
      // Fade out length is picked at random between the minimum and maximum fade out durations;
      // the splatter is destroyed once it has faded out.
      splatter.alphaTo(Random.Range(splatterMinimumFadeOutDuration, splatterMaximumFadeOutDuration), 0f, Easing.Sinusoidal.easeIn).onComplete = splatter.destroy;
    }

    #endregion
}
