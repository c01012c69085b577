using UnityEngine;
using System.Collections.Generic;
using RenteNor;

/// <summary>
/// The top menu, shown when the menu scene starts: story levels, infinite space and the shop. A
/// requested menu opens instead, once.
/// </summary>
public class ModeSelect : MenuBase {
	/// <summary>
	/// The menu to open next time the top menu loads, or null for the top menu itself.
	/// </summary>
	public static System.Type requestedMode;

	public string configName = "ModeSelect";

	private readonly List<UISprite> buttons = new List<UISprite>();

	protected void Start() {
		Load();
	}

	public override void Load() {
		if(requestedMode != null) {
			MenuBase requested = (MenuBase)FindObjectOfType(requestedMode);
			requestedMode = null;
			if(requested != null && requested != this) {
				GoToMenu(requested);
				return;
			}
		}
		if(cameraTarget != null) Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();

		buttons.Add(AttatchAnimations(BuildButton(_manager, "mode_story.png", UIxAnchor.Center, UIyAnchor.Center, -0.3f, 0f), () => Leave(FindObjectOfType(typeof(LevelSelectMenu)) as MenuBase)));
		buttons.Add(AttatchAnimations(BuildButton(_manager, "mode_infinite.png", UIxAnchor.Center, UIyAnchor.Center, 0f, 0f), () => {
			// Infinite space opens once level S-1 has granted it, or once it is bought.
			if(GameProgress.instance.IsPurchaseOrSuperStored("InfiniteSpaceModeFreemium") || GameProgress.instance.IsPurchaseStored("InfiniteSpaceMode")) {
				Leave(FindObjectOfType(typeof(InfiniteSpaceMenu)) as MenuBase);
			}
			else {
				UserDialog.ShowDialog("Infinite Space", "Finish level S-1 to fly in infinite space.", "Ok");
			}
		}));
		buttons.Add(AttatchAnimations(BuildButton(_manager, "mode_crowmart.png", UIxAnchor.Center, UIyAnchor.Center, 0.3f, 0f), () => Leave(_crowmartMenu)));
		state = ShowState.Primary;
	}

	void Leave(MenuBase target) {
		foreach(UISprite button in buttons) button.destroy();
		buttons.Clear();
		GoToMenu(target);
	}

	protected override void GoBack() {
		if(state == ShowState.Primary) Application.Quit();
	}
}
