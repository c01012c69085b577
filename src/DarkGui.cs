using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A full-screen dimming backdrop behind a menu's page; ClearSprites removes what was added.
/// </summary>
public class DarkGui {
	private readonly UIToolkit manager;
	private readonly List<UISprite> sprites = new List<UISprite>();

	public DarkGui(UIToolkit manager) {
		this.manager = manager;
	}

	public void AddBackground(int depth, float alpha, string spriteName) {
		UISprite background = manager.addSprite(spriteName, 0, 0, depth);
		background.setSize(Screen.width, Screen.height);
		background.positionCenter();
		Color c = background.color;
		c.a = alpha;
		background.color = c;
		sprites.Add(background);
	}

	public void ClearSprites() {
		foreach(UISprite sprite in sprites) sprite.destroy();
		sprites.Clear();
	}
}
