// Stand-in for the Orthello 2D sprite library: OT, OTView, OTObject, OTSprite and
// OTAnimatingSprite as components. Nothing is drawn; a sprite keeps its position, rotation,
// depth, pivot, flip and frame, and an animating sprite steps through the frames of named
// framesets over time, calling onAnimationFrame on every frame change and onAnimationFinish when
// a once-played animation ends.
using System.Collections.Generic;
using UnityEngine;

public static class OT
{
	public static OTView view { get; } = new OTView();

	/// <summary>Destroys the object; there is no object pool here.</summary>
	public static void DestroyObject(GameObject o) { Object.Destroy(o); }
}

public class OTView
{
	/// <summary>The level's extent in world units; the host sets it for each scene.</summary>
	public Rect worldBounds = new Rect(-100, -100, 200, 200);
}

public class OTObject : MonoBehaviour
{
	public delegate void ObjectDelegate(OTObject owner);
	public enum Pivot { Center, Top, Bottom, Left, Right, TopLeft, TopRight, BottomLeft, BottomRight }

	public Pivot pivot = Pivot.Center;

	/// <summary>World position in x and y; z is left to depth.</summary>
	public Vector2 position
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	/// <summary>Degrees about z.</summary>
	public float rotation
	{
		get { return transform.eulerAngles.z; }
		set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
	}

	/// <summary>Maps to z; a lower depth draws in front.</summary>
	public int depth
	{
		get { return Mathf.RoundToInt(transform.position.z); }
		set { var p = transform.position; transform.position = new Vector3(p.x, p.y, value); }
	}

	/// <summary>The sprite's scale: reading and setting it reads and sets transform.localScale.</summary>
	public Vector2 size
	{
		get { return transform.localScale; }
		set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
	}
}

public class OTSprite : OTObject
{
	public bool flipHorizontal;
	public int frameIndex;
}

public class OTAnimatingSprite : OTSprite
{
	class Frameset { public int first, count; public float fps; }

	readonly Dictionary<string, Frameset> framesets = new Dictionary<string, Frameset>();
	Frameset playing;
	float elapsed;

	public ObjectDelegate onAnimationFinish;
	public ObjectDelegate onAnimationFrame;
	/// <summary>Whether Play and Play(name) loop; PlayOnce clears it and PlayLoop sets it.</summary>
	public bool looping;
	/// <summary>The frameset that Play() plays when none is named.</summary>
	public string animationFrameset = "";
	public bool isPlaying { get { return playing != null; } }

	/// <summary>Atlas frames first..first+count-1 at fps; the host defines a sprite's framesets.</summary>
	public void AddFrameset(string name, int first, int count, float fps)
	{
		framesets[name] = new Frameset { first = first, count = count, fps = fps };
	}

	Frameset Get(string name)
	{
		Frameset f;
		if (!framesets.TryGetValue(name ?? "", out f)) framesets[name ?? ""] = f = new Frameset { first = 0, count = 4, fps = 12 };
		return f;
	}

	public void Play() { Play(animationFrameset); }

	public void Play(string frameset)
	{
		animationFrameset = frameset;
		playing = Get(frameset);
		elapsed = 0f;
		frameIndex = playing.first;
		if (onAnimationFrame != null) onAnimationFrame(this);
	}

	public void PlayOnce(string frameset) { looping = false; Play(frameset); }

	public void PlayLoop(string frameset)
	{
		if (looping && playing != null && animationFrameset == frameset) return;
		looping = true;
		Play(frameset);
	}

	public void Stop() { playing = null; }

	protected virtual void Update()
	{
		if (playing == null) return;
		elapsed += Time.deltaTime;
		int step = (int)(elapsed * playing.fps);
		if (step >= playing.count) {
			if (!looping) {
				playing = null;
				if (onAnimationFinish != null) onAnimationFinish(this);
				return;
			}
			elapsed %= playing.count / playing.fps;
			step %= playing.count;
		}
		int frame = playing.first + step;
		if (frame == frameIndex) return;
		frameIndex = frame;
		if (onAnimationFrame != null) onAnimationFrame(this);
	}
}
