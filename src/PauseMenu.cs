using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The in-level HUD's base, on the object tagged "Level": hearts that follow the player's health,
/// pause and play (time stops while paused), the music and vibrate settings, the letterbox, the
/// shared builders of the HUDs and their end screens, and the public starts of the win, lose and
/// tip screens. Pixel positions are authored for a 640 pixel tall screen and scaled by ScaleFactor.
/// </summary>
[RequireComponent(typeof(GenericSoundScript))]
public abstract class PauseMenu : MonoBehaviour {
	protected static readonly Color WIN_MENU_GREY = new Color(0.35f, 0.35f, 0.35f, 1f);
	protected static readonly Color DEATH_MENU_GREY = new Color(0.2f, 0.2f, 0.2f, 1f);
	/// <summary>
	/// How far a pulsing end-screen button grows.
	/// </summary>
	protected static readonly Vector3 PULSE_SECONDARY = new Vector3(1.15f, 1.15f, 1f);
	/// <summary>
	/// Where the end screens' edge gradients sit, as a fraction of the screen from their edge.
	/// </summary>
	protected const float END_GRADIENT_OFFSET = 0f;
	protected const string ORB_CURRENCY_SPRITE_NAME = "orb_icon.png";
	protected const float slideInDuration = 0.25f;
	private const string letterBoxSprite = "filler.png";
	private const float letterBoxHeight = 0.12f;

	private static float scaleFactor = 1f;

	public static float ScaleFactor {
		get { return scaleFactor; }
		set { scaleFactor = value; }
	}

	/// <summary>
	/// The HUD's toolkit, ready before Start.
	/// </summary>
	protected static UIToolkit GetManager {
		get { return UI.firstToolkit; }
	}

	protected UIToolkit kitManager;
	protected GenericSoundScript sound;
	protected int startingOrbCount;
	protected int tipCount;
	protected List<UISprite> hearts;
	protected float buttonPressScaleFactor = 1f;

	private bool pauseButtonVisible = true;
	private bool ended;
	private Coroutine pausing;
	private UISprite letterBoxTop;
	private UISprite letterBoxBottom;

	public bool PauseButtonVisible {
		get { return pauseButtonVisible; }
		set {
			pauseButtonVisible = value;
			PauseButtonVisibility = value;
		}
	}

	protected abstract bool GameMenuVisibility { set; }
	protected abstract bool MenuVisibility { set; }
	protected abstract bool PauseButtonVisibility { set; }
	protected abstract void ShowPauseMenu();
	protected abstract void HidePauseMenu();
	protected abstract void ShowControls();
	protected abstract void HideControls();
	protected abstract void UpdateMusicButton();
	protected abstract void AddHeart();
	protected abstract void RemoveHeart();
	protected abstract IEnumerator ShowWinMenu();
	protected abstract IEnumerator ShowLoseMenu();
	protected abstract IEnumerator Tip(string text, float duration);
	protected abstract void PositionFacecam();

	protected virtual void UpdateVibrateButton() {
	}

	protected virtual void Awake() {
		sound = GetComponent<GenericSoundScript>();
		hearts = new List<UISprite>();
	}

	protected virtual void Start() {
		kitManager = GetManager;
		startingOrbCount = GameProgress.instance.orbsCollected;
		letterBoxTop = BuildLetterBoxBar();
		letterBoxBottom = BuildLetterBoxBar();
		if(UserPrefs.String["Everyplay"] != "Off" && Everyplay.IsSupported()) {
			PositionFacecam();
		}
	}

	//**********************************************************************************
	// the public starts of the end and tip screens
	//**********************************************************************************

	/// <summary>
	/// Shows the win screen, once; later calls and a lose after it do nothing.
	/// </summary>
	public Coroutine Win() {
		return End(ShowWinMenu());
	}

	public Coroutine Lose() {
		return End(ShowLoseMenu());
	}

	Coroutine End(IEnumerator screen) {
		if(ended) return null;
		ended = true;
		if(pausing != null) StopCoroutine(pausing);
		Time.timeScale = 1f;
		MenuVisibility = false;
		return StartCoroutine(screen);
	}

	public Coroutine ShowTip(string text, float duration) {
		return StartCoroutine(Tip(text, duration));
	}

	//**********************************************************************************
	// pause, settings and level loading
	//**********************************************************************************

	/// <summary>
	/// Shows the pause menu; time stops once its slide, which a HUD may run on game time, has run.
	/// </summary>
	public void PauseGame() {
		if(ended) return;
		MenuVisibility = true;
		ShowPauseMenu();
		pausing = StartCoroutine(StopTimeAfterSlide());
	}

	IEnumerator StopTimeAfterSlide() {
		yield return new WaitForSeconds(slideInDuration);
		Time.timeScale = 0f;
	}

	public void UnpauseGame() {
		if(pausing != null) StopCoroutine(pausing);
		Time.timeScale = 1f;
		MenuVisibility = false;
		HideControls();
		HidePauseMenu();
	}

	public void LoadMainMenu() {
		Time.timeScale = 1f;
		Loading.Load();
	}

	public void ReloadLevel() {
		Time.timeScale = 1f;
		LevelManager.instance.LoadLevel(Application.loadedLevelName);
	}

	public static void LoadNextLevel() {
		Time.timeScale = 1f;
		PurchaseUtil.LoadNextGateOrLevel();
	}

	/// <summary>
	/// Turns the Music setting over and starts or stops the level's music with it.
	/// </summary>
	public void ToggleMusic() {
		bool on = !UserPrefs.Boolean["Music"];
		UserPrefs.Boolean["Music"] = on;
		GameObject musicObject = GameObject.Find("MusicHandler");
		MusicHandler music = musicObject == null ? null : musicObject.GetComponent<MusicHandler>();
		if(music != null) {
			if(on) music.Play();
			else music.Stop();
		}
		UpdateMusicButton();
	}

	public void ToggleVibrate() {
		UserPrefs.Boolean["Rumble"] = !UserPrefs.Boolean["Rumble"];
		UpdateVibrateButton();
	}

	/// <summary>
	/// Whether the device can vibrate: phones can.
	/// </summary>
	protected bool GetVibrateButtonFunction() {
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	//**********************************************************************************
	// hearts
	//**********************************************************************************

	/// <summary>
	/// Adds hearts for a positive change and takes them away for a negative one.
	/// </summary>
	protected void ChangeHearts(int delta) {
		for(int i = 0; i < delta; i++) AddHeart();
		for(int i = 0; i > delta; i--) RemoveHeart();
	}

	/// <summary>
	/// A heart in the row under parent: top and left are its offsets, each heart spacing further
	/// right.
	/// </summary>
	protected void AddHeart(UIToolkit manager, string spriteName, UIObject parent, int spacing, int top, int left) {
		UISprite heart = manager.addSprite(spriteName, 0, 0, 1);
		heart.setSize(heart.width * ScaleFactor, heart.height * ScaleFactor);
		heart.parentUIObject = parent;
		heart.pixelsFromTopLeft(Mathf.RoundToInt(top * ScaleFactor), Mathf.RoundToInt((left + spacing * hearts.Count) * ScaleFactor));
		hearts.Add(heart);
	}

	/// <summary>
	/// The last heart turns into the lost one and fades away.
	/// </summary>
	protected void RemoveHeart(string lostSpriteName) {
		if(hearts.Count == 0) return;
		UISprite heart = hearts[hearts.Count - 1];
		hearts.RemoveAt(hearts.Count - 1);
		heart.setSpriteImage(lostSpriteName);
		heart.setSize(heart.width * ScaleFactor, heart.height * ScaleFactor);
		heart.alphaTo(0.5f, 0f, Easing.Linear.easeIn).onComplete = heart.destroy;
	}

	//**********************************************************************************
	// letterbox
	//**********************************************************************************

	UISprite BuildLetterBoxBar() {
		UISprite bar = kitManager.addSprite(letterBoxSprite, 0, 0, -10);
		bar.setSize(Screen.width, Screen.height * letterBoxHeight);
		bar.color = Color.black;
		bar.hidden = true;
		return bar;
	}

	/// <summary>
	/// Black bars slide in over the top and bottom of the screen, and the game's own HUD hides.
	/// </summary>
	public void LetterBox() {
		GameMenuVisibility = false;
		float h = letterBoxTop.height;
		letterBoxTop.hidden = letterBoxBottom.hidden = false;
		letterBoxTop.color = letterBoxBottom.color = Color.black;
		letterBoxTop.positionFromTo(slideInDuration, new Vector3(0f, h, 0f), Vector3.zero, Easing.Linear.easeOut);
		letterBoxBottom.positionFromTo(slideInDuration, new Vector3(0f, -Screen.height, 0f), new Vector3(0f, -Screen.height + h, 0f), Easing.Linear.easeOut);
	}

	/// <summary>
	/// The bars slide back out and the HUD returns.
	/// </summary>
	public void UnLetterBox() {
		GameMenuVisibility = true;
		float h = letterBoxTop.height;
		letterBoxTop.positionTo(slideInDuration, new Vector3(0f, h, 0f), Easing.Linear.easeIn).onComplete = () => letterBoxTop.hidden = true;
		letterBoxBottom.positionTo(slideInDuration, new Vector3(0f, -Screen.height, 0f), Easing.Linear.easeIn).onComplete = () => letterBoxBottom.hidden = true;
	}

	public void FadeLetterBox(float duration) {
		foreach(UISprite bar in new[] { letterBoxTop, letterBoxBottom }) {
			UISprite faded = bar;
			if(faded.hidden) continue;
			faded.alphaTo(duration, 0f, Easing.Linear.easeInOut).onComplete = () => faded.hidden = true;
		}
	}

	//**********************************************************************************
	// builders
	//**********************************************************************************

	/// <summary>
	/// Places an element by its centre at x pixels from the parent's right edge (x is negative) and
	/// y pixels from its top, scaled.
	/// </summary>
	static void PlaceInParent(UIObject element, UIObject parent, int x, int y) {
		element.parentUIObject = parent;
		element.pixelsFromTopRight(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor), UIyAnchor.Center, UIxAnchor.Center);
	}

	protected UIButton BuildMenuButton(string spriteName, UIObject parent, int x, int y, UIEdgeOffsets touchOffsets, Action onPress, float scale = 1f) {
		UIButton button = UIButton.create(kitManager, spriteName, spriteName, 0, 0, 1);
		button.setSize(button.width * ScaleFactor * scale, button.height * ScaleFactor * scale);
		button.normalTouchOffsets = touchOffsets;
		button.highlightedTouchOffsets = touchOffsets;
		PlaceInParent(button, parent, x, y);
		BuildPressActions(button, sound, onPress);
		return button;
	}

	protected UISprite BuildMenuSprite(string spriteName, UIObject parent, int x, int y, int depth = 0) {
		UISprite sprite = kitManager.addSprite(spriteName, 0, 0, depth);
		sprite.setSize(sprite.width * ScaleFactor, sprite.height * ScaleFactor);
		sprite.parentUIObject = parent;
		sprite.pixelsFromCenter(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
		return sprite;
	}

	protected static UITextInstance BuildMenuLabel(UIText font, string text, UIObject parent, int x, int y, float scale) {
		UITextInstance label = font.addTextInstance(text, 0, 0, scale * ScaleFactor, 0, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		PlaceInParent(label, parent, x, y);
		return label;
	}

	/// <summary>
	/// A press grows the button and clicks; a tap runs onPress.
	/// </summary>
	protected static void BuildPressActions(UIButton button, GenericSoundScript sound, Action onPress) {
		button.onTouchDown += (UIButton sender) => {
			sender.scaleTo(0.1f, new Vector3(1.1f, 1.1f, 1f), Easing.Linear.easeOut);
			if(sound != null) sound.PlayGenericSound("Click");
		};
		button.onTouchUp += (UIButton sender) => sender.scaleTo(0.1f, Vector3.one, Easing.Linear.easeOut);
		button.onTouchUpInside += (UIButton sender) => onPress();
	}

	/// <summary>
	/// Moves the origin to the centre, keeping the element where it is on screen.
	/// </summary>
	public static void ActuallyCenterize(UISprite sprite) {
		Vector3 before = sprite.position;
		float w = sprite.width, h = sprite.height;
		bool wasCentered = sprite.gameObjectOriginInCenter;
		sprite.centerize();
		if(wasCentered) return;
		sprite.position = new Vector3(before.x + w / 2f, before.y - h / 2f, before.z);
	}

	/// <summary>
	/// The level's name fades in at the middle of the screen, stays, and fades out.
	/// </summary>
	protected static IEnumerator ShowLevelName(UIText font, float scale) {
		string levelName = LevelManager.instance.Contains(Application.loadedLevelName) ? LevelManager.instance[Application.loadedLevelName].FriendlyNameOrName : Application.loadedLevelName;
		UITextInstance label = font.addTextInstance(levelName, 0, 0, scale * ScaleFactor * 2f, 0, new Color(1f, 1f, 1f, 0f), UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(-0.2f, 0f);
		yield return UI.instance.StartCoroutine(label.alphaTo(0.5f, 1f, Easing.Linear.easeIn).runningChain());
		yield return new WaitForSeconds(1.5f);
		yield return UI.instance.StartCoroutine(label.alphaTo(0.5f, 0f, Easing.Linear.easeOut).runningChain());
		label.destroy();
	}

	protected static UISprite BuildEndOrbIcon(UIToolkit manager, float x, float y) {
		UISprite icon = manager.addSprite(ORB_CURRENCY_SPRITE_NAME, 0, 0, 2);
		icon.setSize(icon.width * ScaleFactor, icon.height * ScaleFactor);
		icon.positionFromCenter(y, x);
		return icon;
	}

	protected static UISprite BuildWinScreenPoint(UIToolkit manager, string spriteName, float x, float y) {
		UISprite point = manager.addSprite(spriteName, 0, 0, 1);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.positionFromCenter(y, x);
		ActuallyCenterize(point);
		return point;
	}

	protected static UISprite BuildWinScreenPoint(UIToolkit manager, UISprite parent, string spriteName, int x, int y, int depth) {
		UISprite point = manager.addSprite(spriteName, 0, 0, depth);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.parentUIObject = parent;
		point.pixelsFromCenter(Mathf.RoundToInt(y * ScaleFactor), Mathf.RoundToInt(x * ScaleFactor));
		return point;
	}

	/// <summary>
	/// A collected point on the win screen: a tap on it plays its sound.
	/// </summary>
	protected UIButton BuildWinScreenPoint(string spriteName, float x, float y, string sfx) {
		UIButton point = UIButton.create(kitManager, spriteName, spriteName, 0, 0, 1);
		point.setSize(point.width * ScaleFactor, point.height * ScaleFactor);
		point.positionFromCenter(y, x);
		ActuallyCenterize(point);
		point.onTouchUpInside += (UIButton sender) => sound.PlayGenericSound(sfx);
		return point;
	}

	/// <summary>
	/// Flashes the sprite to the colour and back over the duration.
	/// </summary>
	protected static void PulseSprite(UISprite sprite, float duration, Color color) {
		Color before = sprite.color;
		sprite.color = color;
		UI.instance.StartCoroutine(Restore(sprite, duration, before));
	}

	static IEnumerator Restore(UISprite sprite, float duration, Color color) {
		yield return new WaitForSeconds(duration);
		sprite.color = color;
	}

	/// <summary>
	/// An end-screen button, centred, ready to tap.
	/// </summary>
	protected UIButton BuildEndMenuButton(string spriteName, Action onPress) {
		UIButton button = UIButton.create(kitManager, spriteName, spriteName, 0, 0, 1);
		button.setSize(button.width * ScaleFactor, button.height * ScaleFactor);
		BuildPressActions(button, sound, onPress);
		return button;
	}

	/// <summary>
	/// An end-screen button added to the container and disabled; the caller enables it once it has
	/// bounced in.
	/// </summary>
	protected UIButton BuildEndMenuButton(string spriteName, UIAbstractContainer container, Action onPress) {
		UIButton button = BuildEndMenuButton(spriteName, onPress);
		container.addChild(button);
		button.disabled = true;
		return button;
	}

	/// <summary>
	/// The video-sharing button; the SDK reports itself unsupported, so callers build it only when
	/// it is supported. It shows the share icon and caption.
	/// </summary>
	protected EndMenuComplexButton BuildEndEveryplayButton(float x, float y, Color tint, UIText font, float fontScale, UITextInstance orbLabel) {
		return BuildEndMenuComplexButton(x, y, tint, "everyplay.png", font, fontScale, "Share", () => Everyplay.PlayLastRecording());
	}

	/// <summary>
	/// A backing with an icon and a caption under it, such as an offer priced in orbs.
	/// </summary>
	protected EndMenuComplexButton BuildEndMenuComplexButton(float x, float y, Color tint, string iconName, UIText font, float fontScale, string caption, Action onPress) {
		var result = new EndMenuComplexButton();
		result.backing = UIButton.create(kitManager, "end_button_backing.png", "end_button_backing.png", 0, 0, 2);
		result.backing.setSize(result.backing.width * ScaleFactor, result.backing.height * ScaleFactor);
		result.backing.positionFromCenter(y, x);
		BuildPressActions(result.backing, sound, onPress);
		result.icon = kitManager.addSprite(iconName, 0, 0, 1);
		result.icon.setSize(result.icon.width * ScaleFactor, result.icon.height * ScaleFactor);
		result.icon.parentUIObject = result.backing;
		result.icon.positionCenter();
		result.caption = font.addTextInstance(caption, 0, 0, fontScale * ScaleFactor * 3f, 0, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		result.caption.parentUIObject = result.backing;
		result.caption.positionFromBottom(0.1f);
		result.Color = tint;
		return result;
	}

	/// <summary>
	/// Cross-fades from one sprite to the other, after a wait.
	/// </summary>
	protected IEnumerator AnimateFadeTo(UISprite from, UISprite to, float delay, float duration) {
		yield return new WaitForSeconds(delay);
		from.alphaTo(duration, 0f, Easing.Linear.easeInOut);
		yield return StartCoroutine(to.alphaTo(duration, 1f, Easing.Linear.easeInOut).runningChain());
	}

	/// <summary>
	/// Counts the orb label up or down from what it shows to the orbs held now.
	/// </summary>
	protected IEnumerator AnimateEndMenuOrbChange(UIText font, UITextInstance orbLabel) {
		int shown;
		if(!int.TryParse(orbLabel.text, out shown)) shown = startingOrbCount;
		int target = GameProgress.instance.orbsCollected;
		float duration = 1f;
		for(float t = 0f; t < duration; t += Time.deltaTime) {
			orbLabel.text = Mathf.RoundToInt(Mathf.Lerp(shown, target, t / duration)).ToString();
			yield return null;
		}
		orbLabel.text = target.ToString();
	}

	/// <summary>
	/// An icon on a backing that is a button.
	/// </summary>
	public class EndMenuIconButton {
		public UIButton backing;
		public UISprite icon;

		public static EndMenuIconButton Create(UIToolkit manager, string iconName, float iconScale, Color tint, GenericSoundScript sound, Action onPress) {
			var result = new EndMenuIconButton();
			result.backing = UIButton.create(manager, "end_button_backing.png", "end_button_backing.png", 0, 0, 2);
			result.backing.setSize(result.backing.width * ScaleFactor, result.backing.height * ScaleFactor);
			result.backing.color = tint;
			BuildPressActions(result.backing, sound, onPress);
			result.icon = manager.addSprite(iconName, 0, 0, 1);
			result.icon.setSize(result.icon.width * ScaleFactor * iconScale, result.icon.height * ScaleFactor * iconScale);
			result.icon.parentUIObject = result.backing;
			result.icon.positionCenter();
			return result;
		}
	}

	/// <summary>
	/// A backing button with an icon and a caption, tinted together.
	/// </summary>
	public class EndMenuComplexButton {
		public UIButton backing;
		public UISprite icon;
		public UITextInstance caption;

		public IEnumerable<UISprite> Sprites {
			get { return new UISprite[] { backing, icon }; }
		}

		public Color Color {
			set {
				backing.color = value;
				icon.color = value;
				caption.color = value;
			}
		}
	}
}
