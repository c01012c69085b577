using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: the host reset, the example's scene builders registered, and a
/// fresh progress saved in a folder of the test run's own.
/// </summary>
public abstract class TestScene : IDisposable
{
	static readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected TestScene()
	{
		Host.Reset();
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = dataFolder;
		Host.SceneBuilder = Scenes.Build;
		Debug.Lines.Clear();
		FreshProgress();
		// The level data is loaded once for the run; a level asked for in an earlier test is forgotten.
		typeof(LevelManager).GetProperty("LastRequestedLevel").GetSetMethod(true).Invoke(LevelManager.instance, new object[] { string.Empty });
		ModeSelect.requestedMode = null;
		CrowmartMenu.requestedTab = null;
	}

	public virtual void Dispose()
	{
		Host.Reset();
	}

	/// <summary>Deletes the saved progress and starts the game's progress afresh, as a first run would.</summary>
	protected static void FreshProgress()
	{
		if (File.Exists(GameProgress.LocalPath)) File.Delete(GameProgress.LocalPath);
		ReloadProgressFromFile();
	}

	/// <summary>Drops the in-memory snapshot so that Revert reads progress.xml, as a new run of the game does.</summary>
	protected static void ReloadProgressFromFile()
	{
		typeof(GameProgress).GetField("snapshot", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameProgress.Revert();
	}

	protected static Touch Finger(float x, float y, TouchPhase phase, int id = 0)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}

	/// <summary>Whether a visible button, sprite or text that shows name lies at least partly on the screen.</summary>
	protected static bool Shows(string name) { return UI.Find(name) != null; }

	/// <summary>Whether an element that shows name (an image, or a text in quotes) lies whole on the screen.</summary>
	protected static bool Whole(string name)
	{
		return UI.Describe().Select(l => Regex.Match(l, " " + Regex.Escape(name) + @" at \((-?\d+), (-?\d+)\) size (\d+)x(\d+)")).Where(m => m.Success)
			.Select(m => m.Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray())
			.Any(f => f[0] >= 0 && f[1] >= 0 && f[0] + f[2] <= Screen.width && f[1] + f[3] <= Screen.height);
	}

	/// <summary>A UI with one toolkit, as the scenes have.</summary>
	protected static UIToolkit MakeUI()
	{
		var ui = new GameObject("UI").AddComponent<UI>();
		var kit = new GameObject("UIToolkit").AddComponent<UIToolkit>();
		kit.transform.parent = ui.transform;
		return kit;
	}
}
