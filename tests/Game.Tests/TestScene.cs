using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: the host reset, the example's scene builders registered, and
/// progress kept in a folder of the test's own.
/// </summary>
public abstract class TestScene : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected TestScene()
	{
		Host.Reset();
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = dataFolder;
		Host.SceneBuilder = Scenes.Build;
	}

	public virtual void Dispose()
	{
		Host.Reset();
		try { Directory.Delete(dataFolder, true); } catch (IOException) { }
	}

	protected static Touch Finger(float x, float y, TouchPhase phase, int id = 0)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}
}
