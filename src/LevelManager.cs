/*
 * Loads the level list and medal thresholds from an XML file in streaming assets and keeps them in
 * a singleton. The first read of `instance` runs the nested holder's static constructor, which
 * reads the file synchronously. The `InstanceFromDefaultPath` coroutine can instead fetch the text
 * with `WWW` and replace the stored instance. Callers then look levels up by index or name, start
 * a level with the matching screen orientation, and test whether a value change crosses a medal
 * threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public sealed class LevelManager : IEnumerable<LevelDetails>
{
	const string levelFileName = "Levels.xml";

	/// <summary>
	/// Thresholds come from the first `infinite` element and are compared by `CrossesMedal`; they
	/// stay 0 when no file was found.
	/// </summary>
	public int bronze;
	public int silver;
	public int gold;
	/// <summary>
	/// Levels are kept in document order with unique names, because `Add` drops later duplicates.
	/// </summary>
	IList<LevelDetails> _levels;

	LevelManager() {_levels = new List<LevelDetails>(); LastRequestedLevel = string.Empty;}

	static string _path = null;
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () {return _levels.GetEnumerator();}

	static string LocalPath
	{
		get {
			// Computed once and cached, so later changes to the streaming assets path are not
			// seen.
			if(_path == null) _path = Path.Combine(Application.streamingAssetsPath, levelFileName);
			return _path;
		}
	}
	/// <summary>
	/// Holds the singleton so that the file load happens on first access to `instance`, not when
	/// `LevelManager` itself is touched.
	/// </summary>
	private class LevelManagerInstance
	{
		// Explicit static constructor to tell C# compiler
		// not to mark type as beforefieldinit
		static LevelManagerInstance()
		{
			instance = LevelManager.LoadFromFile(LevelManager.LocalPath);
		}
		
		internal static LevelManager instance = null;
	}
	public static LevelManager instance
	{
		get { return LevelManagerInstance.instance; }
		private set { LevelManagerInstance.instance = value; }
	}
	/// <summary>
	/// Must be started as a coroutine; it yields until the request completes. Assigning `instance`
	/// first runs the holder's static constructor if it has not yet run, so the synchronous file
	/// load is attempted before being replaced.
	/// </summary>
	public static System.Collections.IEnumerator InstanceFromDefaultPath()
	{
		Debug.Log("Loading level data from " + LocalPath);
		WWW loader = new WWW(LocalPath);
		yield return loader;
		InstanceFromText(loader.text);
	}
	public static void InstanceFromText(string text)
	{
		instance = LoadFromText(text);
	}
	static LevelManager LoadFromText(string text)
	{
		LevelManager levelManager = new LevelManager();
		XmlDocument document = new XmlDocument();
		// With no resolver, external entities and DTDs referenced by the text are not fetched.
		document.XmlResolver = null;
		
		document.LoadXml(text);
		XmlNodeList levels = document.GetElementsByTagName("level");
		
		// `name`, `type` and `environment` are required: a missing one throws
		// `NullReferenceException`, and an unknown enum value throws `ArgumentException` (matching
		// ignores case).
		foreach(XmlNode level in levels)
		{
			bool skippable = true;
			XmlAttribute skippableAttribute = level.Attributes["skippable"];
			// `TryParse` writes false on failure, so an unreadable value such as "yes" makes the
			// level not skippable, while a missing attribute leaves it true.
			if(skippableAttribute != null) bool.TryParse(skippableAttribute.Value, out skippable);
			
			LevelHidden hidden = LevelHidden.None;
			XmlAttribute hiddenAttribute = level.Attributes["hidden"];
			if(hiddenAttribute != null) hidden = (LevelHidden)System.Enum.Parse(typeof(LevelHidden), hiddenAttribute.Value, true);
			
			string hiddenItemName = string.Empty;
			XmlAttribute hiddenItemNameAttribute = level.Attributes["hiddenitemname"];
			if(hiddenItemNameAttribute != null) hiddenItemName = hiddenItemNameAttribute.Value;
			
			string purchase = string.Empty;
			XmlAttribute purchaseAttribute = level.Attributes["purchase"];
			if(purchaseAttribute != null) purchase = purchaseAttribute.Value;
			
			string friendlyName = string.Empty;
			XmlAttribute friendlyNameAttribute = level.Attributes["friendlyname"];
			if(friendlyNameAttribute != null) friendlyName = friendlyNameAttribute.Value;
			
			levelManager.Add(new LevelDetails(level.Attributes["name"].Value,
			                                  (LevelType)System.Enum.Parse(typeof(LevelType), level.Attributes["type"].Value, true),
			                                  (LevelEnvironment)System.Enum.Parse(typeof(LevelEnvironment), level.Attributes["environment"].Value, true),
			                                  hidden, hiddenItemName, skippable, purchase, friendlyName));
		}
		
		// Only the first `infinite` element is read; without one, the indexer yields null and the
		// next line throws.
		XmlNode infinite = document.GetElementsByTagName("infinite")[0];
		levelManager.bronze = int.Parse(infinite.Attributes["bronze"].Value);
		levelManager.silver = int.Parse(infinite.Attributes["silver"].Value);
		levelManager.gold = int.Parse(infinite.Attributes["gold"].Value);
		
		return levelManager;
	}
	/// <summary>
	/// A missing file is logged and yields an empty manager with zero thresholds, not an exception.
	/// </summary>
	static LevelManager LoadFromFile(string path)
	{
		Debug.Log("Loading level data from " + path);
		LevelManager levelManager = new LevelManager();
		
		if(File.Exists(path))
			levelManager = LoadFromText(File.ReadAllText(path));
		else
			Debug.LogError("Level data not found.");
		
		return levelManager;
	}
	
	public LevelDetails this[int index] {get{return _levels[index];}}
	/// <summary>
	/// An unknown name gives index -1, which makes the list indexer throw
	/// `ArgumentOutOfRangeException`.
	/// </summary>
	public LevelDetails this[string levelName] {get{return _levels[IndexOf(levelName)];}}
	/// <summary>
	/// Builds a new array on every read, in level order.
	/// </summary>
	public string[] levelNames {get {
			string[] levelNames = new string[_levels.Count];
			for(int i = 0; i < levelNames.Length; i++) levelNames[i] = _levels[i].name;
			return levelNames;
		}}
	public int Count {get{return _levels.Count;}}
	/// <summary>
	/// Set only when `LoadLevel` finds a valid index.
	/// </summary>
	public string LastRequestedLevel {get; private set;}
	
	public bool Contains(string levelName) {return IndexOf(levelName) != -1;}
	/// <summary>
	/// Linear, case-sensitive search; returns -1 when the name is absent.
	/// </summary>
	public int IndexOf(string levelName)
	{
		for(int i = 0; i < _levels.Count; i ++)
			if(_levels[i].name == levelName) return i;
		return -1;
	}
	
	public void LoadLevel(string name)
	{
		LoadLevel(IndexOf(name));
	}
	/// <summary>
	/// Space levels get portrait orientation and all others landscape, locking rotation first. An
	/// invalid index, including -1 from an unknown name, lands in the catch block, which falls back
	/// to a landscape `Loading.Load()` with no level name.
	/// </summary>
	public void LoadLevel(int index)
	{
		try 
		{
			LevelDetails ld = _levels[index];
			switch(ld.type)
			{
				case LevelType.Space:
				ScreenRotationManager.Lock();
				Screen.orientation = ScreenRotationManager.preferredPortrait;
				break;
				
				default:
				ScreenRotationManager.Lock();
				Screen.orientation = ScreenRotationManager.preferredLandscape;
				break;
			}
			LastRequestedLevel = ld.name;
			Loading.Load(ld.name);
		}
		catch(System.ArgumentOutOfRangeException)
		{
			Debug.LogWarning(string.Format("Level {0} is not in manager.", index));
			Screen.orientation = ScreenRotationManager.preferredLandscape;
			Loading.Load();
		}
	}

	/// <summary>
	/// True if any threshold is reached from below. With 100/200/300: 150→250 crosses silver
	/// (true), 250→250 is false, and downward moves never count.
	/// </summary>
	public bool CrossesMedal(int oldValue, int newValue)
	{
		return 
			(oldValue < bronze && newValue >= bronze) ||
				(oldValue < silver && newValue >= silver) ||
				(oldValue < gold && newValue >= gold);
	}

	public IEnumerator<LevelDetails> GetEnumerator() {return _levels.GetEnumerator();}
	/// <summary>
	/// A level whose name is already present is silently ignored, so the first entry wins.
	/// </summary>
	void Add(LevelDetails ld)
	{
		if(!Contains(ld.name)) _levels.Add(ld);
	}
}
