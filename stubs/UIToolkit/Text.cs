// Stand-in for UIToolkit's bitmap text: UIText (a font on a toolkit) and UITextInstance. Glyphs
// are blank placeholders 16 x 32 pixels at scale 1; lines wrap at lineWrapWidth when asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UITextAlignMode { Left, Center, Right }
public enum UITextVerticalAlignMode { Top, Middle, Bottom }
public enum UITextLineWrapMode { None, AlwaysHyphenate, MinimumLength }

public class UIText
{
	public const float GlyphWidth = 16f, GlyphHeight = 32f;
	readonly UIToolkit manager;
	public string fontName { get; private set; }
	public UITextLineWrapMode wrapMode = UITextLineWrapMode.None;
	public float lineWrapWidth;

	public UIText(string fontFilename, string textureFilename) : this(UI.firstToolkit, fontFilename, textureFilename) { }
	/// <summary>
	/// Neither file is read here: fontFilename is kept only as fontName and textureFilename is
	/// ignored, whereas UIToolkit's UIText loads the font's glyph data, so in this stub every glyph
	/// measures GlyphWidth by GlyphHeight times the scale.
	/// </summary>
	public UIText(UIToolkit manager, string fontFilename, string textureFilename)
	{
		this.manager = manager;
		fontName = fontFilename;
	}

	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale) { return addTextInstance(text, xPos, yPos, scale, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top); }
	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale, int depth) { return addTextInstance(text, xPos, yPos, scale, depth, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top); }
	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale, int depth, Color color) { return addTextInstance(text, xPos, yPos, scale, depth, color, UITextAlignMode.Left, UITextVerticalAlignMode.Top); }
	public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale, int depth, Color color, UITextAlignMode alignMode, UITextVerticalAlignMode verticalAlignMode)
	{
		var t = new UITextInstance(this, manager, text, scale, depth, color, alignMode, verticalAlignMode);
		t.localPosition = new Vector3(xPos, -yPos, depth);
		return t;
	}

	/// <summary>The lines the text is set in, wrapped at lineWrapWidth unless wrapping is off.</summary>
	internal List<string> Lines(string text, float scale)
	{
		var lines = new List<string>();
		foreach (var raw in (text ?? "").Split('\n')) {
			if (wrapMode == UITextLineWrapMode.None || lineWrapWidth <= 0f) { lines.Add(raw); continue; }
			int perLine = Math.Max(1, (int)(lineWrapWidth / (GlyphWidth * scale)));
			string line = "";
			foreach (var word in raw.Split(' ')) {
				var next = line.Length == 0 ? word : line + " " + word;
				if (next.Length > perLine && line.Length > 0) { lines.Add(line); line = word; }
				else line = next;
			}
			lines.Add(line);
		}
		return lines;
	}
}

public class UITextInstance : UIObject
{
	readonly UIText font;
	public UIToolkit manager { get; private set; }
	string content;
	public float textScale;
	public int depth;
	public UITextAlignMode alignMode;
	public UITextVerticalAlignMode verticalAlignMode;

	internal UITextInstance(UIText font, UIToolkit manager, string text, float scale, int depth, Color color, UITextAlignMode align, UITextVerticalAlignMode vertical)
	{
		this.font = font;
		this.manager = manager;
		content = text;
		textScale = scale;
		this.depth = depth;
		alignMode = align;
		verticalAlignMode = vertical;
		this.color = color;
		if (manager != null) { manager.register(this); client.transform.parent = manager.transform; }
	}

	public string text { get { return content; } set { content = value ?? ""; } }

	public override float width
	{
		get { return font.Lines(content, textScale).Max(l => l.Length) * UIText.GlyphWidth * textScale * Math.Abs(client.transform.lossyScale.x); }
	}
	public override float height
	{
		get { return font.Lines(content, textScale).Count * UIText.GlyphHeight * textScale * Math.Abs(client.transform.lossyScale.y); }
	}

	/// <summary>The alignment sets where the origin sits: a centred text is placed by its centre.</summary>
	public override Vector2 originOffset
	{
		get
		{
			var s = client.transform.lossyScale;
			float w = width / Math.Max(1e-5f, Math.Abs(s.x)), h = height / Math.Max(1e-5f, Math.Abs(s.y));
			return new Vector2(alignMode == UITextAlignMode.Left ? 0 : alignMode == UITextAlignMode.Center ? w / 2 : w,
				verticalAlignMode == UITextVerticalAlignMode.Top ? 0 : verticalAlignMode == UITextVerticalAlignMode.Middle ? h / 2 : h);
		}
	}

	public override void destroy()
	{
		if (manager != null) manager.removeElement(this);
		base.destroy();
	}
}
