// Stand-in for the UIToolkit UI library: UI, UIToolkit, UIElement, UIObject, UISprite,
// UITouchableSprite and UIButton. Nothing is drawn: each element is a GameObject under UI whose
// transform keeps its position in pixels (x right, y up, so screen centre is (W/2, -H/2)), scale
// and rotation. Missing art is a blank placeholder: every image is 64 x 64 pixels unless the
// host gives its size in UIToolkit.imageSizes. UI routes Input touches to the touchables.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UIxAnchor { Left, Right, Center, LeftMargin }
public enum UIyAnchor { Top, Bottom, Center, TopMargin }

public struct UIEdgeOffsets
{
	public int top, left, bottom, right;
	public UIEdgeOffsets(int all) { top = left = bottom = right = all; }
	public UIEdgeOffsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public struct UIEdgeInsets
{
	public int top, left, bottom, right;
	public UIEdgeInsets(int all) { top = left = bottom = right = all; }
	public UIEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}


public struct UIUVRect
{
	public Vector2 lowerLeftUV, uvDimensions;
	public static UIUVRect zero { get { return new UIUVRect(); } }
	public bool Equals(UIUVRect o) { return lowerLeftUV == o.lowerLeftUV && uvDimensions == o.uvDimensions; }
	public static bool operator ==(UIUVRect a, UIUVRect b) { return a.Equals(b); }
	public static bool operator !=(UIUVRect a, UIUVRect b) { return !a.Equals(b); }
	public override bool Equals(object o) { return o is UIUVRect && Equals((UIUVRect)o); }
	public override int GetHashCode() { return lowerLeftUV.GetHashCode() ^ uvDimensions.GetHashCode(); }
}

/// <summary>Found on every UIObject's client; scripts run coroutines on it.</summary>
public class UIElement : MonoBehaviour
{
	internal UIObject owner;
}

public class UI : MonoBehaviour
{
	static UI current;
	public static UI instance { get { return current; } }
	/// <summary>The pixel multiplier of HD atlases; 1 here.</summary>
	public static int scaleFactor = 1;
	public static UIToolkit firstToolkit { get { return current == null ? null : current.GetComponentInChildren<UIToolkit>(); } }
	public int layer { get { return gameObject.layer; } }

	readonly Dictionary<int, ITouchable> active = new Dictionary<int, ITouchable>();

	void Awake() { current = this; }
	void OnDestroy() { if (current == this) current = null; }

	internal static IEnumerable<UIToolkit> Toolkits
	{
		get { return UnityEngine.Object.FindObjectsOfType(typeof(UIToolkit)).Cast<UIToolkit>().Where(t => t.enabled); }
	}

	/// <summary>Sends each touch to the touchable it began on: the front-most one under the finger.</summary>
	void Update()
	{
		foreach (var touch in Input.touches) {
			var at = new Vector2(touch.position.x, Screen.height - touch.position.y);
			ITouchable target;
			switch (touch.phase) {
			case TouchPhase.Began:
				target = TouchableAt(at);
				if (target == null) break;
				active[touch.fingerId] = target;
				target.onTouchBegan(touch, at);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (active.TryGetValue(touch.fingerId, out target)) target.onTouchMoved(touch, at);
				break;
			default:
				if (!active.TryGetValue(touch.fingerId, out target)) break;
				active.Remove(touch.fingerId);
				target.onTouchEnded(touch, at, target.hitTest(at));
				break;
			}
		}
	}

	static ITouchable TouchableAt(Vector2 at)
	{
		ITouchable best = null;
		float bestQueue = float.MinValue, bestDepth = float.MaxValue;
		foreach (var kit in Toolkits) {
			for (int i = kit.touchables.Count - 1; i >= 0; i--) {
				var t = kit.touchables[i];
				if (!t.acceptsTouches || !t.hitTest(at)) continue;
				var owner = t.touchOwner;
				float depth = ((UIObject)t).zIndexValue;
				if (kit.material.renderQueue > bestQueue || (kit.material.renderQueue == bestQueue && depth < bestDepth)) {
					best = owner; bestQueue = kit.material.renderQueue; bestDepth = depth;
				}
			}
		}
		return best;
	}

	/// <summary>
	/// The on-screen part of the nth (from 1, in the order built) visible button, else sprite, else
	/// text that shows name and lies at least partly on the screen.
	/// </summary>
	public static Rect? Find(string name, int nth = 1)
	{
		var screen = new Rect(0, 0, Screen.width, Screen.height);
		Func<UIObject, Rect> frame = o => Clip(o is UITouchableSprite ? ((UITouchableSprite)o).touchFrame : o.screenFrame, screen);
		var shown = Toolkits.SelectMany(k => k.elements).Where(o => o.visible && frame(o).width > 0 && frame(o).height > 0).ToList();
		var matches = shown.OfType<UIButton>().Where(b => b.imageName == name).Cast<UIObject>().ToList();
		if (matches.Count == 0) matches = shown.OfType<UISprite>().Where(s => s.imageName == name).Cast<UIObject>().ToList();
		if (matches.Count == 0) matches = shown.OfType<UITextInstance>().Where(t => t.text == name).Cast<UIObject>().ToList();
		if (matches.Count < nth) return null;
		return frame(matches[nth - 1]);
	}

	static Rect Clip(Rect a, Rect b)
	{
		float x0 = Math.Max(a.xMin, b.xMin), y0 = Math.Max(a.yMin, b.yMin), x1 = Math.Min(a.xMax, b.xMax), y1 = Math.Min(a.yMax, b.yMax);
		return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
	}

	/// <summary>One line for each visible sprite, button and text: image or text, top-left and size in pixels.</summary>
	public static List<string> Describe()
	{
		var lines = new List<string>();
		foreach (var kit in Toolkits) {
			foreach (var o in kit.elements.ToList()) {
				if (!o.visible || o is UIAbstractContainer) continue;
				var f = o.screenFrame;
				string image = o is UISprite && ((UISprite)o).imageName != "" ? ((UISprite)o).imageName : "(no image)";
				string what = o is UITextInstance ? "text \"" + ((UITextInstance)o).text.Replace("\n", "\\n") + "\"" : (o is UIButton ? "button " : "sprite ") + image;
				lines.Add(string.Format("{0} at ({1:F0}, {2:F0}) size {3:F0}x{4:F0}{5}", what, f.x + 0f, f.y + 0f, f.width, f.height,
					o.color.a < 1f ? string.Format(" alpha {0:F2}", o.color.a) : ""));
			}
		}
		return lines;
	}
}

/// <summary>The sprite sheet that sprites, buttons and texts are added to.</summary>
public class UIToolkit : MonoBehaviour
{
	/// <summary>Image sizes in pixels the host knows; others are 64 x 64.</summary>
	public static readonly Dictionary<string, Vector2> imageSizes = new Dictionary<string, Vector2>();
	public static Vector2 ImageSize(string name)
	{
		Vector2 s;
		return name != null && imageSizes.TryGetValue(name, out s) ? s : new Vector2(64, 64);
	}

	public string texturePackerConfigName = "";
	public Material material = new Material();
	public int layer;
	internal readonly List<UIObject> elements = new List<UIObject>();
	internal readonly List<ITouchable> touchables = new List<ITouchable>();
	public bool loaded { get; private set; }

	/// <summary>
	/// In this stub the method only sets loaded; it does not load the atlas texture or its
	/// TexturePacker frame data, which the real UIToolkit loads here before sprites can be added.
	/// </summary>
	public void loadTextureAndPrepareForUse() { loaded = true; }

	public Rect frameForFilename(string filename) { var s = ImageSize(filename); return new Rect(0, 0, s.x, s.y); }

	public UISprite addSprite(string filename) { return addSprite(filename, 0, 0, 1, false); }
	public UISprite addSprite(string filename, int xPos, int yPos) { return addSprite(filename, xPos, yPos, 1, false); }
	public UISprite addSprite(string filename, int xPos, int yPos, int depth) { return addSprite(filename, xPos, yPos, depth, false); }
	public UISprite addSprite(string filename, int xPos, int yPos, int depth, bool gameObjectOriginInCenter)
	{
		var s = new UISprite(this, filename, xPos, yPos, depth, gameObjectOriginInCenter);
		return s;
	}
	public void addSprite(UISprite sprite) { sprite.attachTo(this); }
	public void removeElement(UIObject o) { elements.Remove(o); if (o is ITouchable) touchables.Remove((ITouchable)o); }

	internal void register(UIObject o)
	{
		if (!elements.Contains(o)) elements.Add(o);
		if (o is ITouchable && !touchables.Contains((ITouchable)o)) touchables.Add((ITouchable)o);
	}

	/// <summary>Destroying the toolkit takes its elements with it.</summary>
	void OnDestroy() { foreach (var e in elements.ToList()) e.destroy(); }
}

public interface IPositionable
{
	float width { get; }
	float height { get; }
	Vector3 localPosition { get; set; }
	UIObject parentUIObject { get; set; }
	/// <summary>From the top-left corner to the origin, in pixels, x right and y down.</summary>
	Vector2 originOffset { get; }
	/// <summary>Re-run by refreshPosition.</summary>
	Action positioning { get; set; }
}

public interface ITouchable
{
	bool hitTest(Vector2 point);
	bool acceptsTouches { get; }
	ITouchable touchOwner { get; }
	bool highlighted { get; set; }
	void onTouchBegan(Touch touch, Vector2 touchPos);
	void onTouchMoved(Touch touch, Vector2 touchPos);
	void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame);
}

public class UIObject : IPositionable
{
	public GameObject client { get; private set; }
	UIObject parentObject;
	Color tint = Color.white;
	public bool autoRefreshPositionOnScaling = true;
	public Action positioning { get; set; }

	public UIObject()
	{
		client = new GameObject(GetType().Name);
		client.AddComponent<UIElement>().owner = this;
		if (UI.instance != null) client.transform.parent = UI.instance.transform;
	}

	public Transform parent { get { return client.transform.parent; } set { client.transform.parent = value; } }

	/// <summary>Children follow their parent; null puts the element back under its toolkit where it is.</summary>
	public virtual UIObject parentUIObject
	{
		get { return parentObject; }
		set
		{
			parentObject = value;
			var kit = (this as UISprite)?.manager ?? (this as UITextInstance)?.manager;
			client.transform.parent = value != null ? value.client.transform : kit != null ? kit.transform : UI.instance?.transform;
		}
	}

	public Vector3 position { get { return client.transform.position; } set { client.transform.position = value; } }
	public Vector3 localPosition { get { return client.transform.localPosition; } set { client.transform.localPosition = value; } }
	public Vector3 scale { get { return client.transform.localScale; } set { client.transform.localScale = value; } }
	public Vector3 localScale { get { return client.transform.localScale; } set { client.transform.localScale = value; } }
	public Vector3 eulerAngles { get { return client.transform.eulerAngles; } set { client.transform.eulerAngles = value; } }
	public float zIndex { get { return localPosition.z; } set { var p = localPosition; localPosition = new Vector3(p.x, p.y, value); } }
	internal float zIndexValue { get { return client.transform.position.z; } }
	public virtual Color color { get { return tint; } set { tint = value; } }

	public virtual float width { get { return 0f; } }
	public virtual float height { get { return 0f; } }
	public virtual Vector2 originOffset { get { return Vector2.zero; } }
	public virtual bool hidden { get; set; }

	/// <summary>Shown: not hidden, nor any parent, and the client is active.</summary>
	internal bool visible
	{
		get
		{
			if (!client || !client.activeInHierarchy) return false;
			for (var o = this; o != null; o = o.parentObject) if (o.hidden) return false;
			return true;
		}
	}

	/// <summary>Top-left corner and size on screen, in pixels from the top-left.</summary>
	public Rect screenFrame
	{
		get
		{
			var s = client.transform.lossyScale;
			float w = width, h = height;
			var p = position;
			var o = originOffset;
			float sx = Math.Abs(s.x), sy = Math.Abs(s.y);
			return new Rect(p.x - o.x * sx, -p.y - o.y * sy, w, h);
		}
	}

	public void refreshPosition() { if (positioning != null) positioning(); }

	public virtual void destroy()
	{
		if (client) UnityEngine.Object.Destroy(client);
	}
}

public class UISprite : UIObject
{
	public UIToolkit manager;
	public string imageName { get; protected set; }
	protected Vector2 size;
	public bool gameObjectOriginInCenter;
	public UIUVRect uvFrame { get; set; }
	public int depth;

	internal UISprite(UIToolkit manager, string name, int x, int y, int depth, bool originInCenter)
	{
		this.imageName = name;
		this.size = UIToolkit.ImageSize(name);
		this.depth = depth;
		gameObjectOriginInCenter = originInCenter;
		attachTo(manager);
		// x and y place the origin: the top-left corner, or the centre when the origin is there.
		localPosition = new Vector3(x, -y, depth);
	}

	/// <summary>A sprite of the given frame, added to a toolkit with addSprite.</summary>
	public UISprite(Rect frame, int depth, UIUVRect uvFrame)
	{
		size = new Vector2(frame.width, frame.height);
		this.depth = depth;
		this.uvFrame = uvFrame;
		imageName = "";
		localPosition = new Vector3(frame.x, -frame.y, depth);
	}

	internal void attachTo(UIToolkit kit)
	{
		manager = kit;
		if (kit == null) return;
		kit.register(this);
		if (parentUIObject == null) client.transform.parent = kit.transform;
	}

	public override float width { get { return size.x * Math.Abs(client.transform.lossyScale.x); } }
	public override float height { get { return size.y * Math.Abs(client.transform.lossyScale.y); } }
	public override Vector2 originOffset { get { return gameObjectOriginInCenter ? new Vector2(size.x / 2f, size.y / 2f) : Vector2.zero; } }

	public void setSize(float w, float h) { size = new Vector2(w, h); }
	public void setSpriteImage(string filename) { imageName = filename; size = UIToolkit.ImageSize(filename); }

	/// <summary>Moves the origin to the centre, leaving the sprite where it is.</summary>
	public void centerize()
	{
		if (gameObjectOriginInCenter) return;
		var p = localPosition;
		localPosition = new Vector3(p.x + size.x / 2f, p.y - size.y / 2f, p.z);
		gameObjectOriginInCenter = true;
	}

	/// <summary>
	/// Both methods are empty here. In UIToolkit they bracket a batch of sprite changes so the mesh
	/// is rebuilt once; this stub has no mesh to rebuild.
	/// </summary>
	public void beginUpdates() { }
	public void endUpdates() { }

	public override void destroy()
	{
		if (manager != null) manager.removeElement(this);
		base.destroy();
	}
}

public class UITouchableSprite : UISprite, ITouchable
{
	public bool disabled;
	public bool highlighted { get; set; }
	public UIEdgeOffsets normalTouchOffsets;
	public UIEdgeOffsets highlightedTouchOffsets;

	internal UITouchableSprite(UIToolkit manager, string name, int x, int y, int depth) : base(manager, name, x, y, depth, false) { }
	public UITouchableSprite(Rect frame, int depth, UIUVRect uvFrame) : base(frame, depth, uvFrame) { }

	/// <summary>The screen frame widened by the touch offsets in force.</summary>
	public Rect touchFrame
	{
		get
		{
			var f = screenFrame;
			var o = highlighted ? highlightedTouchOffsets : normalTouchOffsets;
			return new Rect(f.x - o.left, f.y - o.top, f.width + o.left + o.right, f.height + o.top + o.bottom);
		}
	}

	public bool hitTest(Vector2 point) { return touchFrame.Contains(point); }
	public bool acceptsTouches { get { return !disabled && visible; } }

	/// <summary>A touchable container above this one takes its touches.</summary>
	public ITouchable touchOwner
	{
		get
		{
			for (var p = parentUIObject; p != null; p = p.parentUIObject) if (p is UIAbstractTouchableContainer) return (ITouchable)p;
			return this;
		}
	}

	public virtual void onTouchBegan(Touch touch, Vector2 touchPos) { highlighted = true; }
	public virtual void onTouchMoved(Touch touch, Vector2 touchPos) { }
	public virtual void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame) { highlighted = false; }
}

public class UIButton : UITouchableSprite
{
	public event Action<UIButton> onTouchDown;
	public event Action<UIButton> onTouchUpInside;
	public event Action<UIButton> onTouchUp;
	UIButton(UIToolkit manager, string file, int x, int y, int depth) : base(manager, file, x, y, depth) { }

	/// <summary>With zero UVs this is an invisible tap catcher of the frame's size.</summary>
	public UIButton(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe) : base(frame, depth, uvFrame)
	{
		attachTo(manager);
		localPosition = new Vector3(frame.x, -frame.y, depth);
	}

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename) { return create(manager, filename, highlightedFilename, 0, 0, 1); }
	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos) { return create(manager, filename, highlightedFilename, xPos, yPos, 1); }
	/// <summary>
	/// The highlighted image name is ignored here, so a pressed button keeps its normal image. In
	/// UIToolkit the button switches to that image while it is highlighted.
	/// </summary>
	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth)
	{
		return new UIButton(manager, filename, xPos, yPos, depth);
	}

	public override void onTouchBegan(Touch touch, Vector2 touchPos)
	{
		base.onTouchBegan(touch, touchPos);
		if (onTouchDown != null) onTouchDown(this);
	}

	public override void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame)
	{
		base.onTouchEnded(touch, touchPos, touchWasInsideTouchFrame);
		if (touchWasInsideTouchFrame && !disabled && onTouchUpInside != null) onTouchUpInside(this);
		if (onTouchUp != null) onTouchUp(this);
	}
}
