using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A modal popup drawn with UIToolkit above everything else: a title, a message, the cancel button
/// and one button for each action that is not null. A tap on any button closes the popup, then
/// runs that button's action; taps elsewhere are swallowed.
/// </summary>
public static class UserDialog {
	private const string fontName = "font1";
	private const string fontTexture = "font1.png";
	private const int dialogRenderQueue = 5000;

	private static GameObject current;

	public static void ShowDialog(string title, string message, string cancelLabel, params DialogAction[] actions) {
		Close();
		var buttons = new List<DialogAction>();
		buttons.Add(new DialogAction(cancelLabel, null));
		if(actions != null) {
			foreach(var action in actions) {
				if(action != null) buttons.Add(action);
			}
		}
		Debug.Log(string.Format("[dialog] {0}: {1} [{2}]", title, message, string.Join("] [", buttons.ConvertAll(b => b.Label).ToArray())));

		if(UI.instance == null) new GameObject("UI").AddComponent<UI>();
		current = new GameObject("UserDialog");
		current.transform.parent = UI.instance.transform;
		UIToolkit kit = current.AddComponent<UIToolkit>();
		kit.texturePackerConfigName = "Dialog";
		kit.material.renderQueue = dialogRenderQueue;
		kit.loadTextureAndPrepareForUse();

		// Covers the screen so taps outside the popup reach nothing beneath it.
		new UIButton(kit, new Rect(0, 0, Screen.width, Screen.height), 10, UIUVRect.zero, UIUVRect.zero);

		UISprite background = kit.addSprite("dialog_background.png", 0, 0, 5);
		background.setSize(Screen.width * 0.6f, Screen.height * 0.6f);
		background.positionCenter();

		UIText font = new UIText(kit, fontName, fontTexture);
		font.wrapMode = UITextLineWrapMode.MinimumLength;
		font.lineWrapWidth = background.width - 40f;
		UITextInstance titleText = font.addTextInstance(title, 0, 0, 1f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
		titleText.parentUIObject = background;
		titleText.pixelsFromTop(20);
		UITextInstance messageText = font.addTextInstance(message, 0, 0, 0.75f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		messageText.parentUIObject = background;
		messageText.positionCenter();

		float slot = background.width / buttons.Count;
		for(int i = 0; i < buttons.Count; i++) {
			DialogAction entry = buttons[i];
			UIButton button = UIButton.create(kit, "dialog_button.png", "dialog_button_down.png", 0, 0, 2);
			button.parentUIObject = background;
			button.pixelsFromBottomLeft(20, Mathf.RoundToInt(slot * i + (slot - button.width) / 2f));
			UITextInstance label = font.addTextInstance(entry.Label, 0, 0, 0.6f, 1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			label.parentUIObject = button;
			label.positionCenter();
			button.onTouchUpInside += (UIButton sender) => {
				Close();
				if(entry.Action != null) entry.Action();
			};
		}
	}

	public static void Close() {
		if(current != null) Object.Destroy(current);
		current = null;
	}
}
