using UnityEngine;
using System.Collections;

/// <summary>
/// The base of the main menu screens. All menus live in one scene, each with its own toolkit on
/// its object and a camera target; the shared toolkit (back button, fonts, backings) is the UI's
/// first. A menu's Load moves the camera to it, builds its sprites and ends in the Primary state;
/// GoToMenu leaves it for another. The back key calls GoBack.
/// </summary>
public abstract class MenuBase : MonoBehaviour {
	protected enum ShowState {
		Hidden,
		Primary
	}

	/// <summary>
	/// The screen size the menus are laid out for.
	/// </summary>
	public const float baseScreenWidth = 960f;
	public const float baseScreenHeight = 640f;

	public static float WidthRatio = 1f;
	public static float HeightRatio = 1f;

	protected const string font1Name = "font1";
	protected const string font1Tex = "font1.png";
	protected const string font3Name = "font3";
	protected const string font3Tex = "font3.png";

	protected static ModeSelect _modeSelect;
	protected static CrowmartMenu _crowmartMenu;
	protected static GenericSoundScript _menuSound;

	public Transform cameraTarget;

	protected UIToolkit _manager;
	protected UIToolkit _commonManager;
	protected DarkGui _darkGui;
	protected ShowState state = ShowState.Hidden;
	protected bool inputAllowed = true;
	protected float buttonTapScale = 1.2f;
	protected UIEdgeOffsets buttonTouchOffsets = new UIEdgeOffsets(10);
	protected float _bottomOffset = 0.1f;
	protected float _bottomExtraOffset = 0.05f;
	protected float _rowHoriOffset2 = 0.36f;

	/// <summary>
	/// The whole menu scaled to fit the screen, keeping its proportions.
	/// </summary>
	protected static float ScaleFactorToFit {
		get { return Mathf.Min(WidthRatio, HeightRatio); }
	}

	protected virtual void Awake() {
		_manager = GetComponent<UIToolkit>();
		_commonManager = UI.firstToolkit;
		if(_commonManager != null) _darkGui = new DarkGui(_commonManager);
		if(this is ModeSelect) _modeSelect = (ModeSelect)this;
		if(this is CrowmartMenu) _crowmartMenu = (CrowmartMenu)this;
		if(_menuSound == null) _menuSound = (GenericSoundScript)FindObjectOfType(typeof(GenericSoundScript));
	}

	private static int menuChangeFrame = -1;

	/// <summary>
	/// The back key goes back, but not in the frame a menu was changed, so the menu it returns to
	/// does not go back as well.
	/// </summary>
	protected virtual void Update() {
		if(Input.GetKeyDown(KeyCode.Escape) && menuChangeFrame != Time.frameCount) GoBack();
	}

	public abstract void Load();

	protected abstract void GoBack();

	/// <summary>
	/// Leaves this menu, which the caller has cleaned up, for the target.
	/// </summary>
	protected void GoToMenu(MenuBase target) {
		state = ShowState.Hidden;
		menuChangeFrame = Time.frameCount;
		target.Load();
	}

	/// <summary>
	/// A button scaled to fit, placed by its anchor at x and y, fractions of the screen from its
	/// centre.
	/// </summary>
	protected UIButton BuildButton(UIToolkit manager, string sprite, UIxAnchor xAnchor = UIxAnchor.Center, UIyAnchor yAnchor = UIyAnchor.Center, float x = 0f, float y = 0f, int depth = 0) {
		UIButton button = UIButton.create(manager, sprite, sprite, 0, 0, depth);
		button.setSize(button.width * ScaleFactorToFit, button.height * ScaleFactorToFit);
		button.positionFromCenter(y, x, yAnchor, xAnchor);
		return button;
	}

	protected UISprite BuildSprite(UIToolkit manager, string sprite, UIxAnchor xAnchor, UIyAnchor yAnchor, float x = 0f, float y = 0f, int depth = 0) {
		UISprite result = manager.addSprite(sprite, 0, 0, depth);
		result.setSize(result.width * ScaleFactorToFit, result.height * ScaleFactorToFit);
		result.positionFromCenter(y, x, yAnchor, xAnchor);
		return result;
	}

	/// <summary>
	/// The press grows the button; a tap plays the click and runs onPress, after delay seconds if
	/// one is given.
	/// </summary>
	protected UIButton AttatchAnimations(UIButton button, System.Action onPress, float delay = 0f) {
		button.onTouchDown += (UIButton sender) => sender.scaleTo(0.1f, new Vector3(buttonTapScale, buttonTapScale, 1f), Easing.Linear.easeOut);
		button.onTouchUpInside += (UIButton sender) => {
			if(delay > 0f) StartCoroutine(Delayed(sender, onPress, delay));
			else ButtonAction(sender, onPress);
		};
		return button;
	}

	IEnumerator Delayed(UIButton button, System.Action action, float delay) {
		yield return new WaitForSeconds(delay);
		ButtonAction(button, action);
	}

	/// <summary>
	/// The tap's bounce back and click, then the action, while input is allowed.
	/// </summary>
	protected void ButtonAction(UIButton button, System.Action action) {
		if(!inputAllowed) return;
		button.scaleTo(0.1f, Vector3.one, Easing.Bounce.easeOut);
		if(_menuSound != null) _menuSound.PlayGenericSound("Click");
		action();
	}

	/// <summary>
	/// A bottom-left button on the shared toolkit that goes back.
	/// </summary>
	protected UIButton CreateBackButton(UIToolkit manager, string sprite) {
		UIButton button = UIButton.create(manager, sprite, sprite, 0, 0, -2);
		ScaleToFit(button);
		button.pixelsFromBottomLeft(Mathf.RoundToInt(10f * ScaleFactorToFit), Mathf.RoundToInt(10f * ScaleFactorToFit));
		return AttatchAnimations(button, GoBack);
	}

	protected static void ScaleToFit(UISprite sprite) {
		sprite.setSize(sprite.width * ScaleFactorToFit, sprite.height * ScaleFactorToFit);
	}
}
