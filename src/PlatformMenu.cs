/*
 * Builds and runs the in-level interface of platform levels on top of PauseMenu. It covers the
 * slide-in pause panel with its three goals, two orb counters, the attack pill meter, the darkness
 * edge overlay, tips and popups, a controls help screen, and the win and lose screens. Awake
 * snapshots this level's stored progress, and Start builds every widget scaled by
 * PauseMenu.ScaleFactor, then hooks the player's health events. Gameplay code pushes state through
 * setter properties that show a widget and start a delayed hide guarded by a counter, so only the
 * latest update hides it. The end screens compare the snapshot with live progress to animate goals
 * earned during this run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inherits kitManager, sound, buttonPressScaleFactor, tipCount and the builder helpers that are
/// used unqualified below, and fills the overridden hooks with platform-level widgets.
/// </summary>
public class PlatformMenu : PauseMenu
{
	/// <summary>
	/// Pulse targets for the orb count text: the larger one when the count rises, the smaller one
	/// when it falls. Both are set in the static constructor.
	/// </summary>
	private static readonly Vector3 orbCountScaleUp;

	private static readonly Vector3 orbCountScaleDown;

	/// <summary>
	/// Final scale of the copies that ExplodeAttackMeter bursts out of each pill.
	/// </summary>
	private static readonly Vector3 explodingPillScale;

	/// <summary>
	/// Offset and depth for PopupText labels: x and y are multiplied by ScaleFactor, and z becomes
	/// the text depth in BuildPopupText.
	/// </summary>
	private static readonly Vector3 popupPosition;

	/// <summary>
	/// Text scales, each multiplied by PauseMenu.ScaleFactor wherever it is used.
	/// </summary>
	private const float baseTextScale = 0.333333f;

	private const float pointTextScale = 0.3999996f;

	private const float orbCounterTextScale = 0.666666f;

	/// <summary>
	/// Layout offsets in reference pixels. Each is multiplied by ScaleFactor (Screen.height / 640)
	/// before use, so on a 1280-pixel-high screen leftColumn -185 becomes -370.
	/// </summary>
	private const int pauseButtonX = -48;

	private const int pauseButtonY = 40;

	private const int leftColumn = -185;

	private const int rightColumn = -77;

	private const int topButtonRow = 151;

	private const int middleButtonRow = 241;

	private const int bottomButtonRow = 325;

	/// <summary>
	/// Vertical offsets of the three goal rows on the pause panel, shared by each goal's icon and
	/// caption. pointIcon and pointText are their horizontal offsets from the panel's top right.
	/// </summary>
	private const int topPoint = 430;

	private const int middlePoint = 494;

	private const int bottomPoint = 558;

	private const int pointIcon = -186;

	private const int pointText = -100;

	/// <summary>
	/// Seconds of real time an orb counter stays up after its last update, followed by the length
	/// of the slide that hides it.
	/// </summary>
	private const float orbCountDisplayDuration = 3f;

	private const float orbCountHideDuration = 0.5f;

	/// <summary>
	/// After the pill count reaches zero, HideAttackMeter waits attackMeterHideDelay seconds of
	/// scaled time before fading the meter out over attackMeterFadeOutDuration.
	/// </summary>
	private const float attackMeterHideDelay = 2f;

	private const float attackMeterFadeInDuration = 1f / 20f;

	private const float attackMeterFadeOutDuration = 0.25f;

	private const float abilityPopupAppearDuration = 0.5f;

	/// <summary>
	/// Centre offset of the controls background, in reference pixels scaled by ScaleFactor.
	/// </summary>
	private const int controlsPopupX = -130;

	private const int controlsPopupY = -40;

	private const string controlsPopupBacking = "Controls_ButtonBacking.png";

	private const float controlsButtonsLabelScale = 0.43333286f;

	/// <summary>
	/// Horizontal gap between neighbouring attack pill backgrounds, in reference pixels.
	/// </summary>
	private const float attackPillsSpacing = 47f;

	private const float explodingPillDuration = 1f;

	private const float pulseDuration = 1f;

	/// <summary>
	/// End-screen anchors as fractions for positionFromCenter, where calls pass the y component
	/// first. The values are set in the static constructor.
	/// </summary>
	private static readonly Vector2 END_MENU_ORB_ICON_POSITION;

	private static readonly Vector2 END_MENU_ORB_TEXT_POSITION;

	private static readonly Vector2 END_MENU_LEVEL_NAME_POSITION;

	private static readonly Vector2 DEATH_MENU_TIP_POSITION;

	/// <summary>
	/// End-screen layout fractions. END_BAR_MAX_X is the total span over which the bottom bar
	/// buttons are spread.
	/// </summary>
	private const float WIN_POINTS_Y = 0.05f;

	private const float END_RIGHT_COLUMN_X = 0.4f;

	private const float END_SHARE_X = -0.4f;

	private const float END_SHARE_SPACING = 0.25f;

	private const float END_SHARE_MIDDLE = -0.05f;

	private const float END_SHARE_TOP = -0.3f;

	private const float END_SHARE_BOTTOM = 0.2f;

	private const float DEATH_MART_Y = 0.2f;

	private const float END_CENTER_X = 0f;

	private const float END_ITEM_SPACING = 0.175f;

	private const float END_LEFT_ITEM_X = -0.175f;

	private const float END_RIGHT_ITEM_X = 0.175f;

	private const float END_CROWMART_Y = 0.2f;

	private const float END_BAR_Y = -0.08f;

	private const float END_BAR_MAX_X = 0.86f;

	/// <summary>
	/// Pixel position of the face camera preview, measured from the top left by PositionFacecam.
	/// </summary>
	private const int FACECAM_X = 11;

	private const int FACECAM_Y = 65;

	/// <summary>
	/// Player input component, found through the Player tag in Awake. Opening the pause menu
	/// disables it, and closing it restores the earlier state.
	/// </summary>
	private PlayerControls _controls;

	/// <summary>
	/// Font shared by the labels of this menu, except the controls screen, which uses controlsFont.
	/// </summary>
	private UIText hurryUp;

	/// <summary>
	/// Bumped by each ShowOrbCount. A HideOrbCount coroutine hides the counter only if this value
	/// is unchanged when its wait ends.
	/// </summary>
	private int _orbCountUpdateCount;

	private UIAnimation _orbCountHideAnim;

	/// <summary>
	/// Clone of this level's stored progress taken in Awake, so later changes to the live record
	/// leave it as is. Goal icons and the win screen compare against it.
	/// </summary>
	private PlatformProgress originalProgress;

	private int _bigOrbCounterUpdateCount;

	private UIAnimation _bigOrbCounterHideAnim;

	private int _attackMeterShowCount;

	/// <summary>
	/// Abilities whose controls button and popup already exist, so each is built once. The second
	/// set tracks abilities that have a locked placeholder and is cleared together with those
	/// placeholders.
	/// </summary>
	private HashSet<CollectibleAbility> builtControlPopups;
	private HashSet<CollectibleAbility> builtLockedControls;

	/// <summary>
	/// Learned ability count seen by the last ShowControls; a change makes it rebuild the locked
	/// placeholders.
	/// </summary>
	private int abilityCount;

	/// <summary>
	/// Number of pills currently shown full. AttackPillsCount animates only the difference from
	/// this value.
	/// </summary>
	private int _attackPillCount;

	/// <summary>
	/// True while the controls grid or one of its popups is up; ToggleControls branches on it.
	/// </summary>
	private bool controlsShowing;

	/// <summary>
	/// Enabled state of _controls, saved when the pause menu opens and restored when it closes.
	/// </summary>
	private bool priorControlsEnabled;

	/// <summary>
	/// Scaled height of the controls background, used to size the popup touch areas.
	/// </summary>
	private float popupBackgroundHeight;

	private UIButton _pauseButton;

	private UISprite _pauseSprite;

	private UIButton _playButton;

	private UISprite _playSprite;

	private UIButton _menuStagesButton;

	private UISprite _menuBackground;

	private UIButton _menuReplayButton;

	private UIButton _menuSoundButton;

	private UIButton _menuControlsButton;

	private UIButton _menuVibrateButton;

	private UISprite _menuStripOne;

	private UISprite _menuStripTwo;

	private UITextInstance _levelNameLabel;

	private UISprite _orbsPointSprite;

	private UITextInstance _orbsPointLabel;

	private UISprite _animalPointSprite;

	private UITextInstance _animalPointLabel;

	private UISprite _heartPointSprite;

	private UITextInstance _heartPointLabel;

	private UIObject _orbCountContainer;

	private UISprite _orbIcon;

	private UITextInstance _orbCount;

	private UIObject _bigOrbCounterContainer;

	private UISprite _bigOrbIcon;

	private UITextInstance _bigOrbCount;

	private UIToolkit controlsPopupToolkit;

	private UISprite controlsPopupBackgroud;

	/// <summary>
	/// Maps each controls grid button to its popup. popupsText maps the same key to the popup's
	/// description label.
	/// </summary>
	private Dictionary<UIButton, UIButton> popups;

	private Dictionary<UIButton, UITextInstance> popupsText;

	private HashSet<UISprite> icons;

	private LinkedList<UISprite> lockedControls;

	private LinkedList<UITextInstance> controlsLabels;

	private UIText controlsFont;

	private UITextInstance tipLabel;

	private UISprite darknessOverlay;

	private UIObject attackPillsContainer;

	private LinkedList<UISprite> attackPillBackgrounds;

	private List<UISprite> attackPills;

	private UISprite attackBar;

	/// <summary>
	/// Extra horizontal stretch of the darkness overlay, applied once in Start.
	/// </summary>
	public float darknessWarningHorizontalScale = 2f;

	/// <summary>
	/// Shows or hides only the attack meter: every pill background, every pill and the bar.
	/// </summary>
	protected override bool GameMenuVisibility
	{
		set
		{
			bool hidden = !value;
			foreach (UISprite attackPillBackground in attackPillBackgrounds)
			{
				attackPillBackground.hidden = hidden;
			}
			foreach (UISprite attackPill in attackPills)
			{
				attackPill.hidden = hidden;
			}
			attackBar.hidden = hidden;
		}
	}

	/// <summary>
	/// Showing the menu disables the pause button and hides it through PauseButtonVisible, while
	/// showing the play button and the panel items. Hiding it does the reverse.
	/// </summary>
	protected override bool MenuVisibility
	{
		set
		{
			_pauseButton.disabled = value;
			bool hidden = !value;
			PauseButtonVisible = hidden;
			_playButton.hidden = hidden;
			_playSprite.hidden = hidden;
			_menuBackground.hidden = hidden;
			_levelNameLabel.hidden = hidden;
			_menuReplayButton.hidden = hidden;
			_menuStagesButton.hidden = hidden;
			_menuSoundButton.hidden = hidden;
			_menuControlsButton.hidden = hidden;
			_orbsPointSprite.hidden = hidden;
			_orbsPointLabel.hidden = hidden;
			_animalPointSprite.hidden = hidden;
			_animalPointLabel.hidden = hidden;
			_heartPointSprite.hidden = hidden;
			_heartPointLabel.hidden = hidden;
		}
	}

	protected override bool PauseButtonVisibility
	{
		set
		{
			_pauseButton.hidden = !value;
			_pauseSprite.hidden = !value;
		}
	}

	/// <summary>
	/// Goal icon setters show the achieved art when either this run's value or the snapshot in
	/// originalProgress is true. A goal earned in an earlier run therefore stays lit even when this
	/// run passes false.
	/// </summary>
	public bool HeartPoint
	{
		set
		{
			if (value || originalProgress.didntLoseHeart)
			{
				_heartPointSprite.setSpriteImage("level_heart.png");
			}
			else
			{
				_heartPointSprite.setSpriteImage("level_heart_broke.png");
			}
		}
	}

	public bool OrbPoint
	{
		set
		{
			if (value || originalProgress.allOrbsCollected)
			{
				_orbsPointSprite.setSpriteImage("level_orb.png");
			}
			else
			{
				_orbsPointSprite.setSpriteImage("level_orb_no.png");
			}
		}
	}

	public bool BabyPoint
	{
		set
		{
			if (value || originalProgress.animalCollected)
			{
				_animalPointSprite.setSpriteImage("level_baby.png");
			}
			else
			{
				_animalPointSprite.setSpriteImage("level_baby_caged.png");
			}
		}
	}

	/// <summary>
	/// Shows the counter, replaces the text and pulses it. Going from 4 to 5 grows it through
	/// orbCountScaleUp, 5 to 4 shrinks it through orbCountScaleDown, and an equal value plays no
	/// pulse. The hide coroutine started at the end fires only if no further update arrives within
	/// orbCountDisplayDuration.
	/// </summary>
	public int OrbCount
	{
		set
		{
			ShowOrbCount();
			// Previous shown value; TryParse leaves 0 when the text is not a number.
			int result;
			int.TryParse(_orbCount.text, out result);
			_orbCount.text = value.ToString();
			if (value > result)
			{
				_orbCount.scaleFromTo(0.5f, orbCountScaleUp, new Vector3(1f, 1f, 1f), Easing.Linear.easeInOut);
			}
			else if (value < result)
			{
				_orbCount.scaleFromTo(0.5f, orbCountScaleDown, new Vector3(1f, 1f, 1f), Easing.Linear.easeInOut);
			}
			StartCoroutine(HideOrbCount());
		}
	}

	/// <summary>
	/// Shows the count out of three and schedules the same guarded hide that OrbCount uses.
	/// </summary>
	public int BigOrbCount
	{
		set
		{
			ShowBigOrbCounter();
			_bigOrbCount.text = string.Format("{0} / 3", value);
			StartCoroutine(HideBigOrbCounter());
		}
	}

	/// <summary>
	/// Slides the overlay in from the left by the clamped fraction. With a width of 400, a value of
	/// 0 puts its left edge at -400 (fully off screen), 0.5 puts it at -200 and 1 puts it at 0.
	/// Values outside 0 to 1 act like the nearest end.
	/// </summary>
	public float DarknessOverlay
	{
		set
		{
			darknessOverlay.pixelsFromLeft(Mathf.RoundToInt(darknessOverlay.width * Mathf.Clamp01(value) - darknessOverlay.width));
		}
	}

	/// <summary>
	/// Animates only the pills between the old and new counts. Going from 0 to 3 first fades the
	/// meter in, then grows pills 0, 1 and 2. Going from 3 to 1 shrinks pills 1 and 2, and reaching
	/// 0 starts the delayed hide. The value indexes attackPills directly, so it has to stay within
	/// the number of pills made by AddAttackPill.
	/// </summary>
	public int AttackPillsCount
	{
		set
		{
			if (value > _attackPillCount)
			{
				if (_attackPillCount == 0)
				{
					ShowAttackMeter();
				}
				for (int i = _attackPillCount; i < value; i++)
				{
					UISprite pill = attackPills[i];
					// Each new pill grows from zero scale with a bounce over a twentieth of a
					// second.
					pill.manager.StartCoroutine(new UIAnimation(pill, 1f / 20f, UIAnimationProperty.Scale, Vector3.zero, Vector3.one, Easing.Bounce.easeIn, false).animate());
				}
			}
			else if (value < _attackPillCount)
			{
				for (int j = value; j < _attackPillCount; j++)
				{
					UISprite pill2 = attackPills[j];
					UIAnimation shrink = new UIAnimation(pill2, 1f / 20f, UIAnimationProperty.Scale, Vector3.one, Vector3.zero, Easing.Linear.easeInOut, false);
					pill2.manager.StartCoroutine(shrink.animate());
				}
				if (value == 0)
				{
					StartCoroutine(HideAttackMeter());
				}
			}
			_attackPillCount = value;
		}
	}

	/// <summary>
	/// Gathers references and empty collections before Start runs. The progress clone is taken
	/// here, before play changes the stored record, so it holds the state from before the level.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		_orbCountUpdateCount = 0;
		// Expects an object tagged Player that carries PlayerControls; its settings decide the
		// number of pills built in Start.
		_controls = GameObject.FindWithTag("Player").GetComponent<PlayerControls>();
		builtControlPopups = new HashSet<CollectibleAbility>();
		builtLockedControls = new HashSet<CollectibleAbility>();
		lockedControls = new LinkedList<UISprite>();
		controlsLabels = new LinkedList<UITextInstance>();
		abilityCount = 0;
		attackPillBackgrounds = new LinkedList<UISprite>();
		attackPills = new List<UISprite>();
		_attackPillCount = 0;
		controlsShowing = false;
		priorControlsEnabled = true;
		originalProgress = (PlatformProgress)GameProgress.instance[Application.loadedLevelName].detail.Clone();
	}

	/// <summary>
	/// Builds every widget. ScaleFactor is set first because each size and offset below multiplies
	/// by it. The last calls set the goal icons from the snapshot, hide the panel and move it off
	/// screen, then run the level name intro.
	/// </summary>
	protected override void Start()
	{
		PauseMenu.ScaleFactor = Screen.height / 640f;
		darknessOverlay = GetManager.addSprite("darknessWarning.png", 0, 0, 15);
		darknessOverlay.setSize(darknessOverlay.width * PauseMenu.ScaleFactor * darknessWarningHorizontalScale, Screen.height * 1.5f);
		// Starts the overlay fully off the left edge, matching a DarknessOverlay value of 0.
		darknessOverlay.pixelsFromLeft(-Mathf.CeilToInt(darknessOverlay.width));
		base.Start();
		UIEdgeOffsets pauseButtonOffsets = new UIEdgeOffsets(Mathf.RoundToInt(20f * PauseMenu.ScaleFactor));
		UIEdgeOffsets menuButtonOffsets = new UIEdgeOffsets(Mathf.RoundToInt(17f * PauseMenu.ScaleFactor));
		hurryUp = new UIText("hurry_up_platform", "hurry_up_platform_0.png");
		_menuBackground = kitManager.addSprite("filler.png", 0, 0, 1);
		// The panel is 274 reference pixels wide and 40 taller than the screen, anchored to the
		// top right. HidePauseMenu later moves it past the right edge.
		_menuBackground.setSize(274f * PauseMenu.ScaleFactor, Screen.height + 40f * PauseMenu.ScaleFactor);
		_menuBackground.pixelsFromTopRight(0, 0);
		_menuBackground.color = Color.black;
		// The pause button hangs off the panel's parent rather than the panel, so it stays put
		// while the panel slides away.
		_pauseButton = BuildMenuButton("pause_play_background.png", _menuBackground.parentUIObject, pauseButtonX, pauseButtonY, pauseButtonOffsets, PauseGame, 1f);
		_pauseButton.position = new Vector3(_pauseButton.position.x, _pauseButton.position.y, 3f);
		_pauseButton.setSize(_pauseButton.width * buttonPressScaleFactor, _pauseButton.height * buttonPressScaleFactor);
		_pauseSprite = BuildMenuSprite("pause.png", _pauseButton, 0, 0, 2);
		_pauseSprite.positionCenter();
		_pauseSprite.setSize(_pauseSprite.width * buttonPressScaleFactor, _pauseSprite.height * buttonPressScaleFactor);
		_playButton = BuildMenuButton("pause_play_background.png", _menuBackground, -58, 60, pauseButtonOffsets, UnpauseGame, 1f);
		_playButton.setSize(_playButton.width * buttonPressScaleFactor, _playButton.height * buttonPressScaleFactor);
		_playSprite = BuildMenuSprite("play.png", _playButton, 0, 0, -1);
		_playSprite.positionFromCenter(0f, 0.05f, UIyAnchor.Center, UIxAnchor.Center);
		_playSprite.setSize(_playSprite.width * buttonPressScaleFactor, _playSprite.height * buttonPressScaleFactor);
		// The play sprite stays under the panel so it moves with the slide-in. ShowPauseMenu
		// reparents it to the play button once the slide ends.
		_playSprite.parentUIObject = _menuBackground;
		_levelNameLabel = PauseMenu.BuildMenuLabel(hurryUp, Application.loadedLevelName, _menuBackground, -135, 50, orbCounterTextScale);
		_menuStripOne = kitManager.addSprite("filler.png", 0, 0, 0);
		_menuStripOne.parentUIObject = _menuBackground;
		_menuStripOne.setSize(210f * PauseMenu.ScaleFactor, 3f * PauseMenu.ScaleFactor);
		_menuStripOne.positionFromCenter(-0.34f, 0f, UIyAnchor.Center, UIxAnchor.Center);
		_menuStagesButton = BuildMenuButton("level_select.png", _menuBackground, rightColumn, topButtonRow, menuButtonOffsets, LoadMainMenu, 0.75f);
		_menuReplayButton = BuildMenuButton("replay.png", _menuBackground, leftColumn, topButtonRow, menuButtonOffsets, ReloadLevel, 0.8f);
		_menuSoundButton = BuildMenuButton("audio.png", _menuBackground, leftColumn, middleButtonRow, menuButtonOffsets, ToggleMusic, 1f);
		_menuSoundButton.color = (UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR);
		_menuControlsButton = BuildMenuButton("controls.png", _menuBackground, rightColumn, middleButtonRow, menuButtonOffsets, ToggleControls, 1f);
		_menuVibrateButton = BuildMenuButton("vibrate.png", _menuBackground, leftColumn, bottomButtonRow, menuButtonOffsets, ToggleVibrate, 1f);
		// Without a vibrate function the button is greyed and disabled; otherwise its colour
		// follows the Rumble preference.
		if (!GetVibrateButtonFunction())
		{
			_menuVibrateButton.color = Color.gray;
			_menuVibrateButton.disabled = true;
		}
		else
		{
			UpdateVibrateButton();
		}
		_menuStripTwo = kitManager.addSprite("filler.png", 0, 0, 0);
		_menuStripTwo.parentUIObject = _menuBackground;
		_menuStripTwo.setSize(210f * PauseMenu.ScaleFactor, 3f * PauseMenu.ScaleFactor);
		_menuStripTwo.positionFromCenter(0.07f, 0f, UIyAnchor.Center, UIxAnchor.Center);
		_orbsPointSprite = BuildPointSprite(kitManager, "level_orb_no.png", middlePoint, _menuBackground);
		_orbsPointLabel = BuildPointText(hurryUp, "Get all\nthree orbs", _menuBackground, middlePoint);
		_animalPointSprite = BuildPointSprite(kitManager, "level_baby_caged.png", topPoint, _menuBackground);
		_animalPointLabel = BuildPointText(hurryUp, "Save the\nbaby", _menuBackground, topPoint);
		_heartPointSprite = BuildPointSprite(kitManager, "level_heart_broke.png", bottomPoint, _menuBackground);
		_heartPointSprite.setSize(_heartPointSprite.width, _heartPointSprite.height * 1.2f);
		_heartPointLabel = BuildPointText(hurryUp, "Don't lose\nheart", _menuBackground, bottomPoint);
		// Each orb counter sits in its own container under the panel's parent, so it can move
		// independently. The container starts pushed down by five icon heights, and ShowOrbCount
		// or ShowBigOrbCounter snaps it back to the bottom edge.
		_orbCountContainer = new UIObject();
		_orbCountContainer.parent = _menuBackground.parent;
		_orbCountContainer.parentUIObject = _menuBackground.parentUIObject;
		_orbIcon = kitManager.addSprite("orb_icon.png", 0, 0);
		_orbIcon.setSize(_orbIcon.width * PauseMenu.ScaleFactor / 2f, _orbIcon.height * PauseMenu.ScaleFactor / 2f);
		_orbIcon.parentUIObject = _orbCountContainer;
		_orbIcon.pixelsFromBottomLeft(-Mathf.RoundToInt(32f * PauseMenu.ScaleFactor), Mathf.RoundToInt(32f * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		_orbCount = hurryUp.addTextInstance("0", 0f, 0f, orbCounterTextScale * PauseMenu.ScaleFactor);
		_orbCount.alignMode = UITextAlignMode.Left;
		_orbCount.verticalAlignMode = UITextVerticalAlignMode.Middle;
		_orbCount.parentUIObject = _orbCountContainer;
		_orbCount.pixelsFromBottomLeft(-Mathf.RoundToInt(26f * PauseMenu.ScaleFactor), Mathf.RoundToInt(56f * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Left);
		_orbCountContainer.pixelsFromBottomLeft(-Mathf.RoundToInt(_orbIcon.height * 5f), 0);
		_bigOrbCounterContainer = new UIObject();
		_bigOrbCounterContainer.parent = _menuBackground.parent;
		_bigOrbCounterContainer.parentUIObject = _menuBackground.parentUIObject;
		_bigOrbIcon = kitManager.addSprite("level_orb.png", 0, 0);
		_bigOrbIcon.setSize(_bigOrbIcon.width * PauseMenu.ScaleFactor, _bigOrbIcon.height * PauseMenu.ScaleFactor);
		_bigOrbIcon.parentUIObject = _bigOrbCounterContainer;
		_bigOrbIcon.pixelsFromBottom(-Mathf.RoundToInt(32f * PauseMenu.ScaleFactor), -Mathf.RoundToInt(48f * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		_bigOrbCount = hurryUp.addTextInstance("0 / 3", 0f, 0f, orbCounterTextScale * PauseMenu.ScaleFactor);
		_bigOrbCount.alignMode = UITextAlignMode.Right;
		_bigOrbCount.verticalAlignMode = UITextVerticalAlignMode.Middle;
		_bigOrbCount.parentUIObject = _bigOrbCounterContainer;
		_bigOrbCount.pixelsFromBottom(-Mathf.RoundToInt(26f * PauseMenu.ScaleFactor), -Mathf.RoundToInt(48f * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Right);
		_bigOrbCounterContainer.pixelsFromBottom(-Mathf.RoundToInt(_bigOrbIcon.height * 5f));
		attackPillsContainer = new UIObject();
		attackPillsContainer.parent = kitManager.transform;
		attackPillsContainer.client.name = "Attack pills";
		attackPillsContainer.pixelsFromTopLeft(Mathf.RoundToInt(62f * PauseMenu.ScaleFactor), Mathf.RoundToInt(16f * PauseMenu.ScaleFactor));
		attackBar = kitManager.addSprite("filler.png", 0, 0, 3);
		attackBar.parentUIObject = attackPillsContainer;
		attackBar.color = new Color(0f, 0f, 0f, 0f);
		// One pill slot per attack chunk in the player's settings; each AddAttackPill call also
		// stretches the bar.
		for (int i = 0; i < _controls.Player.Settings.attack.chunks; i++)
		{
			AddAttackPill();
		}
		// Tip text starts fully transparent; Tip fades it in and out.
		tipLabel = hurryUp.addTextInstance(string.Empty, 0f, 0f, PauseMenu.ScaleFactor * baseTextScale * 2f, -1, new Color(1f, 1f, 1f, 0f));
		tipLabel.alignMode = UITextAlignMode.Center;
		tipLabel.verticalAlignMode = UITextVerticalAlignMode.Top;
		tipLabel.pixelsFromTop(Mathf.RoundToInt(16f * PauseMenu.ScaleFactor));
		// Draws hearts for the current health before subscribing, so later changes arrive through
		// ChangeHearts.
		ChangeHearts(_controls.Player.Health);
		_controls.Player.OnHealthChanged += ChangeHearts;
		// Temporary health arrives as a signed change. A value of +2 adds two temporary hearts. A
		// value of -3 runs the second loop for l = 0, -1 and -2, removing three. A value of 0
		// falls into the else branch, whose loop body never runs.
		_controls.Player.OnTemporaryHealthChanged += delegate(int deltaHealth)
		{
			if (deltaHealth > 0)
			{
				for (int k = 0; k < deltaHealth; k++)
				{
					AddTemporaryHeart();
				}
			}
			else
			{
				for (int l = 0; l > deltaHealth; l--)
				{
					RemoveTemporaryHeart();
				}
			}
		};
		OrbPoint = originalProgress.allOrbsCollected;
		BabyPoint = originalProgress.animalCollected;
		// The heart goal starts shown intact, while the orb and baby goals reflect only the
		// snapshot.
		HeartPoint = true;
		// Hides the panel items and calls HidePauseMenu, which also restores controls and moves
		// the panel off the right edge.
		MenuVisibility = false;
		HidePauseMenu();
		StartCoroutine(PauseMenu.ShowLevelName(hurryUp, orbCounterTextScale));
	}

	/// <summary>
	/// These public wrappers run the popup coroutines on this component with the shared font.
	/// Callers can yield on the returned Coroutine to wait until the popup ends.
	/// </summary>
	public Coroutine AbilityPopup(string header, string ability, string footer)
	{
		return StartCoroutine(AbilityPopup(hurryUp, header, ability, footer));
	}

	public Coroutine PopupText(string text, float scale = 4f)
	{
		return StartCoroutine(PopupText(hurryUp, text, scale));
	}

	/// <summary>
	/// Fades every slot and the bar in quickly. The counter bump cancels any HideAttackMeter still
	/// waiting, because that coroutine fades out only if the count it read is unchanged.
	/// </summary>
	public void ShowAttackMeter()
	{
		_attackMeterShowCount++;
		foreach (UISprite attackPillBackground in attackPillBackgrounds)
		{
			attackPillBackground.manager.StartCoroutine(new UIAnimation(attackPillBackground, attackMeterFadeInDuration, UIAnimationProperty.Alpha, 0f, 1f, Easing.Linear.easeInOut, false).animate());
		}
		attackBar.manager.StartCoroutine(new UIAnimation(attackBar, attackMeterFadeInDuration, UIAnimationProperty.Alpha, 0f, 1f, Easing.Linear.easeInOut, false).animate());
	}

	/// <summary>
	/// Appends one empty slot and its full pill. The nth slot, counting from 0, sits n ×
	/// attackPillsSpacing × ScaleFactor from the container's left, so at factor 1 slots land at 0,
	/// 47 and 94. The full pill starts at zero scale until AttackPillsCount grows it.
	/// </summary>
	public void AddAttackPill()
	{
		UISprite background = kitManager.addSprite("attackPill_Empty.png", 0, 0, 2);
		background.setSize(background.width * PauseMenu.ScaleFactor, background.height * PauseMenu.ScaleFactor);
		background.parentUIObject = attackPillsContainer;
		background.pixelsFromTopLeft(0, Mathf.RoundToInt(attackPillBackgrounds.Count * attackPillsSpacing * PauseMenu.ScaleFactor));
		background.color = new Color(1f, 1f, 1f, 0f);
		attackPillBackgrounds.AddLast(background);
		UISprite pill = kitManager.addSprite("attackPill_Full.png", 0, 0, 1);
		pill.setSize(pill.width * PauseMenu.ScaleFactor, pill.height * PauseMenu.ScaleFactor);
		pill.parentUIObject = background;
		pill.positionCenter();
		PauseMenu.ActuallyCenterize(pill);
		pill.scale = Vector3.zero;
		attackPills.Add(pill);
		// The bar spans from the first slot to the last and is 75% of a slot's height. It is
		// centred vertically on the slots and starts half a slot in, so it links the slot centres.
		// With a single slot its width is 0.
		attackBar.setSize(attackPillBackgrounds.Last.Value.localPosition.x - attackPillBackgrounds.First.Value.localPosition.x, background.height * 0.75f);
		attackBar.pixelsFromTopLeft(Mathf.RoundToInt((background.height - attackBar.height) / 2f), Mathf.RoundToInt(background.width / 2f));
	}

	/// <summary>
	/// Bursts a copy out of every pill, whether shown full or not. Each copy is centred while
	/// parented to its pill, then moved under the container, and it grows to explodingPillScale
	/// while fading out over one second. When the fade completes, the copy destroys itself. The
	/// real pills are not changed.
	/// </summary>
	public void ExplodeAttackMeter()
	{
		foreach (UISprite attackPill in attackPills)
		{
			UISprite explodingPill = kitManager.addSprite("attackPill_Full.png", 0, 0, 0, true);
			explodingPill.setSize(explodingPill.width * PauseMenu.ScaleFactor, explodingPill.height * PauseMenu.ScaleFactor);
			explodingPill.parentUIObject = attackPill;
			explodingPill.positionCenter();
			PauseMenu.ActuallyCenterize(explodingPill);
			explodingPill.parentUIObject = attackPillsContainer;
			explodingPill.scaleTo(explodingPillDuration, explodingPillScale, Easing.Quartic.easeOut);
			explodingPill.alphaTo(explodingPillDuration, 0f, Easing.Linear.easeInOut).onComplete = delegate
			{
				explodingPill.destroy();
			};
		}
	}

	/// <summary>
	/// Shared setup for both end screens. It fades the letterbox, destroys the pause button, hides
	/// the in-level meter, tip and orb counter, and allows landscape rotation.
	/// </summary>
	private void CleanupForEnd()
	{
		FadeLetterBox(2f);
		_pauseSprite.destroy();
		_pauseButton.destroy();
		foreach (UISprite attackPill in attackPills)
		{
			attackPill.hidden = true;
		}
		foreach (UISprite attackPillBackground in attackPillBackgrounds)
		{
			attackPillBackground.hidden = true;
		}
		attackBar.hidden = true;
		tipLabel.hidden = true;
		_orbCount.hidden = true;
		_orbIcon.hidden = true;
		ScreenRotationManager.AutoRotateLandscape();
	}

	/// <summary>
	/// Black strip twice the screen width and 96 reference pixels tall along the bottom, behind the
	/// end-screen buttons.
	/// </summary>
	private static UISprite BuildBottomBar(UIToolkit manager)
	{
		UISprite bar = manager.addSprite("filler.png", 0, 0, 2);
		bar.setSize(Screen.width * 2, 96f * PauseMenu.ScaleFactor);
		bar.color = Color.black;
		bar.pixelsFromBottom(-1);
		return bar;
	}

	/// <summary>
	/// Orb total label that starts at startingOrbCount; AnimateEndMenuOrbChange later moves it
	/// toward the current total.
	/// </summary>
	private UITextInstance BuildEndOrbLabel()
	{
		UITextInstance label = hurryUp.addTextInstance(startingOrbCount.ToString(), 0f, 0f, orbCounterTextScale * PauseMenu.ScaleFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(END_MENU_ORB_TEXT_POSITION.y, END_MENU_ORB_TEXT_POSITION.x);
		return label;
	}

	/// <summary>
	/// Picks the shop item shown on the end screen. A baby item qualifies only when owned orbs
	/// exceed its cost, it is not stored as purchased and the platform allows it. The orb doubler
	/// and assist qualify whenever they are not stored. One candidate is drawn at random and sets
	/// the icon, its scale and the shop tab. With no candidates, the defaults show crowmart.png on
	/// the Orb tab.
	/// </summary>
	private PauseMenu.EndMenuIconButton BuildEndCrowmartButton(float x, float y, Color tint)
	{
		PurchasableData data = PurchasableData.instance;
		GameProgress progress = GameProgress.instance;
		List<string> candidates = new List<string>();
		if (progress.orbsCollected > data["HelperBaby"].cost && !progress.IsPurchaseStored("HelperBaby") && data["HelperBaby"].IsPlatformAllowed(Application.platform))
		{
			candidates.Add("HelperBaby");
		}
		if (progress.orbsCollected > data["DragonBaby"].cost && !progress.IsPurchaseStored("DragonBaby") && data["DragonBaby"].IsPlatformAllowed(Application.platform))
		{
			candidates.Add("DragonBaby");
		}
		if (progress.orbsCollected > data["AltBabySkin1"].cost && !progress.IsPurchaseStored("AltBabySkin1") && data["AltBabySkin1"].IsPlatformAllowed(Application.platform))
		{
			candidates.Add("AltBabySkin1");
		}
		if (progress.orbsCollected > data["AltBabySkin2"].cost && !progress.IsPurchaseStored("AltBabySkin2") && data["AltBabySkin2"].IsPlatformAllowed(Application.platform))
		{
			candidates.Add("AltBabySkin2");
		}
		if (progress.orbsCollected > data["AltBabySkin3"].cost && !progress.IsPurchaseStored("AltBabySkin3") && data["AltBabySkin3"].IsPlatformAllowed(Application.platform))
		{
			candidates.Add("AltBabySkin3");
		}
		if (!progress.IsPurchaseStored("OrbDoubler"))
		{
			candidates.Add("OrbDoubler");
		}
		if (!progress.IsPurchaseStored("ExtraHeart"))
		{
			candidates.Add("Assist");
		}
		int index = UnityEngine.Random.Range(0, candidates.Count);
		string text = "crowmart.png";
		string tab = "Orb";
		float scale = 1f;
		switch (candidates.Count > 0 ? candidates[index] : string.Empty)
		{
		case "DragonBaby":
			tab = "Baby";
			text = "shadowDragon_fly1.png";
			scale = 1.5f;
			break;
		case "HelperBaby":
			tab = "Baby";
			text = "helper_fly1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin1":
			tab = "Baby";
			text = "altSkin_fly1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin2":
			tab = "Baby";
			text = "fairyGrub_Cry1.png";
			scale = 1.5f;
			break;
		case "AltBabySkin3":
			tab = "Baby";
			text = "mac_happy1.png";
			scale = 1.5f;
			break;
		case "OrbDoubler":
			tab = "Orb";
			text = ORB_CURRENCY_SPRITE_NAME;
			break;
		case "Assist":
			tab = "Assist";
			text = "assist.png";
			break;
		}
		// Tapping asks the main menu to open CrowmartMenu on the chosen tab, then loads the main
		// menu.
		PauseMenu.EndMenuIconButton endMenuIconButton = PauseMenu.EndMenuIconButton.Create(kitManager, text, scale, tint, sound, delegate
		{
			ModeSelect.requestedMode = typeof(CrowmartMenu);
			CrowmartMenu.requestedTab = tab;
			LoadMainMenu();
		});
		endMenuIconButton.backing.positionFromCenter(y, x);
		endMenuIconButton.backing.centerize();
		endMenuIconButton.icon.refreshPosition();
		return endMenuIconButton;
	}

	/// <summary>
	/// Moves the collected badge from startPosition to its own spot while growing it from zero over
	/// half a second. When the grow ends, the uncollected art hides and the goal sound plays.
	/// Yielding on the result waits for the grow chain to finish.
	/// </summary>
	private Coroutine AnimateWinScreenPoint(UISprite uncollected, UISprite collected, Vector2 startPosition, string sfx)
	{
		collected.hidden = false;
		collected.positionFromTo(0.5f, startPosition, collected.localPosition, Easing.Linear.easeInOut);
		UIAnimation grow = collected.scaleFromTo(0.5f, Vector3.zero, new Vector3(1f, 1f, 1f), Easing.Linear.easeInOut);
		grow.onComplete = delegate
		{
			uncollected.hidden = true;
			sound.PlayGenericSound(sfx);
		};
		return StartCoroutine(grow.runningChain());
	}

	/// <summary>
	/// Level title label placed at END_MENU_LEVEL_NAME_POSITION.
	/// </summary>
	private UITextInstance BuildEndLevelName()
	{
		UITextInstance label = hurryUp.addTextInstance(string.Format("Level {0}", Application.loadedLevelName), 0f, 0f, 0.9999989f * PauseMenu.ScaleFactor);
		label.alignMode = UITextAlignMode.Center;
		label.verticalAlignMode = UITextVerticalAlignMode.Middle;
		label.positionFromCenter(END_MENU_LEVEL_NAME_POSITION.y, END_MENU_LEVEL_NAME_POSITION.x);
		return label;
	}

	/// <summary>
	/// Large centred label at height y, used for the "win!" and "whoops!" banners.
	/// </summary>
	private UITextInstance BuildEndPopupText(string text, float y)
	{
		UITextInstance label = hurryUp.addTextInstance(text, 0f, 0f, 1.5999984f * PauseMenu.ScaleFactor);
		label.alignMode = UITextAlignMode.Center;
		label.verticalAlignMode = UITextVerticalAlignMode.Middle;
		label.positionFromCenter(y, 0f);
		return label;
	}

	/// <summary>
	/// Win screen. It builds side gradients, the bottom bar, the orb counter, the shop button and
	/// goal badges, and bounces them in from the screen centre. It then shows the banner, pulses
	/// Next and fades in the level name. Finally it plays each newly earned goal in turn: baby,
	/// orbs, then heart.
	/// </summary>
	protected override IEnumerator ShowWinMenu()
	{
		CleanupForEnd();
		StartCoroutine(GenerateOrbBackings());
		// Same art as the left gradient, turned 180° about y so it faces the other way.
		UISprite right = kitManager.addSprite("darknessWarning.png", 0, 0, 4);
		right.setSize(Screen.width * 0.5f, Screen.height * 2);
		right.positionFromRight(END_GRADIENT_OFFSET);
		right.centerize();
		right.eulerAngles = new Vector3(0f, 180f, 0f);
		right.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		UISprite left = kitManager.addSprite("darknessWarning.png", 0, 0, 4);
		left.setSize(Screen.width * 0.5f, Screen.height * 2);
		left.positionFromLeft(END_GRADIENT_OFFSET);
		left.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		List<UISprite> otherSprites = new List<UISprite>();
		otherSprites.Add(BuildBottomBar(kitManager));
		otherSprites.Add(PauseMenu.BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));
		PauseMenu.EndMenuIconButton crowmartButton = BuildEndCrowmartButton(END_RIGHT_COLUMN_X, END_CROWMART_Y, PauseMenu.WIN_MENU_GREY);
		// The shop button's chosen icon starts invisible behind a shop logo; AnimateFadeTo later
		// crossfades from the logo to the item.
		crowmartButton.icon.SetAlpha(0f);
		UISprite crowmartIcon = BuildMenuSprite("crowmart.png", crowmartButton.backing, 0, 0, -6);
		crowmartIcon.positionCenter();
		otherSprites.Add(crowmartButton.backing);
		UITextInstance orbText = BuildEndOrbLabel();
		List<UIButton> bottomBarButtons = new List<UIButton>();
		bottomBarButtons.Add(BuildEndMenuButton("level_select.png", LoadMainMenu));
		bottomBarButtons.Add(BuildEndMenuButton("replay.png", ReloadLevel));
		UIButton nextButton = BuildEndMenuButton("next_level.png", PauseMenu.LoadNextLevel);
		BouncingSprite nextPulse = new BouncingSprite(nextButton, pulseDuration, PauseMenu.PULSE_SECONDARY);
		nextButton.onTouchDown += delegate
		{
			nextPulse.Stop();
		};
		bottomBarButtons.Add(nextButton);
		if (Everyplay.IsSupported())
		{
			otherSprites.Add(BuildEndEveryplayButton(END_SHARE_X, END_SHARE_TOP, PauseMenu.WIN_MENU_GREY, hurryUp, baseTextScale, orbText).backing);
		}
		// Live progress, compared with the snapshot for each goal. A goal earned before this run
		// shows only the collected badge, and a goal never earned shows only the uncollected one.
		// A goal earned during this run builds both, hides the collected badge and animates it in
		// later.
		PlatformProgress points = (PlatformProgress)GameProgress.instance[Application.loadedLevelName].detail;
		Vector2 babyPosition = new Vector2(END_LEFT_ITEM_X, WIN_POINTS_Y);
		string babySound = "BabyPoint";
		UIButton babyCollected = null;
		if (points.animalCollected)
		{
			babyCollected = BuildWinScreenPoint("baby_crowmart_win.png", babyPosition.x, babyPosition.y, babySound);
			otherSprites.Add(babyCollected);
		}
		UISprite babyUncollected = null;
		if (!originalProgress.animalCollected)
		{
			babyUncollected = PauseMenu.BuildWinScreenPoint(kitManager, "bab_caged_win.png", babyPosition.x, babyPosition.y);
			otherSprites.Add(babyUncollected);
			if (babyCollected != null)
			{
				babyCollected.hidden = true;
			}
		}
		Vector2 orbsPosition = new Vector2(END_CENTER_X, WIN_POINTS_Y);
		string orbsSound = "OrbPoint";
		UIButton orbsCollected = null;
		if (points.allOrbsCollected)
		{
			orbsCollected = BuildWinScreenPoint("orbs_win.png", orbsPosition.x, orbsPosition.y, orbsSound);
			otherSprites.Add(orbsCollected);
		}
		UISprite orbsUncollected = null;
		if (!originalProgress.allOrbsCollected)
		{
			orbsUncollected = PauseMenu.BuildWinScreenPoint(kitManager, "orb_no_win.png", orbsPosition.x, orbsPosition.y);
			otherSprites.Add(orbsUncollected);
			if (orbsCollected != null)
			{
				orbsCollected.hidden = true;
			}
		}
		Vector2 heartsPosition = new Vector2(END_RIGHT_ITEM_X, WIN_POINTS_Y);
		string heartsSound = "HeartPoint";
		UIButton heartsCollected = null;
		if (points.didntLoseHeart)
		{
			heartsCollected = BuildWinScreenPoint("heart_yes_win.png", heartsPosition.x, heartsPosition.y, heartsSound);
			otherSprites.Add(heartsCollected);
		}
		UISprite heartsUncollected = null;
		if (!originalProgress.didntLoseHeart)
		{
			heartsUncollected = PauseMenu.BuildWinScreenPoint(kitManager, "heart_no_win.png", heartsPosition.x, heartsPosition.y);
			otherSprites.Add(heartsUncollected);
			if (heartsCollected != null)
			{
				heartsCollected.hidden = true;
			}
		}
		// Screen centre in the UI's coordinates, where downward is negative y; the parts bounce
		// outward from here.
		Vector2 screenCenter = new Vector2(Screen.width / 2, -Screen.height / 2);
		foreach (UISprite sprite in otherSprites)
		{
			sprite.autoRefreshPositionOnScaling = false;
			sprite.scaleFrom(0.5f, Utility.SCALE_ZERO_2D, Easing.Bounce.easeInOut);
			sprite.positionFrom(0.5f, screenCenter, Easing.Bounce.easeInOut);
		}
		int index = 0;
		foreach (UIButton button in bottomBarButtons)
		{
			// Spreads the buttons evenly over END_BAR_MAX_X, centred on zero. With three buttons
			// the spacing is 0.43, giving x values of -0.43, 0 and 0.43.
			float spacing = END_BAR_MAX_X / (bottomBarButtons.Count - 1);
			button.positionFromBottom(END_BAR_Y, spacing * index++ - 0.43f, UIyAnchor.Center, UIxAnchor.Center);
			button.centerize();
			button.scaleFrom(0.5f, Vector3.zero, Easing.Bounce.easeOut);
			button.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
		}
		orbText.scaleFrom(0.5f, Vector3.zero, Easing.Bounce.easeInOut);
		orbText.positionFrom(0.5f, screenCenter, Easing.Bounce.easeInOut);
		UITextInstance popupText = BuildEndPopupText("win!", END_MENU_LEVEL_NAME_POSITION.y);
		popupText.positionFrom(0.5f, screenCenter, Easing.Bounce.easeOut);
		// Waits until the banner has finished bouncing in before pulsing Next and fading in the
		// rest.
		yield return StartCoroutine(popupText.scaleFrom(0.5f, Vector3.zero, Easing.Bounce.easeOut).runningChain());
		nextPulse.Pulse();
		yield return new WaitForSeconds(0.5f);
		popupText.alphaTo(0.5f, 0f, Easing.Linear.easeInOut);
		StartCoroutine(AnimateFadeTo(crowmartIcon, crowmartButton.icon, 1f, 0.5f));
		UITextInstance levelName = BuildEndLevelName();
		levelName.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		StartCoroutine(AnimateEndMenuOrbChange(hurryUp, orbText));
		// Each yield waits for one goal to finish, so newly earned goals reveal one after another.
		if (babyUncollected != null && babyCollected != null)
		{
			yield return AnimateWinScreenPoint(babyUncollected, babyCollected, screenCenter, babySound);
		}
		if (orbsUncollected != null && orbsCollected != null)
		{
			yield return AnimateWinScreenPoint(orbsUncollected, orbsCollected, screenCenter, orbsSound);
		}
		if (heartsUncollected != null && heartsCollected != null)
		{
			yield return AnimateWinScreenPoint(heartsUncollected, heartsCollected, screenCenter, heartsSound);
		}
	}

	/// <summary>
	/// Lose screen. It uses the same shared parts as the win screen, plus three purchase buttons
	/// (temporary heart, head start and level skip) and a survival tip. Everything fades in rather
	/// than bouncing, and Replay is the button that pulses.
	/// </summary>
	protected override IEnumerator ShowLoseMenu()
	{
		CleanupForEnd();
		List<UISprite> otherSprites = new List<UISprite>();
		otherSprites.Add(BuildBottomBar(kitManager));
		otherSprites.Add(PauseMenu.BuildEndOrbIcon(kitManager, END_MENU_ORB_ICON_POSITION.x, END_MENU_ORB_ICON_POSITION.y));
		PauseMenu.EndMenuIconButton crowmartButton = BuildEndCrowmartButton(END_RIGHT_COLUMN_X, END_CROWMART_Y, PauseMenu.DEATH_MENU_GREY);
		crowmartButton.icon.SetAlpha(0f);
		otherSprites.Add(crowmartButton.backing);
		otherSprites.Add(crowmartButton.icon);
		UISprite crowmartIcon = BuildMenuSprite("crowmart.png", crowmartButton.backing, 0, 0, -6);
		crowmartIcon.positionCenter();
		List<UITextInstance> otherTexts = new List<UITextInstance>();
		UITextInstance orbText = BuildEndOrbLabel();
		otherTexts.Add(orbText);
		List<UIButton> bottomBarButtons = new List<UIButton>();
		bottomBarButtons.Add(BuildEndMenuButton("level_select.png", LoadMainMenu));
		UIButton replayButton = BuildEndMenuButton("replay.png", ReloadLevel);
		BouncingSprite replayPulse = new BouncingSprite(replayButton, pulseDuration, PauseMenu.PULSE_SECONDARY);
		replayButton.onTouchDown += delegate
		{
			replayPulse.Stop();
		};
		bottomBarButtons.Add(replayButton);
		UIButton nextButton = BuildEndMenuButton("next_level.png", PauseMenu.LoadNextLevel);
		// Next works only when LevelManager knows the level and it is already completed.
		if (!LevelManager.instance.Contains(Application.loadedLevelName) || !GameProgress.instance[Application.loadedLevelName].completed)
		{
			nextButton.disabled = true;
			nextButton.color = Utility.UI_DISABLED_COLOR;
		}
		bottomBarButtons.Add(nextButton);
		if (Everyplay.IsSupported())
		{
			PauseMenu.EndMenuComplexButton everyplayButton = BuildEndEveryplayButton(END_SHARE_X, END_SHARE_TOP, PauseMenu.DEATH_MENU_GREY, hurryUp, baseTextScale, orbText);
			otherSprites.AddRange(everyplayButton.Sprites);
			otherTexts.Add(everyplayButton.caption);
		}
		PurchasableItem heartItem = PurchasableData.instance["TempHeart"];
		// After a heart purchase, the first callback records it in GameProgress and the last one
		// reruns the orb total animation, bringing the shown total up to date.
		PauseMenu.EndMenuComplexButton heartButton = BuildEndMenuComplexButton(END_LEFT_ITEM_X, DEATH_MART_Y, PauseMenu.DEATH_MENU_GREY, "assist_heart.png", hurryUp, baseTextScale, heartItem.cost.ToString(), delegate
		{
			PurchaseUtil.MakePurchase(heartItem.id, delegate
			{
				GameProgress.instance.AddPurchase(heartItem.id, true);
			}, true, delegate
			{
				StartCoroutine(AnimateEndMenuOrbChange(hurryUp, orbText));
			});
		});
		otherSprites.AddRange(heartButton.Sprites);
		otherTexts.Add(heartButton.caption);
		PurchasableItem startItem = PurchasableData.instance["HeadStart"];
		PauseMenu.EndMenuComplexButton startButton = BuildEndMenuComplexButton(END_CENTER_X, DEATH_MART_Y, PauseMenu.DEATH_MENU_GREY, "assist_darkness.png", hurryUp, baseTextScale, startItem.cost.ToString(), delegate
		{
			PurchaseUtil.MakePurchase(startItem.id, delegate
			{
				GameProgress.instance.AddPurchase(startItem.id, true);
			}, true, delegate
			{
				StartCoroutine(AnimateEndMenuOrbChange(hurryUp, orbText));
			});
		});
		otherSprites.AddRange(startButton.Sprites);
		otherTexts.Add(startButton.caption);
		// A skip is offered only for a known level that is marked skippable and not yet completed.
		// Otherwise the button is greyed, and a tap shows a dialog instead.
		bool skippable = LevelManager.instance.Contains(Application.loadedLevelName) && LevelManager.instance[Application.loadedLevelName].skippable && !GameProgress.instance[Application.loadedLevelName].completed;
		PurchasableItem skipItem = PurchasableData.instance["LevelSkip"];
		PauseMenu.EndMenuComplexButton skipButton = null;
		// Declared as null first so the purchase callback can refer to the button it belongs to.
		skipButton = BuildEndMenuComplexButton(END_RIGHT_ITEM_X, DEATH_MART_Y, PauseMenu.DEATH_MENU_GREY, "next_level.png", hurryUp, baseTextScale, skipItem.cost.ToString(), delegate
		{
			if (skippable)
			{
				// After a skip purchase the level is marked completed and the skip button is
				// disabled. Next is enabled and starts its own pulse, and the replay pulse stops.
				PurchaseUtil.MakePurchase(skipItem.id, delegate
				{
					skipButton.Color = Utility.UI_DISABLED_COLOR;
					skipButton.backing.disabled = true;
					GameProgress.instance[Application.loadedLevelName].completed = true;
					nextButton.disabled = false;
					nextButton.color = Utility.UI_ENABLED_COLOR;
					BouncingSprite nextPulse = new BouncingSprite(nextButton, pulseDuration, PauseMenu.PULSE_SECONDARY);
					nextButton.onTouchDown += delegate
					{
						nextPulse.Stop();
					};
					nextPulse.Pulse();
					replayPulse.Stop();
				}, true, null);
			}
			else
			{
				UserDialog.ShowDialog(skipItem.dialogName, "This level can't be skipped.", "Dismiss", null, null);
			}
		});
		otherSprites.AddRange(skipButton.Sprites);
		otherTexts.Add(skipButton.caption);
		if (!skippable)
		{
			skipButton.Color = Utility.UI_DISABLED_COLOR;
		}
		foreach (UISprite sprite in otherSprites)
		{
			sprite.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		}
		int index = 0;
		foreach (UIButton button in bottomBarButtons)
		{
			float spacing = END_BAR_MAX_X / (bottomBarButtons.Count - 1);
			button.positionFromBottom(END_BAR_Y, spacing * index++ - 0.43f, UIyAnchor.Center, UIxAnchor.Center);
			button.centerize();
			button.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		}
		foreach (UITextInstance label in otherTexts)
		{
			label.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
		}
		// The banner sits halfway between the level name and the tip: -0.25 and -0.05 place it at
		// -0.15.
		UITextInstance popText = BuildEndPopupText("whoops!", (END_MENU_LEVEL_NAME_POSITION.y + DEATH_MENU_TIP_POSITION.y) / 2f);
		yield return StartCoroutine(popText.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut).runningChain());
		replayPulse.Pulse();
		yield return new WaitForSeconds(0.5f);
		popText.alphaTo(0.5f, 0f, Easing.Linear.easeInOut);
		StartCoroutine(AnimateFadeTo(crowmartIcon, crowmartButton.icon, 1f, 0.5f));
		UITextInstance levelName = BuildEndLevelName();
		levelName.alphaFrom(0.5f, 0f, Easing.Linear.easeOut);
		UITextInstance deathTip = BuildDeathTip(hurryUp);
		deathTip.alphaFrom(0.5f, 0f, Easing.Linear.easeInOut);
	}

	/// <summary>
	/// Opens the grid of control buttons. The popup toolkit is built on first use, along with the
	/// run and fall buttons. Each call then adds buttons for newly learned abilities and locked
	/// placeholders for the rest. Finally it shows the grid with every popup closed.
	/// </summary>
	protected override void ShowControls()
	{
		controlsShowing = true;
		// When the learned count has changed, all locked placeholders are destroyed and their set
		// is cleared. BuildPopupForAbility then recreates placeholders only for abilities still
		// locked.
		bool abilitiesChanged = abilityCount != GameProgress.instance.AbilityCount;
		abilityCount = GameProgress.instance.AbilityCount;
		if (abilitiesChanged)
		{
			foreach (UISprite lockedControl in lockedControls)
			{
				lockedControl.destroy();
			}
			lockedControls.Clear();
			builtLockedControls.Clear();
		}
		if (controlsPopupToolkit == null)
		{
			// The object is created inactive and activated only after the material, atlas name and
			// layer are set. This way the toolkit component initializes with those values already
			// in place.
			GameObject popupsObject = new GameObject("ControlsPopups");
			popupsObject.SetActive(false);
			popupsObject.layer = UI.instance.layer;
			popupsObject.transform.parent = UI.instance.transform;
			controlsPopupToolkit = popupsObject.AddComponent<UIToolkit>();
			controlsPopupToolkit.material = kitManager.material;
			controlsPopupToolkit.texturePackerConfigName = "Platformer Controls Popups";
			controlsPopupToolkit.layer = -5;
			popupsObject.SetActive(true);
			controlsPopupToolkit.loadTextureAndPrepareForUse();
			controlsFont = new UIText(controlsPopupToolkit, "platform_controls_hurryUp", "platform_controls_hurryUp_0.png");
			controlsFont.wrapMode = UITextLineWrapMode.MinimumLength;
			controlsFont.lineWrapWidth = 500f * PauseMenu.ScaleFactor;
			controlsPopupBackgroud = controlsPopupToolkit.addSprite("controls_background.png", 0, 0);
			controlsPopupBackgroud.setSize(controlsPopupBackgroud.width * PauseMenu.ScaleFactor, controlsPopupBackgroud.height * PauseMenu.ScaleFactor * 1.2f);
			controlsPopupBackgroud.pixelsFromCenter(Mathf.RoundToInt(controlsPopupY * PauseMenu.ScaleFactor), Mathf.RoundToInt(controlsPopupX * PauseMenu.ScaleFactor));
			popupBackgroundHeight = controlsPopupBackgroud.height;
			popups = new Dictionary<UIButton, UIButton>();
			popupsText = new Dictionary<UIButton, UITextInstance>();
			icons = new HashSet<UISprite>();
			// Run and fall always appear; the other buttons depend on learned abilities. Buttons
			// form a grid with columns at -190, -61, 61 and 190 and rows at -150, -15 and 120
			// reference pixels.
			UIButton runButton = BuildControlsButton("move.png", -190, -150, "run");
			BuildControlsPopup("Controls_Move.png", GetControlsText("run"), controlsPopupBackgroud, runButton);
			UIButton fallButton = BuildControlsButton("fall.png", -61, -150, "fall");
			BuildControlsPopup("Controls_QuickFall.png", GetControlsText("fall"), controlsPopupBackgroud, fallButton);
		}
		BuildPopupForAbility(CollectibleAbility.BigFlap, "jump.png", 61, -150, "Controls_Jump.png", "jump");
		BuildPopupForAbility(CollectibleAbility.Attack, "attack.png", 190, -150, "Controls_Attack.png", "attack");
		BuildPopupForAbility(CollectibleAbility.Flutter, "flutter.png", -190, -15, "Controls_Flutter.png", "flutter");
		BuildPopupForAbility(CollectibleAbility.Duck, "duck.png", -61, -15, "Controls_Duck.png", "duck");
		BuildPopupForAbility(CollectibleAbility.WallHop, "wallHop.png", 61, -15, "Controls_WallHop.png", "peg grab");
		BuildPopupForAbility(CollectibleAbility.AttackInAir, "airAttack.png", 190, -15, "Controls_AirAttack.png", "air attack");
		BuildPopupForAbility(CollectibleAbility.ClimbAttack, "controls_climbattack.png", -190, 120, "climb_attack.png", "climb attack");
		BuildPopupForAbility(CollectibleAbility.Dive, "controls_diveattack.png", -61, 120, "dive_attack.png", "dive");
		// Closes every popup and its text, so reopening always starts from the grid.
		controlsPopupBackgroud.hidden = false;
		foreach (KeyValuePair<UIButton, UIButton> popup in popups)
		{
			popup.Key.hidden = false;
			popup.Value.hidden = true;
		}
		foreach (KeyValuePair<UIButton, UITextInstance> popupText in popupsText)
		{
			popupText.Value.hidden = true;
		}
		foreach (UISprite icon in icons)
		{
			icon.hidden = false;
		}
		foreach (UISprite lockedControl in lockedControls)
		{
			lockedControl.hidden = false;
		}
		foreach (UITextInstance controlsLabel in controlsLabels)
		{
			controlsLabel.hidden = false;
		}
	}

	/// <summary>
	/// A learned ability gets its real button and popup once, tracked in builtControlPopups. An
	/// unlearned ability gets one locked placeholder at the same grid spot.
	/// </summary>
	private void BuildPopupForAbility(CollectibleAbility ability, string iconName, int x, int y, string popupName, string labelText)
	{
		if (GameProgress.instance.IsLearned(ability))
		{
			if (!builtControlPopups.Contains(ability))
			{
				UIButton controlsButton = BuildControlsButton(iconName, x, y, labelText);
				BuildControlsPopup(popupName, GetControlsText(labelText), controlsPopupBackgroud, controlsButton);
				builtControlPopups.Add(ability);
			}
			return;
		}
		// builtLockedControls keeps a second placeholder off while the ability count is unchanged.
		if (!builtLockedControls.Add(ability))
			return;
		UISprite node = controlsPopupToolkit.addSprite("Controls_ButtonBacking_Locked.png", 0, 0, -1);
		node.setSize(node.width * PauseMenu.ScaleFactor, node.height * PauseMenu.ScaleFactor);
		node.parentUIObject = controlsPopupBackgroud;
		node.pixelsFromCenter(Mathf.RoundToInt(y * PauseMenu.ScaleFactor), Mathf.RoundToInt(x * PauseMenu.ScaleFactor));
		lockedControls.AddLast(node);
	}

	/// <summary>
	/// Creates one grid button with its icon and caption. Pressing it closes everything, then
	/// reopens the background with just this button's popup and text. controlsShowing stays true,
	/// so the menu's controls toggle closes it.
	/// </summary>
	private UIButton BuildControlsButton(string iconName, int x, int y, string labelText)
	{
		UIButton newButton = UIButton.create(controlsPopupToolkit, controlsPopupBacking, controlsPopupBacking, 0, 0, -1);
		newButton.setSize(newButton.width * PauseMenu.ScaleFactor, newButton.height * PauseMenu.ScaleFactor);
		newButton.parentUIObject = controlsPopupBackgroud;
		newButton.pixelsFromCenter(Mathf.RoundToInt(y * PauseMenu.ScaleFactor), Mathf.RoundToInt(x * PauseMenu.ScaleFactor));
		newButton.normalTouchOffsets = new UIEdgeOffsets(Mathf.RoundToInt(15f * PauseMenu.ScaleFactor));
		// The pressed offsets add half of the size lost when the button shrinks by
		// buttonPressScaleFactor. With a height of 100 and a factor of 0.8, top grows by 10 beyond
		// the normal offset.
		int top = Mathf.RoundToInt((newButton.height - newButton.height * buttonPressScaleFactor) / 2f);
		int right = Mathf.RoundToInt((newButton.width - newButton.width * buttonPressScaleFactor) / 2f);
		newButton.highlightedTouchOffsets = new UIEdgeOffsets(newButton.normalTouchOffsets.top + top, newButton.normalTouchOffsets.left + right, newButton.normalTouchOffsets.bottom + top, newButton.normalTouchOffsets.right + right);
		PauseMenu.BuildPressActions(newButton, sound, delegate
		{
			HideControls();
			controlsPopupBackgroud.hidden = false;
			controlsShowing = true;
			popups[newButton].hidden = false;
			popupsText[newButton].hidden = false;
		});
		UISprite icon = controlsPopupToolkit.addSprite(iconName, 0, 0, -1);
		icon.setSize(icon.width * PauseMenu.ScaleFactor * 0.8f, icon.height * PauseMenu.ScaleFactor * 0.8f);
		icon.parentUIObject = newButton;
		icon.positionCenter();
		icons.Add(icon);
		UITextInstance label = controlsFont.addTextInstance(labelText, 0f, 0f, controlsButtonsLabelScale * PauseMenu.ScaleFactor, -1);
		label.alignMode = UITextAlignMode.Center;
		label.verticalAlignMode = UITextVerticalAlignMode.Top;
		label.parentUIObject = controlsPopupBackgroud;
		label.pixelsFromBottom(Mathf.RoundToInt(-20f * PauseMenu.ScaleFactor));
		label.pixelsFromCenter(Mathf.RoundToInt((y + 50) * PauseMenu.ScaleFactor), Mathf.RoundToInt(x * PauseMenu.ScaleFactor), UIyAnchor.Top, UIxAnchor.Center);
		controlsLabels.AddLast(label);
		return newButton;
	}

	/// <summary>
	/// Builds the popup for one grid button, aligned to the bottom of parent, plus its description
	/// near parent's top. Tapping the popup returns to the grid through ShowControls.
	/// </summary>
	private UIButton BuildControlsPopup(string spriteName, string shownText, UIObject parent, UIButton controlsButton)
	{
		UIButton newPopup = UIButton.create(controlsPopupToolkit, spriteName, spriteName, 0, 0);
		newPopup.setSize(newPopup.width * PauseMenu.ScaleFactor, newPopup.height * PauseMenu.ScaleFactor);
		newPopup.parentUIObject = parent;
		newPopup.pixelsFromBottom(0);
		// Placed relative to parent first, then detached from it.
		newPopup.parentUIObject = null;
		newPopup.onTouchUpInside += delegate
		{
			ShowControls();
		};
		// The top offset is the background height minus the popup height, which extends the
		// popup's touch area upward to the background's full height.
		UIEdgeOffsets touchOffsets = new UIEdgeOffsets(Mathf.RoundToInt(popupBackgroundHeight - newPopup.height), 0, 0, 0);
		newPopup.normalTouchOffsets = touchOffsets;
		newPopup.highlightedTouchOffsets = touchOffsets;
		// Keyed by the grid button. Dictionary.Add throws on a duplicate key, and the build-once
		// sets keep each key unique.
		popups.Add(controlsButton, newPopup);
		UITextInstance popupLabel = controlsFont.addTextInstance(shownText, 0f, 0f, 0.5633327f * PauseMenu.ScaleFactor, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		popupLabel.parentUIObject = parent;
		popupLabel.positionFromTop(0.03f, 0f, UIyAnchor.Top, UIxAnchor.Center);
		popupsText.Add(controlsButton, popupLabel);
		return newPopup;
	}

	private void ToggleControls()
	{
		if (controlsShowing)
		{
			HideControls();
		}
		else
		{
			ShowControls();
		}
	}

	/// <summary>
	/// Description shown in each popup, keyed by the caption that BuildControlsButton receives; an
	/// unmatched key gives an empty string.
	/// </summary>
	private string GetControlsText(string ability)
	{
		switch (ability)
		{
		case "run":
			return "swipe left or right to move in that direction. this can be done on the ground or in the air!";
		case "fall":
			return "swipe down while in the air to perform a quick fall.";
		case "jump":
			return "swipe up & hold while running to jump. the longer you hold, the higher c&w will jump!";
		case "attack":
			return "swipe in the direction c&w are running to perform ground attack.";
		case "flutter":
			return "swipe up while in the air to perform a flutter jump.";
		case "duck":
			return "swipe down while running to perform a ducking slide.";
		case "peg grab":
			return "while hanging or climbing, swipe away from the wall c&w are on to jump in that direction.";
		case "air attack":
			return "while in the air, swipe in the same direction c&w are moving to perform an air attack.";
		case "climb attack":
			return "swipe up while climbing to perform a climbing attack.";
		case "dive":
			return "swipe down once to start a quick fall and then swipe down again to perform a diving attack!";
		case "dig":
			return "um? stuff, i guess...";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Hides every controls element. Before the first ShowControls nothing exists yet, so only the
	/// flag changes.
	/// </summary>
	protected override void HideControls()
	{
		controlsShowing = false;
		if (controlsPopupToolkit != null)
		{
			controlsPopupBackgroud.hidden = true;
			foreach (KeyValuePair<UIButton, UIButton> popup in popups)
			{
				popup.Key.hidden = true;
				popup.Value.hidden = true;
			}
			foreach (KeyValuePair<UIButton, UITextInstance> popupText in popupsText)
			{
				popupText.Value.hidden = true;
			}
			foreach (UISprite icon in icons)
			{
				icon.hidden = true;
			}
			foreach (UISprite lockedControl in lockedControls)
			{
				lockedControl.hidden = true;
			}
			foreach (UITextInstance controlsLabel in controlsLabels)
			{
				controlsLabel.hidden = true;
			}
		}
	}

	protected override void PositionFacecam()
	{
		Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopLeft);
		Everyplay.FaceCamSetPreviewPositionX(FACECAM_X);
		Everyplay.FaceCamSetPreviewPositionY(FACECAM_Y);
	}

	/// <summary>
	/// Saves and disables input, then slides the panel in over a quarter second. Its target x is
	/// Screen.width − (width − 10 × ScaleFactor), so at factor 1 on a 1136-wide screen a 274-wide
	/// panel stops at 872, leaving 10 pixels past the edge. The counters are shown without a hide
	/// timer, so they stay up while paused.
	/// </summary>
	protected override void ShowPauseMenu()
	{
		priorControlsEnabled = _controls.enabled;
		_controls.enabled = false;
		ScreenRotationManager.AutoRotateLandscape();
		UIAnimation slideIn = new UIAnimation(_menuBackground, 0.25f, UIAnimationProperty.Position, _menuBackground.position, new Vector3(Screen.width - (_menuBackground.width - 10f * PauseMenu.ScaleFactor), _menuBackground.position.y, _menuBackground.position.z), Easing.Linear.easeInOut, false);
		_playSprite.parentUIObject = _menuBackground;
		slideIn.onComplete += delegate
		{
			_playSprite.parentUIObject = _playButton;
		};
		_menuBackground.manager.StartCoroutine(slideIn.animate());
		ShowOrbCount();
		ShowBigOrbCounter();
	}

	/// <summary>
	/// Locks rotation, restores the saved input state and snaps the panel fully past the right
	/// edge. It also starts the counters' hide timers, so they leave orbCountDisplayDuration later.
	/// </summary>
	protected override void HidePauseMenu()
	{
		ScreenRotationManager.Lock();
		_controls.enabled = priorControlsEnabled;
		_menuBackground.pixelsFromRight(Mathf.RoundToInt(-_menuBackground.width));
		StartCoroutine(HideOrbCount());
		StartCoroutine(HideBigOrbCounter());
	}

	/// <summary>
	/// Each call takes a new ticket from tipCount and fades the text in. After the duration, only
	/// the latest call fades it out, so an older tip's timer cannot cut a newer tip short.
	/// WaitForSeconds follows scaled time.
	/// </summary>
	protected override IEnumerator Tip(string text, float duration)
	{
		int count = ++tipCount;
		tipLabel.text = text;
		tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, 1f / 20f, UIAnimationProperty.Alpha, tipLabel.color.a, 1f, Easing.Linear.easeInOut, false).animate());
		yield return new WaitForSeconds(duration);
		if (count == tipCount)
		{
			tipLabel.manager.StartCoroutine(new UIAnimation(tipLabel, 1f, UIAnimationProperty.Alpha, tipLabel.color.a, 0f, Easing.Linear.easeInOut, false).animate());
		}
	}

	protected override void UpdateMusicButton()
	{
		_menuSoundButton.color = (UserPrefs.Boolean["Music"] ? Utility.UI_ENABLED_COLOR : Utility.UI_DISABLED_COLOR);
	}

	/// <summary>
	/// Permanent and temporary hearts share the same placement and differ only in their art.
	/// </summary>
	protected override void AddHeart()
	{
		AddHeart(kitManager, "cw_life.png", _menuBackground.parentUIObject, 32, 20, 20);
	}

	private void AddTemporaryHeart()
	{
		AddHeart(kitManager, "cw_lifeTemp.png", _menuBackground.parentUIObject, 32, 20, 20);
	}

	protected override void RemoveHeart()
	{
		RemoveHeart("cw_lifeLoss.png");
	}

	private void RemoveTemporaryHeart()
	{
		RemoveHeart("cw_lifeLossTemp.png");
	}

	/// <summary>
	/// Goal icon on the pause panel at row y, placed from the panel's top right by pointIcon.
	/// </summary>
	private static UISprite BuildPointSprite(UIToolkit manager, string spriteName, int y, UIObject container)
	{
		UISprite sprite = manager.addSprite(spriteName, 0, 0);
		sprite.setSize(sprite.width * PauseMenu.ScaleFactor, sprite.height * PauseMenu.ScaleFactor);
		sprite.parentUIObject = container;
		sprite.pixelsFromTopRight(Mathf.RoundToInt(y * PauseMenu.ScaleFactor), Mathf.RoundToInt(pointIcon * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		return sprite;
	}

	private static UITextInstance BuildPointText(UIText font, string text, UIObject container, int y)
	{
		UITextInstance label = font.addTextInstance(text, 0f, 0f, pointTextScale * PauseMenu.ScaleFactor);
		label.parentUIObject = container;
		label.alignMode = UITextAlignMode.Center;
		label.verticalAlignMode = UITextVerticalAlignMode.Middle;
		label.pixelsFromTopRight(Mathf.RoundToInt(y * PauseMenu.ScaleFactor), Mathf.RoundToInt(pointText * PauseMenu.ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
		return label;
	}

	/// <summary>
	/// Sets wrapping on the passed font itself, so the setting stays for later text built from that
	/// font. Underscores in the tip become line breaks.
	/// </summary>
	private static UITextInstance BuildDeathTip(UIText font)
	{
		font.wrapMode = UITextLineWrapMode.MinimumLength;
		font.lineWrapWidth = 680f * PauseMenu.ScaleFactor;
		string text = SurvivalTips.instance.FindRandomTipForEnvironment(LevelManager.instance[Application.loadedLevelName].environment);
		text = text.Replace("_", "\n");
		UITextInstance label = font.addTextInstance(text, 0f, 0f, 2.5f * PauseMenu.ScaleFactor * baseTextScale, -2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(DEATH_MENU_TIP_POSITION.y, DEATH_MENU_TIP_POSITION.x);
		return label;
	}

	/// <summary>
	/// position.z becomes the text depth. The label bounces from the screen centre to its spot
	/// while growing from zero over half a second.
	/// </summary>
	private static UITextInstance BuildPopupText(UIText font, string text, float scale, Vector3 position)
	{
		UITextInstance label = font.addTextInstance(text, 0f, 0f, scale * baseTextScale * PauseMenu.ScaleFactor, Mathf.RoundToInt(position.z), Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.pixelsFromCenter(Mathf.RoundToInt(position.y * PauseMenu.ScaleFactor), Mathf.RoundToInt(position.x * PauseMenu.ScaleFactor));
		label.manager.StartCoroutine(new UIAnimation(label, 0.5f, UIAnimationProperty.Scale, Vector3.zero, Vector3.one, Easing.Bounce.easeOut, false).animate());
		label.manager.StartCoroutine(new UIAnimation(label, 0.5f, UIAnimationProperty.Position, new Vector3(Screen.width / 2, Screen.height / -2, label.localPosition.z), label.localPosition, Easing.Bounce.easeOut, false).animate());
		return label;
	}

	protected override void UpdateVibrateButton()
	{
		if (UserPrefs.Boolean["Rumble"])
		{
			_menuVibrateButton.color = Color.white;
		}
		else
		{
			_menuVibrateButton.color = Color.grey;
		}
	}

	/// <summary>
	/// Stops any running hide slide and snaps the container to the bottom left. It also bumps the
	/// counter so pending HideOrbCount coroutines give up.
	/// </summary>
	private void ShowOrbCount()
	{
		if (_orbCountHideAnim != null)
		{
			_orbCountHideAnim.stop();
		}
		_orbCountContainer.pixelsFromBottomLeft(0, 0);
		_orbCountUpdateCount++;
	}

	private void ShowBigOrbCounter()
	{
		if (_bigOrbCounterHideAnim != null)
		{
			_bigOrbCounterHideAnim.stop();
		}
		_bigOrbCounterContainer.pixelsFromBottom(0);
		_bigOrbCounterUpdateCount++;
	}

	/// <summary>
	/// Waits orbCountDisplayDuration of real time, which keeps running while the game is paused,
	/// and quits early if another show bumps the counter. If nothing else showed it, it slides the
	/// container below the screen by the icon's offset plus two icon heights.
	/// </summary>
	private IEnumerator HideOrbCount()
	{
		int count = _orbCountUpdateCount;
		double hideTime = Time.realtimeSinceStartup + orbCountDisplayDuration;
		while (count == _orbCountUpdateCount && Time.realtimeSinceStartup < hideTime)
		{
			yield return null;
		}
		if (count == _orbCountUpdateCount)
		{
			_orbCountHideAnim = new UIAnimation(_orbCountContainer, orbCountHideDuration, UIAnimationProperty.Position, _orbCountContainer.localPosition, new Vector3(_orbCountContainer.localPosition.x, -Screen.height - _orbIcon.localPosition.y - _orbIcon.height * 2f, _orbCountContainer.localPosition.z), Easing.Linear.easeInOut, false);
			_orbCount.manager.StartCoroutine(_orbCountHideAnim.animate());
		}
	}

	/// <summary>
	/// Shows a header above and a footer below the ability text from PopupText and waits for that
	/// popup to end. It then fades and destroys both labels.
	/// </summary>
	private IEnumerator AbilityPopup(UIText font, string header, string ability, string footer)
	{
		UITextInstance headerLabel = BuildPopupText(font, header, 1.6f, new Vector3(0f, -210f, 5f));
		UITextInstance footerLabel = BuildPopupText(font, footer, 2.5f, new Vector3(0f, 110f, 5f));
		// Calls the public wrapper, so this yields on its Coroutine until the popup finishes.
		yield return PopupText(ability);
		headerLabel.alphaTo(0.5f, 0f, Easing.Linear.easeInOut).onComplete = delegate
		{
			headerLabel.destroy();
		};
		footerLabel.alphaTo(0.5f, 0f, Easing.Linear.easeInOut).onComplete = delegate
		{
			footerLabel.destroy();
		};
	}

	/// <summary>
	/// Hides the pause button and shows the text. After 3 seconds, a full-screen button starts
	/// accepting a dismiss tap. Taps while the time scale is 0 are ignored; otherwise the popup
	/// ends on a tap or after 10 seconds of game time. The pause button's earlier visibility is
	/// restored at the end.
	/// </summary>
	private IEnumerator PopupText(UIText font, string text, float scale = 4f)
	{
		bool previousPauseButtonVisible = PauseButtonVisible;
		PauseButtonVisible = false;
		UITextInstance popupLabel = BuildPopupText(font, text, scale, popupPosition);
		yield return new WaitForSeconds(3f);
		bool show = true;
		// Invisible full-screen button built from zero UV rects, used only to catch the dismiss
		// tap.
		UIButton dismissButton = new UIButton(kitManager, new Rect(0f, 0f, Screen.width, Screen.height), 10, UIUVRect.zero, UIUVRect.zero);
		dismissButton.onTouchUpInside += delegate(UIButton button)
		{
			if (Time.timeScale != 0f)
			{
				show = false;
			}
		};
		double endTime = Time.time + 10f;
		while (show && Time.time < endTime)
		{
			yield return null;
		}
		dismissButton.destroy();
		popupLabel.alphaTo(0.5f, 0f, Easing.Linear.easeInOut).onComplete = delegate
		{
			popupLabel.destroy();
		};
		PauseButtonVisible = previousPauseButtonVisible;
	}

	/// <summary>
	/// Same guarded hide as HideOrbCount, except it drops the container by one icon height instead
	/// of two.
	/// </summary>
	private IEnumerator HideBigOrbCounter()
	{
		int count = _bigOrbCounterUpdateCount;
		double hideTime = Time.realtimeSinceStartup + orbCountDisplayDuration;
		while (count == _bigOrbCounterUpdateCount && Time.realtimeSinceStartup < hideTime)
		{
			yield return null;
		}
		if (count == _bigOrbCounterUpdateCount)
		{
			_bigOrbCounterHideAnim = new UIAnimation(_bigOrbCounterContainer, orbCountHideDuration, UIAnimationProperty.Position, _bigOrbCounterContainer.localPosition, new Vector3(_bigOrbCounterContainer.localPosition.x, -Screen.height - _bigOrbIcon.localPosition.y - _bigOrbIcon.height, _bigOrbCounterContainer.localPosition.z), Easing.Linear.easeInOut, false);
			_bigOrbCount.manager.StartCoroutine(_bigOrbCounterHideAnim.animate());
		}
	}

	/// <summary>
	/// Fades the meter out attackMeterHideDelay seconds later, unless ShowAttackMeter ran in
	/// between and changed the count.
	/// </summary>
	private IEnumerator HideAttackMeter()
	{
		int count = _attackMeterShowCount;
		yield return new WaitForSeconds(attackMeterHideDelay);
		if (count == _attackMeterShowCount)
		{
			foreach (UISprite attackPillBackground in attackPillBackgrounds)
			{
				attackPillBackground.manager.StartCoroutine(new UIAnimation(attackPillBackground, attackMeterFadeOutDuration, UIAnimationProperty.Alpha, 1f, 0f, Easing.Linear.easeInOut, false).animate());
			}
			attackBar.manager.StartCoroutine(new UIAnimation(attackBar, attackMeterFadeOutDuration, UIAnimationProperty.Alpha, 1f, 0f, Easing.Linear.easeInOut, false).animate());
		}
	}

	/// <summary>
	/// Win-screen decoration. Twenty orbs at random sizes (0.7 to 2 times) and random spots within
	/// half the screen of centre fade in over a second, then each starts pulsing at a random rate.
	/// </summary>
	private IEnumerator GenerateOrbBackings()
	{
		float initialDelay = 1f;
		LinkedList<UISprite> orbSprites = new LinkedList<UISprite>();
		for (int i = 0; i < 20; i++)
		{
			UISprite orbSprite = kitManager.addSprite("orb.png", 0, 0, 10);
			float randomScale = UnityEngine.Random.Range(0.7f, 2f);
			orbSprite.setSize(orbSprite.width * PauseMenu.ScaleFactor * randomScale, orbSprite.height * PauseMenu.ScaleFactor * randomScale);
			orbSprite.positionFromCenter(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f), UIyAnchor.Center, UIxAnchor.Center);
			orbSprite.alphaFromTo(initialDelay, 0f, 1f, Easing.Linear.easeInOut);
			orbSprites.AddLast(orbSprite);
		}
		yield return new WaitForSeconds(initialDelay);
		foreach (UISprite orbSprite in orbSprites)
		{
			PauseMenu.PulseSprite(orbSprite, UnityEngine.Random.Range(0.3f, 1.25f), new Color(buttonPressScaleFactor, buttonPressScaleFactor, buttonPressScaleFactor, 0.1f));
		}
	}

	/// <summary>
	/// Sets the readonly vectors. The orb text lands at (0.4, -0.225), which is 0.125 from the orb
	/// icon in y.
	/// </summary>
	static PlatformMenu()
	{
		orbCountScaleUp = new Vector3(1.25f, 1.25f, 1.25f);
		orbCountScaleDown = new Vector3(0.8f, 0.8f, 0.8f);
		explodingPillScale = new Vector3(3f, 3f, 3f);
		popupPosition = new Vector3(0f, -150f, 5f);
		END_MENU_ORB_ICON_POSITION = new Vector2(0.4f, -0.35f);
		END_MENU_ORB_TEXT_POSITION = END_MENU_ORB_ICON_POSITION + new Vector2(0f, 0.125f);
		END_MENU_LEVEL_NAME_POSITION = new Vector2(0f, -0.25f);
		DEATH_MENU_TIP_POSITION = new Vector2(0f, -0.05f);
	}

	/// <summary>
	/// Loops a scale bounce on one sprite. Each run animates from pulseSize back to the scale
	/// captured at construction, and on completion it starts the next run while pulse is true.
	/// </summary>
	private class BouncingSprite
	{
		private UISprite sprite;

		private float duration;

		private Vector3 originalSize;

		private Vector3 pulseSize;

		private bool pulse;

		private UIAnimation animation;

		public BouncingSprite(UISprite sprite, float duration, Vector3 pulseSize)
		{
			this.sprite = sprite;
			this.duration = duration;
			this.pulseSize = pulseSize;
			originalSize = sprite.localScale;
		}

		public void Pulse()
		{
			pulse = true;
			InternalPulse();
		}

		/// <summary>
		/// Ends the loop. If a run is in progress, it is stopped and the original scale is
		/// restored.
		/// </summary>
		public void Stop()
		{
			pulse = false;
			if (animation != null && animation.running)
			{
				animation.stop();
				sprite.localScale = originalSize;
			}
		}

		private void InternalPulse()
		{
			if (pulse)
			{
				animation = new UIAnimation(sprite, duration, UIAnimationProperty.Scale, pulseSize, originalSize, Easing.Bounce.easeOut, false);
				animation.onComplete = InternalPulse;
				// Runs the animation on the sprite's own UIElement component.
				sprite.client.GetComponent<UIElement>().StartCoroutine(animation.animate());
			}
		}
	}
}
