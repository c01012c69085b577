// Stand-in for the parts of UnityEngine that would draw, play or animate: Camera, Renderer,
// Material, Animation (float fields driven by key frames), ParticleSystem, AudioSource and
// AudioClip (state only; plays are logged), Gizmos (no-ops), and Social with a sign-in stand-in
// that always answers "not signed in".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public static Camera main
		{
			get { return Host.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
		/// <summary>0..1 across the orthographic view.</summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			float h = orthographicSize * 2f, w = h * Screen.width / Screen.height;
			var c = transform.position;
			return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
		}
	}

	public class Material : Object
	{
		public int renderQueue = 3000;
		public Material() { }
		public Material(Material source) { renderQueue = source.renderQueue; name = source.name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	/// <summary>Drives float fields of the scripts beside it from key frames (time, value, ...).</summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, float[]> curves = new Dictionary<string, float[]>();
		public float time;
		public bool loop = true;

		public void SetCurve(string field, params float[] timesAndValues) { curves[field] = timesAndValues; }

		public void Play() { enabled = true; time = 0f; }
		public void Stop() { enabled = false; }

		/// <summary>Applies every curve at the current time.</summary>
		public void Sample()
		{
			foreach (var curve in curves) {
				float v = Evaluate(curve.Value, time);
				foreach (var m in gameObject.components.OfType<MonoBehaviour>()) {
					var f = m.GetType().GetField(curve.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f != null && f.FieldType == typeof(float)) f.SetValue(m, v);
				}
			}
		}

		internal void Tick()
		{
			if (!enabled || curves.Count == 0) return;
			time += Time.deltaTime;
			float end = curves.Values.Max(c => c.Length >= 2 ? c[c.Length - 2] : 0f);
			if (loop && end > 0f) time %= end;
			Sample();
		}

		static float Evaluate(float[] k, float t)
		{
			if (k.Length < 2) return 0f;
			if (t <= k[0]) return k[1];
			for (int i = 2; i + 1 < k.Length; i += 2)
				if (t <= k[i]) return Mathf.Lerp(k[i - 1], k[i + 1], (t - k[i - 2]) / (k[i] - k[i - 2]));
			return k[k.Length - 1];
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		/// <summary>While playing with this set, every collider inside the area the particles fill gets OnParticleCollision sent to this object's scripts.</summary>
		public bool sendCollisionMessages;
		public Vector3 collisionArea = Vector3.one;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip(string name) { this.name = name; }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, spread, minDistance = 1f, maxDistance = 500f;
		public int priority = 128;
		public bool loop, playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		float endsAt = -1f;

		/// <summary>Playing until stopped when looped, else for the clip's length.</summary>
		public bool isPlaying { get { return endsAt >= 0f && (loop || Time.realtimeSinceStartup < endsAt); } }

		public void Play()
		{
			if (clip == null) return;
			endsAt = Time.realtimeSinceStartup + clip.length;
			Debug.Log("[sound] " + clip.name + (loop ? " (loop)" : ""));
		}
		public void Stop() { endsAt = -1f; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Debug.Log("[sound] " + c.name); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) Debug.Log("[sound] " + c.name + " at " + position); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Social
	{
		/// <summary>The sign-in stand-in: nobody is ever signed in.</summary>
		public static ILocalUser localUser { get; } = new LocalUser();
		public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }

		class LocalUser : ILocalUser
		{
			public string id { get { return ""; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
	}
}
