// Stand-in for UnityEngine's runtime services: Time, Input and Touch, Screen, Application (data
// folders and scene loading through the Host), Resources, PlayerPrefs held in memory, Debug to
// standard output, and WWW reading local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>0 freezes time, deltaTime and WaitForSeconds; realtimeSinceStartup runs on.</summary>
		public static float timeScale = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Escape, Space, Return, A, D, S, W, LeftArrow, RightArrow, UpArrow, DownArrow }

	public static class Input
	{
		public static Vector3 acceleration;
		public static int touchCount { get { return Host.touches.Count; } }
		public static Touch GetTouch(int i) { return Host.touches[i]; }
		public static Touch[] touches { get { return Host.touches.ToArray(); } }
		public static bool GetKey(KeyCode k) { return Host.held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return Host.down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return Host.up.Contains(k); }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static float dpi = 160;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
		static ScreenOrientation current = ScreenOrientation.LandscapeLeft;
		internal static void Reset() { width = 960; height = 640; dpi = 160; current = ScreenOrientation.LandscapeLeft; }
		/// <summary>Turning between portrait and landscape swaps width and height; AutoRotation keeps the side held now.</summary>
		public static ScreenOrientation orientation
		{
			get { return current; }
			set
			{
				if (value == ScreenOrientation.AutoRotation) return;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != (height > width)) { int w = width; width = height; height = w; }
				current = value;
			}
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, FlashPlayer = 15,
		WP8Player = 18, MetroPlayerX86 = 19, MetroPlayerX64 = 20, MetroPlayerARM = 21, BlackBerryPlayer = 22, TizenPlayer = 23,
	}

	public static class Application
	{
		static readonly string output = Path.GetDirectoryName(typeof(Application).Assembly.Location);
		/// <summary>The build output's copy of the data unless the host sets another folder.</summary>
		public static string streamingAssetsPath = Path.Combine(output, "StreamingAssets") + "/";
		public static string resourcesPath = Path.Combine(output, "Resources");
		static string persistent = Path.Combine(Path.GetTempPath(), "game-persistent");
		/// <summary>A writable folder that always exists.</summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(persistent); return persistent; }
			set { persistent = value; }
		}
		public static string loadedLevelName = "";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static int targetFrameRate = -1;
		public static bool quitRequested;

		/// <summary>Loads at the end of the frame, as Unity does.</summary>
		public static void LoadLevel(string name) { Host.RequestScene(name); }
		public static void Quit() { quitRequested = true; Debug.Log("[quit]"); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>A TextAsset from the Resources folder, any extension; null when missing.</summary>
		public static Object Load(string path)
		{
			var dir = Path.Combine(Application.resourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>
		/// This stub does nothing here, so values live only in memory and are lost when the process
		/// ends, while Unity writes them to disk.
		/// </summary>
		public static void Save() { }
		public static int GetInt(string key, int d = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : d; }
		public static float GetFloat(string key, float d = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : d; }
		public static string GetString(string key, string d = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : d; }
		public static void SetInt(string key, int v) { values[key] = v; }
		public static void SetFloat(string key, float v) { values[key] = v; }
		public static void SetString(string key, string v) { values[key] = v; }
	}

	public static class Debug
	{
		/// <summary>
		/// This stub always gives false, while Unity gives true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		/// <summary>Every line logged, for the host and tests to read back.</summary>
		public static readonly List<string> Lines = new List<string>();
		static void Write(string prefix, object m)
		{
			var line = prefix + m;
			Lines.Add(line);
			Console.WriteLine(line);
		}
		public static void Log(object m) { Write("", m); }
		public static void LogWarning(object m) { Write("warning: ", m); }
		public static void LogError(object m) { Write("error: ", m); }
		/// <summary>
		/// This stub draws nothing, while Unity draws the line in the editor's scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
	}

	/// <summary>Reads a local file, given as a plain path or a file:// URL, at once.</summary>
	public class WWW : YieldInstruction
	{
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			var path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			if (File.Exists(path)) text = File.ReadAllText(path);
			else { text = ""; error = "Couldn't open file " + path; }
		}
	}
}
