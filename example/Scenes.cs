// The host's scene builders: each makes a scene's objects by name, as the engine would load the
// scene from its file.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

	/// <summary>Builds the named scene; an unknown name gives an empty scene.</summary>
	public static void Build(string name)
	{
		Action build;
		if (builders.TryGetValue(name, out build)) build();
		else Debug.Log("[scene] no builder for " + name + "; the scene is empty");
	}

	/// <summary>A new object with a name, tag and position.</summary>
	public static GameObject Make(string name, string tag = "Untagged", float x = 0, float y = 0, Transform parent = null)
	{
		var go = new GameObject(name) { tag = tag };
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}
}
