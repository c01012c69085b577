using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Tips shown in levels, read from SurvivalTips.xml: each tip for one environment, or for all when
/// it names none. "_" in a tip breaks the line.
/// </summary>
public sealed class SurvivalTips {
	private const string tipsFileName = "SurvivalTips.xml";

	private readonly List<KeyValuePair<string, string>> tips = new List<KeyValuePair<string, string>>();

	SurvivalTips() {}

	sealed class SurvivalTipsInstance {
		static SurvivalTipsInstance() {
			instance = SurvivalTips.LoadFromPath(SurvivalTips.LocalPath);
		}

		internal static SurvivalTips instance = null;
	}

	public static SurvivalTips instance {
		get { return SurvivalTipsInstance.instance; }
		private set { SurvivalTipsInstance.instance = value; }
	}

	public static string LocalPath {
		get { return Path.Combine(Application.streamingAssetsPath, tipsFileName); }
	}

	public static System.Collections.IEnumerator InstanceFromDefaultPath() {
		WWW loader = new WWW(LocalPath);
		yield return loader;
		instance = LoadFromText(loader.text);
	}

	static SurvivalTips LoadFromText(string text) {
		SurvivalTips survivalTips = new SurvivalTips();
		if(string.IsNullOrEmpty(text)) return survivalTips;
		XmlDocument document = new XmlDocument();
		document.XmlResolver = null;
		document.LoadXml(text);
		foreach(XmlNode node in document.GetElementsByTagName("tip")) {
			XmlAttribute environment = node.Attributes["environment"];
			survivalTips.tips.Add(new KeyValuePair<string, string>(environment == null ? string.Empty : environment.Value, node.Attributes["text"].Value));
		}
		return survivalTips;
	}

	static SurvivalTips LoadFromPath(string path) {
		if(File.Exists(path)) return LoadFromText(File.ReadAllText(path));
		Debug.LogError("Survival tips data not found.");
		return new SurvivalTips();
	}

	/// <summary>
	/// A random tip for the environment or for every environment; never null, empty when there is
	/// none.
	/// </summary>
	public string FindRandomTipForEnvironment(LevelEnvironment environment) {
		var fitting = tips.FindAll(t => t.Key == string.Empty || t.Key == environment.ToString());
		if(fitting.Count == 0) return string.Empty;
		return fitting[Random.Range(0, fitting.Count)].Value;
	}
}
