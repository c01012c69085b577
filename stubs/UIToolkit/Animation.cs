// Stand-in for UIToolkit's tweening: UIAnimation (position, scale, euler angles or alpha of a
// UIObject over time, eased, on scaled or unscaled time), the UIObject extensions that start one
// at once on UI.instance, and the Easing functions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UIAnimationProperty { Position, Scale, EulerAngles, Alpha }

public class UIAnimation
{
	static readonly Dictionary<(UIObject, UIAnimationProperty), UIAnimation> current = new Dictionary<(UIObject, UIAnimationProperty), UIAnimation>();

	readonly UIObject sprite;
	readonly float duration;
	readonly UIAnimationProperty property;
	readonly Vector3 start, target;
	readonly Func<float, float> ease;
	readonly bool affectedByTimeScale;
	float elapsed;
	bool stopped;
	/// <summary>Read when the animation ends, so it may be set after the animation started.</summary>
	public Action onComplete;
	public bool autoreverse;
	public bool running { get; private set; }

	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, Vector3 start, Vector3 target, Func<float, float> ease)
		: this(sprite, duration, property, start, target, ease, true) { }
	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, Vector3 start, Vector3 target, Func<float, float> ease, bool affectedByTimeScale)
	{
		this.sprite = sprite; this.duration = duration; this.property = property;
		this.start = start; this.target = target; this.ease = ease ?? Easing.Linear.easeIn;
		this.affectedByTimeScale = affectedByTimeScale;
	}
	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, float start, float target, Func<float, float> ease)
		: this(sprite, duration, property, new Vector3(start, 0, 0), new Vector3(target, 0, 0), ease, true) { }
	public UIAnimation(UIObject sprite, float duration, UIAnimationProperty property, float start, float target, Func<float, float> ease, bool affectedByTimeScale)
		: this(sprite, duration, property, new Vector3(start, 0, 0), new Vector3(target, 0, 0), ease, affectedByTimeScale) { }

	/// <summary>Only sets a flag: the animation ends on its next step, and onComplete still runs then.</summary>
	public void stop() { stopped = true; }

	/// <summary>Runs the animation; a new one on the same element and property stops this one.</summary>
	public IEnumerator animate()
	{
		UIAnimation before;
		if (current.TryGetValue((sprite, property), out before) && before != this) before.stop();
		current[(sprite, property)] = this;
		running = true;
		for (int pass = 0; pass < (autoreverse ? 2 : 1) && !stopped; pass++) {
			elapsed = 0f;
			while (!stopped) {
				float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
				float k = ease(t);
				Apply(pass == 0 ? start + (target - start) * k : target + (start - target) * k);
				if (t >= 1f) break;
				yield return null;
				elapsed += affectedByTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
				if (pass == 0 && autoreverse && elapsed >= duration) { Apply(target); break; }
			}
		}
		running = false;
		if (current.TryGetValue((sprite, property), out before) && before == this) current.Remove((sprite, property));
		if (onComplete != null) onComplete();
	}

	void Apply(Vector3 v)
	{
		switch (property) {
		case UIAnimationProperty.Position: sprite.localPosition = v; break;
		case UIAnimationProperty.Scale: sprite.localScale = v; break;
		case UIAnimationProperty.EulerAngles: sprite.eulerAngles = v; break;
		case UIAnimationProperty.Alpha: var c = sprite.color; c.a = v.x; sprite.color = c; break;
		}
	}

	/// <summary>Yields until the animation has finished or been stopped.</summary>
	public IEnumerator runningChain()
	{
		while (running) yield return null;
	}

	/// <summary>A wait of about the time the animation has left.</summary>
	public WaitForSeconds chain() { return new WaitForSeconds(Math.Max(0f, duration - elapsed)); }
}

public static class UIObjectAnimationExtensions
{
	static UIAnimation Run(UIObject o, float duration, UIAnimationProperty p, Vector3 from, Vector3 to, Func<float, float> ease)
	{
		var a = new UIAnimation(o, duration, p, from, to, ease);
		UI.instance.StartCoroutine(a.animate());
		return a;
	}

	static Vector3 Alpha(float a) { return new Vector3(a, 0, 0); }

	public static UIAnimation alphaTo(this UIObject o, float duration, float target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Alpha, Alpha(o.color.a), Alpha(target), ease); }
	public static UIAnimation alphaFrom(this UIObject o, float duration, float start, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Alpha, Alpha(start), Alpha(o.color.a), ease); }
	public static UIAnimation alphaFromTo(this UIObject o, float duration, float start, float target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Alpha, Alpha(start), Alpha(target), ease); }
	public static UIAnimation scaleTo(this UIObject o, float duration, Vector3 target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Scale, o.localScale, target, ease); }
	public static UIAnimation scaleFrom(this UIObject o, float duration, Vector3 start, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Scale, start, o.localScale, ease); }
	public static UIAnimation scaleFromTo(this UIObject o, float duration, Vector3 start, Vector3 target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Scale, start, target, ease); }
	public static UIAnimation positionTo(this UIObject o, float duration, Vector3 target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Position, o.localPosition, target, ease); }
	public static UIAnimation positionFrom(this UIObject o, float duration, Vector3 start, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Position, start, o.localPosition, ease); }
	public static UIAnimation positionFromTo(this UIObject o, float duration, Vector3 start, Vector3 target, Func<float, float> ease) { return Run(o, duration, UIAnimationProperty.Position, start, target, ease); }
}

/// <summary>Easing curves on 0..1.</summary>
public static class Easing
{
	public static class Linear
	{
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
		public static float easeInOut(float t) { return t; }
	}

	public static class Quartic
	{
		public static float easeIn(float t) { return t * t * t * t; }
		public static float easeOut(float t) { float u = 1f - t; return 1f - u * u * u * u; }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 0.5f + easeOut(t * 2f - 1f) / 2f; }
	}

	public static class Sinusoidal
	{
		public static float easeIn(float t) { return 1f - Mathf.Cos(t * Mathf.PI / 2f); }
		public static float easeOut(float t) { return Mathf.Sin(t * Mathf.PI / 2f); }
		public static float easeInOut(float t) { return (1f - Mathf.Cos(t * Mathf.PI)) / 2f; }
	}

	public static class Exponential
	{
		public static float easeIn(float t) { return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)); }
		public static float easeOut(float t) { return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 0.5f + easeOut(t * 2f - 1f) / 2f; }
	}

	/// <summary>Falls to 1 in shrinking hops.</summary>
	public static class Bounce
	{
		public static float easeOut(float t)
		{
			// Four parabolic arcs whose heights shrink, each touching 1 where the next begins.
			float[] ends = { 0.36f, 0.72f, 0.9f, 1f };
			float begin = 0f;
			foreach (var end in ends) {
				if (t <= end || end == 1f) {
					if (begin == 0f) return (t / end) * (t / end);
					float mid = (begin + end) / 2f, half = (end - begin) / 2f, dip = half * half * 7.5f;
					float x = (t - mid) / half;
					return 1f - dip * (1f - x * x);
				}
				begin = end;
			}
			return 1f;
		}
		public static float easeIn(float t) { return 1f - easeOut(1f - t); }
		public static float easeInOut(float t) { return t < 0.5f ? easeIn(t * 2f) / 2f : 0.5f + easeOut(t * 2f - 1f) / 2f; }
	}
}
