/*
 * Extends PauseMenu with the space level's HUD: a top container holding pause/play and a row of
 * menu buttons, a vertical race bar (cap, background and a moving darkness marker) on the left
 * edge, a countdown, a blinking tip line and pop-up text. Start builds every element, sets
 * PauseMenu.ScaleFactor that all later sizing uses, and wires hearts to the player's Spaceship, so
 * the setters and menus that touch these fields need Start to have run first. HidePauseMenu snaps
 * the HUD to its resting offsets and ShowPauseMenu slides it back in. At the end of a level
 * CleanUpForEnd removes the HUD, and ShowWinMenu or ShowLoseMenu builds an animated end panel; the
 * win panel compares live progress with the Awake snapshot to reveal newly earned stars.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpaceHUD : PauseMenu {
  /// <summary>
  /// Sound button images; the one used follows the UserPrefs "Music" flag, both when the button is
  /// built and in UpdateMusicButton.
  /// </summary>
  private const string audioOn = "spaceButton_Audio.png";
	private const string audioOff = "spaceButton_AudioOFF.png";
  /// <summary>
  /// Shared y offset for the four menu buttons, which sit at x offsets -400, -300, -200 and -100.
  /// </summary>
  private const int menuButtonsRow = 46;
  
  private const int pauseButtonX = -32;
  private const int pauseButtonY = 118;
  
  /// <summary>
  /// One y offset shared by all three win-screen stars.
  /// </summary>
  private const int starYOffset = -10;

  /// <summary>
  /// Used for both halves of PopupText: the move in with fade-in, then the move on with fade-out.
  /// </summary>
  private const float popupDuration = 0.4f;
	
	/// <summary>
	/// Race-bar coordinates in unscaled sprite pixels, multiplied by raceScale. UpdateRaceDarkness
	/// maps progress 0 to raceBottom and 1 to raceTop; raceX is how far the bar sits shifted left
	/// while the pause menu is hidden.
	/// </summary>
	private const int raceBottom = 713;
	private const int raceTop = 40;
	private const int raceX = 45;

  /// <summary>
  /// Facecam preview offsets, measured from the bottom-right corner set in PositionFacecam.
  /// </summary>
  private const int FACECAM_X = 13;
  private const int FACECAM_Y = 13;
	
	/// <summary>
	/// Progress as it stood when the level loaded; ShowWinMenu compares it with the live progress
	/// to tell which stars were earned on this run.
	/// </summary>
	private SpaceProgress originalProgress;

	/// <summary>
	/// When true, the win screen adds an "Infinite Space Unlocked!" label.
	/// </summary>
	[HideInInspector]
	public bool infiniteTip = false;
	
	/// <summary>
	/// Set in Start so that race cap plus background fill the screen height left below the
	/// container.
	/// </summary>
	private float raceScale = 0;

	/// <summary>
	/// Backing value for RaceDarknessProgress; values at or below zero keep the darkness hidden.
	/// </summary>
	private float _raceDarknessProgress;

	/// <summary>
	/// raceX scaled by raceScale; the horizontal slide ShowPauseMenu applies to the tip label and
	/// darkness.
	/// </summary>
	private Vector3 raceDelta;
	
	public bool CountdownVisible {
		set {
			_countdown.hidden = !value;
		}
	}
	
	public int CountdownDistance {
		set {
			_countdown.text = value.ToString();
		}
	}
	
	/// <summary>
	/// True shows the race bar and container. UpdateRaceDarkness runs after the unhide so the
	/// darkness is hidden again while progress is zero or below.
	/// </summary>
	protected override bool GameMenuVisibility {
		set {
			bool invValue = !value;
			_raceBackground.hidden = invValue;
			_raceDarkness.hidden = invValue;
			_raceCap.hidden = invValue;
			_container.hidden = invValue;
			
			if (value) UpdateRaceDarkness();
		}
	}

  /// <summary>
  /// The pause button and the menu buttons are mutually exclusive: true shows play, replay, stages,
  /// sound and controls and hides pause.
  /// </summary>
  protected override bool MenuVisibility {
    set {
      _pauseButton.hidden = value;
      
      bool invValue = !value;
      _playButton.hidden = invValue;
      _replayButton.hidden = invValue;
      _stagesButton.hidden = invValue;
			_soundButton.hidden = invValue;
      _controlsButton.hidden = invValue;
    }
  }
	
	/// <summary>
	/// Redraws only when the value changes, so repeating a value costs nothing. Start sets -1,
	/// which differs from the default 0 and so hides the darkness at once.
	/// </summary>
	public float RaceDarknessProgress {
		set {
			var old = _raceDarknessProgress;
			_raceDarknessProgress = value;
			if (_raceDarknessProgress != old) UpdateRaceDarkness();
		}
	}
	
	protected override bool PauseButtonVisibility {
    set {
      _pauseButton.hidden = !value;
    }
  }
	
	/// <summary>
	/// One font shared by the countdown, tip, popups and end-screen labels.
	/// </summary>
	private UIText computerFont;
  
  private UITextInstance _countdown;
  
  private UIButton _pauseButton,
                   _playButton;
  private UISprite _container;
  
  private UIButton _stagesButton,
                   _replayButton,
                   _soundButton,
                   _controlsButton;
  
  /// <summary>
  /// Created on first ShowControls and null before that, which is why HideControls and
  /// CleanUpForEnd check it.
  /// </summary>
  private UISprite _controlsPopup;
	
	private UISprite _raceBackground;
	private UISprite _raceDarkness;
	private UISprite _raceCap;

	/// <summary>
	/// Shown and hidden by Tip to make it blink.
	/// </summary>
	private UITextInstance tipLabel;
  
  protected override void Awake() {
    base.Awake();
    
    // Calls Clone on the current scene's progress detail before play can change the live one.
    this.originalProgress = (SpaceProgress) GameProgress.instance[Application.loadedLevelName].detail.Clone();
  }

  protected override void Start() {
    base.Start();
		
		// Scales the whole HUD so the container spans the screen width; a 2048-pixel screen and a
		// 1024-pixel frame give 2.
		PauseMenu.ScaleFactor = Screen.width / UI.firstToolkit.frameForFilename("spaceHUD_Container.png").width;
		
    // Touch padding around buttons, larger for pause/play; at ScaleFactor 2 this is 40 versus 30.
    var largerSizeOffsets = new UIEdgeOffsets(Mathf.RoundToInt(20f * PauseMenu.ScaleFactor));
		var smallerSizeOffsets = new UIEdgeOffsets(Mathf.RoundToInt(15f * PauseMenu.ScaleFactor));

		_container = UI.firstToolkit.addSprite("spaceHUD_Container.png", 0, 0, 2);
    _container.setSize(_container.width * PauseMenu.ScaleFactor, _container.height * PauseMenu.ScaleFactor);

    // Pause and play share one position; MenuVisibility shows only one of them at a time.
    this._pauseButton = BuildMenuButton("spaceButton_Pause.png", _container, pauseButtonX, pauseButtonY, largerSizeOffsets,
                                        PauseGame,
                                        1f);
    this._pauseButton.position = new Vector3(this._pauseButton.position.x, this._pauseButton.position.y, 1f);
    
    this._playButton = BuildMenuButton("spaceButton_Play.png", _container, pauseButtonX, pauseButtonY, largerSizeOffsets,
                                       UnpauseGame,
                                       1f);

    this._replayButton = BuildMenuButton("spaceButton_Replay.png", _container, -400, menuButtonsRow, smallerSizeOffsets,
                                         ReloadLevel,
                                         1f);
    
    this._stagesButton = BuildMenuButton("spaceButton_Menu.png", _container, -300, menuButtonsRow,
																				 smallerSizeOffsets,
                                         LoadMainMenu,
                                         1f);
    
    // The image reflects the preference at build time; later toggles are kept in sync by
    // UpdateMusicButton.
    this._soundButton = BuildMenuButton(UserPrefs.Boolean["Music"] ? audioOn : audioOff, _container, -200, menuButtonsRow, smallerSizeOffsets,
                                       ToggleMusic,
                                       1f);

    this._controlsButton = BuildMenuButton("spaceButton_Controls.png", _container, -100, menuButtonsRow, smallerSizeOffsets,
                                           ShowControls,
                                           1f);
	
		_raceCap = UI.firstToolkit.addSprite("raceHUD_ship.png", 0, 0, 2);
		_raceBackground = UI.firstToolkit.addSprite("raceHUD_back.png", 0, 0, 2);
		
		// Uses the container height after scaling. Example: screen 1536 high, container 186,
		// background 1400 and cap 100 give raceScale (1536 - 186) / 1500 = 0.9.
		raceScale = (Screen.height - _container.height) / (_raceBackground.height + _raceCap.height);

		raceDelta = new Vector3(raceX * raceScale, 0, 0);
		
		_raceCap.setSize(_raceCap.width * raceScale, _raceCap.height * raceScale);
		_raceCap.parentUIObject = _container;
		
		_raceBackground.setSize(_raceBackground.width * raceScale, _raceBackground.height * raceScale);
		_raceBackground.parentUIObject = _container;
		
    _raceDarkness = UI.firstToolkit.addSprite("raceHUD_darkness.png", 0, 0, 0);
		_raceDarkness.setSize(_raceDarkness.width * raceScale, _raceDarkness.height * raceScale);
		_raceDarkness.parentUIObject = _container;
		
    // Needs a GameObject tagged Player with a Spaceship; hearts start at its current health and
    // follow HealthChanged afterwards.
    var spaceship = GameObject.FindWithTag("Player").GetComponent<Spaceship>();
    this.ChangeHearts(spaceship.Health);
    spaceship.HealthChanged += ChangeHearts;

		computerFont = new UIText("Computer-Regular", "Computer-Regular_0.png");

    // Starts as "0" and is placed a scaled offset from the top-right of the container.
    this._countdown = computerFont.addTextInstance("0", 0, 0, 1.5f * PauseMenu.ScaleFactor);
    this._countdown.parentUIObject = _container;
    this._countdown.pixelsFromTopRight(Mathf.RoundToInt(96 * PauseMenu.ScaleFactor), Mathf.RoundToInt(520 * PauseMenu.ScaleFactor));
				
		tipLabel = computerFont.addTextInstance(string.Empty, 0, 0, 2f * PauseMenu.ScaleFactor, 5);
		tipLabel.parentUIObject = _container;
		tipLabel.alignMode = UITextAlignMode.Center;
		tipLabel.verticalAlignMode = UITextVerticalAlignMode.Top;
		
		// Starting state: menu buttons hidden, darkness hidden through progress -1, container and
		// race bar at their hidden offsets, countdown hidden. Progress is set before HidePauseMenu
		// because HidePauseMenu calls UpdateRaceDarkness, which reads it.
		this.MenuVisibility = false;
		this.RaceDarknessProgress = -1;
		
		this.HidePauseMenu();
    this.CountdownVisible = false;

		this.PauseButtonVisible = false;
  }
  
  protected override void PositionFacecam() {
    Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomRight);
    Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
    Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
  }

  /// <summary>
  /// Animates from the positions HidePauseMenu left. Container goes to y 0, and cap and background
  /// go to local x 0, which is exactly raceX * raceScale from where HidePauseMenu put them. Tip and
  /// darkness move by the same raceDelta, so the whole bar slides together over slideInDuration.
  /// </summary>
  protected override void ShowPauseMenu() {
    this._container.manager.StartCoroutine(new UIAnimation(this._container, slideInDuration, UIAnimationProperty.Position,
                                   this._container.position, new Vector3(this._container.position.x, 0, this._container.position.z),
                                   Easing.Linear.easeInOut).animate());
		
    this._raceBackground.manager.StartCoroutine(new UIAnimation(this._raceBackground, slideInDuration, UIAnimationProperty.Position,
                                   this._raceBackground.localPosition, new Vector3(0, this._raceBackground.localPosition.y, this._raceBackground.localPosition.z),
                                   Easing.Linear.easeInOut).animate());
    this._raceCap.manager.StartCoroutine(new UIAnimation(this._raceCap, slideInDuration, UIAnimationProperty.Position,
                                   this._raceCap.localPosition, new Vector3(0, this._raceCap.localPosition.y, this._raceCap.localPosition.z),
                                   Easing.Linear.easeInOut).animate());
    tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, slideInDuration, UIAnimationProperty.Position,
                                   tipLabel.localPosition, tipLabel.localPosition + raceDelta,
                                   Easing.Linear.easeInOut).animate());
    _raceDarkness.manager.StartCoroutine(new UIAnimation(_raceDarkness, slideInDuration, UIAnimationProperty.Position,
                                   _raceDarkness.localPosition, _raceDarkness.localPosition + raceDelta,
                                   Easing.Linear.easeInOut).animate());
  }
	
  /// <summary>
  /// Snaps without animation. The container goes -92 scaled pixels from the top, the cap sits at
  /// the bottom-left shifted left by the scaled raceX, and the background is stacked directly above
  /// the cap by using the cap's height as its bottom offset.
  /// </summary>
  protected override void HidePauseMenu() {
    this._container.pixelsFromTop(Mathf.RoundToInt(-92 * PauseMenu.ScaleFactor));
		
		this._raceCap.pixelsFromBottomLeft(0, -Mathf.RoundToInt(raceX * raceScale));
		this._raceBackground.pixelsFromBottomLeft(Mathf.RoundToInt(_raceCap.height), -Mathf.RoundToInt(raceX * raceScale));
    this.tipLabel.pixelsFromBottomLeft(Mathf.RoundToInt(10 * PauseMenu.ScaleFactor), Mathf.RoundToInt(62 * PauseMenu.ScaleFactor));
		
		UpdateRaceDarkness();
  }
  
  protected override void UpdateMusicButton() {
    _soundButton.setSpriteImage(UserPrefs.Boolean["Music"] ? audioOn : audioOff);
  }

  /// <summary>
  /// Built, scaled and centred only once; later calls just unhide the same sprite.
  /// </summary>
  protected override void ShowControls() {
    if (this._controlsPopup == null) {
      this._controlsPopup = UI.firstToolkit.addSprite("space_ctrlPopUp.png", 0, 0);
      this._controlsPopup.setSize(this._controlsPopup.width * PauseMenu.ScaleFactor, this._controlsPopup.height * PauseMenu.ScaleFactor);
			this._controlsPopup.pixelsFromCenter(0, 0);
    }

    this._controlsPopup.hidden = false;
  }
  
  protected override void HideControls() {
    if (this._controlsPopup != null) this._controlsPopup.hidden = true;
  }
  
  /// <summary>
  /// Hearts are parented to the container, so they move with it when it slides.
  /// </summary>
  protected override void AddHeart() {
		this.AddHeart(UI.firstToolkit, "space_Life.png", _container, 32, 180, 102);
  }
  
  protected override void RemoveHeart() {
    this.RemoveHeart("space_LifeLost.png");
  }

  /// <summary>
  /// Sequence: remove the HUD, fade in top and bottom gradients, build panel, buttons, orb and
  /// optional labels, fly them in from the screen centre, enable the buttons, then reveal any newly
  /// earned stars one after another.
  /// </summary>
  protected override IEnumerator ShowWinMenu() {
    CleanUpForEnd();
		
    // Both gradients are twice the screen width and half its height; the top one is flipped 180
    // degrees about x so it mirrors the bottom one. Each fades in from alpha 0 over 0.5 s.
    UISprite top = UI.firstToolkit.addSprite("darknessWarning.png", 0, 0, 6);
    top.setSize(Screen.width * 2, Screen.height * 0.5f);
    top.positionFromTop(END_GRADIENT_OFFSET);
    top.centerize();
    top.eulerAngles = new Vector3(180, 0, 0);

    top.alphaFrom(0.5f, 0, Easing.Linear.easeInOut);
		
    UISprite bottom = UI.firstToolkit.addSprite("darknessWarning.png", 0, 0, 6);
    bottom.setSize(Screen.width * 2, Screen.height * 0.5f);
    bottom.positionFromBottom(END_GRADIENT_OFFSET);

    bottom.alphaFrom(0.5f, 0, Easing.Linear.easeInOut);

    // End background.
    UISprite end = BuildEndBackground("spaceWin_Back.png");

    // End buttons.
    UIHorizontalLayout buttonLayout = BuildEndContainer(end);

    // Buttons are created inside the layout so it spaces them, and later reparented to the end
    // panel.
    List<UIButton> buttons = new List<UIButton>();
    buttons.Add(BuildEndMenuButton("spaceButton_Menu.png", buttonLayout, LoadMainMenu));
    buttons.Add(BuildEndMenuButton("spaceButton_Replay.png", buttonLayout, ReloadLevel));
    buttons.Add(BuildEndMenuButton("spaceButton_Next.png", buttonLayout, LoadNextLevel));

    // Other sprites.
    List<UISprite> otherSprites = new List<UISprite>();
    otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));

    // Other texts.
    List<UITextInstance> otherTexts = new List<UITextInstance>();
    if (infiniteTip) {
      var unlockLabel = computerFont.addTextInstance("Infinite Space Unlocked!", 0, 0, 2.5f * ScaleFactor, -5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
      unlockLabel.positionFromTop(0.05f);
      otherTexts.Add(unlockLabel);
    }

    UITextInstance orbLabel = BuildEndOrbLabel();
    otherTexts.Add(orbLabel);

    // Everyplay button.
    if (Everyplay.IsSupported()) {
      // Only the Everyplay button's backing sprite joins the fly-in animation.
      otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, WIN_MENU_GREY, computerFont, END_COMPLEX_FONT_SCALE, orbLabel).backing);
    }

    // Stars
    SpaceProgress points = (SpaceProgress) GameProgress.instance[Application.loadedLevelName].detail;
    UISprite point1 = null, point2 = null, point3 = null;
    
    // A star appears if earned now, and starts transparent if it was not earned before this run.
    // Example: one star before, two now: star 1 shows at once and star 2 starts at alpha 0,
    // waiting for AnimateWinScreenPoint.
    if (points.oneStar) {
      point1 = BuildWinScreenPoint(kitManager, end, "spaceWin_Star.png", -130, starYOffset, -1);
      if (!this.originalProgress.oneStar) point1.SetAlpha(0);
    }
    
    if (points.twoStars) {
      point2 = BuildWinScreenPoint(kitManager, end, "spaceWin_Star.png", -11, starYOffset, -1);
      if (!this.originalProgress.twoStars) point2.SetAlpha(0);
    }
    
    if (points.threeStars) {
      point3 = BuildWinScreenPoint(kitManager, end, "spaceWin_Star.png", 105, starYOffset, -1);
      if (!this.originalProgress.threeStars) point3.SetAlpha(0);
    }

    // Animate everything.
    buttonLayout.matchSizeToContentSize();
    // The layout is sized and centred first, then its buttons are moved onto the end panel so they
    // move and scale with it.
    buttonLayout.pixelsFromCenter(Mathf.RoundToInt(END_BUTTON_OFFSET * PauseMenu.ScaleFactor), 0);
    buttonLayout.beginUpdates();
    foreach (var button in buttons) {
      buttonLayout.removeChild(button, false);
      button.parentUIObject = end;
    }
    buttonLayout.endUpdates();

    // Fly-in origin. Integer division, so a 1025-pixel width gives x 512; y is negative here.
    Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);

    foreach (var sprite in otherSprites) {
      ActuallyCenterize(sprite);            
      sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
      sprite.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
    }
    
    foreach (var label in otherTexts) {
      label.autoRefreshPositionOnScaling = false;
      label.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
      label.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
    }
    
    end.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
    
    // Waits for the panel's position animation to finish before buttons are centred and enabled.
    yield return StartCoroutine(end.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut).runningChain());
    
    foreach (var button in buttons) {
      ActuallyCenterize(button);
      button.disabled = false;
    }

    // Half a second later, stars new to this run are revealed in order, each waiting for the
    // previous one.
    yield return new WaitForSeconds(0.5f);
    
    if (!this.originalProgress.oneStar && point1 != null) {
      yield return AnimateWinScreenPoint(point1, "First Star");
    }
    
    if (!this.originalProgress.twoStars && point2 != null) {
      yield return AnimateWinScreenPoint(point2, "Second Star");
    }
    
    if (!this.originalProgress.threeStars && point3 != null) {
      yield return AnimateWinScreenPoint(point3, "Third Star");
    }
  }

  /// <summary>
  /// Same build and fly-in as the win menu, but with only menu and replay buttons, no gradients, no
  /// unlock label and no stars.
  /// </summary>
  protected override IEnumerator ShowLoseMenu() {
    this.CleanUpForEnd();

    // End background.
    UISprite end = BuildEndBackground("spaceLose_Back.png");

    // End buttons.
    UIHorizontalLayout buttonLayout = BuildEndContainer(end);

    List<UIButton> buttons = new List<UIButton>();
    buttons.Add(BuildEndMenuButton("spaceButton_Menu.png", buttonLayout, LoadMainMenu));
    buttons.Add(BuildEndMenuButton("spaceButton_Replay.png", buttonLayout, ReloadLevel));

    // Other sprites.
    List<UISprite> otherSprites = new List<UISprite>();
    otherSprites.Add(BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));

    // Other texts.
    List<UITextInstance> otherTexts = new List<UITextInstance>();

    UITextInstance orbLabel = BuildEndOrbLabel();
    otherTexts.Add(orbLabel);

    // Everyplay button.
    if (Everyplay.IsSupported()) {
      otherSprites.Add(BuildEndEveryplayButton(END_LEFT_COLUMN, END_SHARE_TOP, DEATH_MENU_GREY, computerFont, END_COMPLEX_FONT_SCALE, orbLabel).backing);
    }

    // Animate everything.
    buttonLayout.matchSizeToContentSize();
    buttonLayout.pixelsFromCenter(Mathf.RoundToInt(END_BUTTON_OFFSET * PauseMenu.ScaleFactor), 0);
    buttonLayout.beginUpdates();
    foreach (var button in buttons) {
      buttonLayout.removeChild(button, false);
      button.parentUIObject = end;
    }
    buttonLayout.endUpdates();

    Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);

    foreach (var sprite in otherSprites) {
      ActuallyCenterize(sprite);            
      sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
      sprite.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
    }

    foreach (var label in otherTexts) {
      label.autoRefreshPositionOnScaling = false;
      label.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
      label.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
    }
    
    end.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeOut);
    
    yield return StartCoroutine(end.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut).runningChain());
    
    foreach (var button in buttons) {
      ActuallyCenterize(button);
      button.disabled = false;
    }
  }
  
  /// <summary>
  /// Destroys the in-level HUD before an end panel is built. The controls popup may never have been
  /// created.
  /// </summary>
  private void CleanUpForEnd() {
		this._countdown.destroy();
		
		this._container.destroy();

		this._playButton.destroy();
    
    this._pauseButton.destroy();
		
		this._soundButton.destroy();
    
    this._controlsButton.destroy();
		
    this._raceBackground.destroy();
    this._raceCap.destroy();
    this._raceDarkness.destroy();
		
		if (this._controlsPopup != null) this._controlsPopup.destroy();
  }
  
  /// <summary>
  /// The panel is placed right of the screen centre by 70 scaled pixels, then scaled and centred.
  /// </summary>
  private static UISprite BuildEndBackground(string spriteName) {
    UISprite end = UI.firstToolkit.addSprite(spriteName, Screen.width / 2 + Mathf.RoundToInt(70 * PauseMenu.ScaleFactor), Screen.height / 2, 5, true);
		end.setSize(end.width * PauseMenu.ScaleFactor, end.height * PauseMenu.ScaleFactor);
    ActuallyCenterize(end);

    return end;
  }

  private static UIHorizontalLayout BuildEndContainer(UISprite end) {
    UIHorizontalLayout buttonLayout = new UIHorizontalLayout(Mathf.RoundToInt(END_BUTTON_SPACING * PauseMenu.ScaleFactor));
    buttonLayout.parentUIObject = end;
    buttonLayout.verticalAlignMode = UIAbstractContainer.UIContainerVerticalAlignMode.Middle;

    return buttonLayout;
  }

  /// <summary>
  /// Shows startingOrbCount. The offset vector is passed y first and with x negated, anchored
  /// centre-right.
  /// </summary>
  private UITextInstance BuildEndOrbLabel() {
    var orbLabel = computerFont.addTextInstance(startingOrbCount.ToString(), 0, 0, 2f * PauseMenu.ScaleFactor, 2, Color.white, UITextAlignMode.Right, UITextVerticalAlignMode.Middle);
    orbLabel.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, -END_MENU_ORB_TEXT_POSITION.x, UIyAnchor.Center, UIxAnchor.Right);
    return orbLabel;
  }

  /// <summary>
  /// Starting scale for a revealed star, which shrinks from 1.2 to its normal size.
  /// </summary>
  private static readonly Vector3 starIconScale = new Vector3(1.2f, 1.2f, 1.2f);
  
  private static readonly Vector2 END_MENU_ORB_ICON_POSITION = new Vector2(0.35f, 0.4f);
  /// <summary>
  /// Orb text sits 0.125 left of the orb icon, giving (0.225, 0.4).
  /// </summary>
  private static readonly Vector2 END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(-0.125f, 0);

  private const float END_BUTTON_SPACING = 60f;
  private const float END_BUTTON_OFFSET = 190f;

  private const float END_LEFT_COLUMN = -0.35f;
  private const float END_SHARE_SPACING = 0.2f;
  private const float END_SHARE_MIDDLE = 0f;
  /// <summary>
  /// Evaluates to -0.2; used as the Everyplay button's vertical position.
  /// </summary>
  private const float END_SHARE_TOP = 0f - END_SHARE_SPACING;
  private const float END_SHARE_BOTTOM = 0f + END_SHARE_SPACING;
  private const float END_COMPLEX_FONT_SCALE = 0.75f;

  /// <summary>
  /// Scales the star down from 1.2 with exponential ease-in and plays the named sound when that
  /// ends. It returns a coroutine for a 0.5 s alpha fade to 1, so callers that yield it reveal
  /// stars one by one.
  /// </summary>
  private UnityEngine.Coroutine AnimateWinScreenPoint(UISprite sprite, string soundName) {
    ActuallyCenterize(sprite);

    sprite.scaleFrom(0.5f, starIconScale, Easing.Exponential.easeIn).onComplete = () => { sound.PlayGenericSound(soundName); };
    return StartCoroutine(sprite.alphaTo(0.5f, 1, Easing.Linear.easeInOut).runningChain());
  }
  
  /// <summary>
  /// Large text at screen centre starts offset +20 scaled pixels in y and eases to centre, then
  /// eases a further 20 past it. The fade from alpha 0 autoreverses, so it fades out while leaving.
  /// Each call makes a new instance.
  /// </summary>
  public void PopupText(string text) {
    var popup = computerFont.addTextInstance(text, 0, 0, 4 * PauseMenu.ScaleFactor, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
    popup.positionCenter();
    popup.autoRefreshPositionOnScaling = false;
    popup.positionFrom(popupDuration, popup.localPosition + new Vector3(0, 20 * PauseMenu.ScaleFactor, 0), Easing.Sinusoidal.easeOut).onComplete = () => {
      popup.positionTo(popupDuration, popup.localPosition - new Vector3(0, 20 * PauseMenu.ScaleFactor, 0), Easing.Sinusoidal.easeIn);
    };
    popup.alphaFrom(popupDuration, 0, Easing.Linear.easeInOut).autoreverse = true;
  }
	
	/// <summary>
	/// Height = ((raceBottom - raceTop) * -p + raceBottom) * raceScale + cap height, so p 0 gives
	/// 713, p 1 gives 40 and p 0.5 gives 376.5 before scaling. With raceScale 0.9 and a 90-pixel
	/// cap, p 0.5 gives round(428.85) = 429. The value is not clamped.
	/// </summary>
	public void UpdateRaceDarkness() {
		_raceDarkness.hidden = _raceDarknessProgress <= 0;
		
		this._raceDarkness.pixelsFromBottomLeft(Mathf.RoundToInt((-1f * (raceBottom - raceTop) * _raceDarknessProgress + raceBottom) * raceScale + _raceCap.height), 0, UIyAnchor.Center, UIxAnchor.Center);
	}
  
  /// <summary>
  /// Each call bumps tipCount and keeps its own number, so a newer tip stops an older loop and
  /// stops it hiding the label. Blinking uses real time: 0.03 s hidden and 0.5 s shown. The overall
  /// duration uses Time.time, so it does not run down while the game's time is stopped.
  /// </summary>
  protected override IEnumerator Tip(string text, float duration) {
    int count = ++tipCount;
    
    tipLabel.text = text;

		double end = Time.time + duration;
    while (count == tipCount && Time.time < end) {
      double toggleTime = Time.realtimeSinceStartup + (tipLabel.hidden ? 0.03f : 0.5f);
      while (Time.realtimeSinceStartup < toggleTime) {
        yield return null;
      }
      
      if (count == tipCount) {
        tipLabel.hidden = !tipLabel.hidden;
      }
    }
    
    if (count == tipCount) {
      tipLabel.hidden = true;
    }
  }
  
}
