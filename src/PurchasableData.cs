/*
 * Loads shop items from an XML file in streaming assets into a singleton dictionary keyed by item
 * name. As with the level data, the first read of `instance` makes a nested holder's static
 * constructor read the file synchronously. The `InstanceFromDefaultPath` coroutine can instead
 * fetch the text with `WWW` and replace the instance. Lookups by id return null for unknown ids,
 * and enumeration yields the items themselves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class PurchasableData : IEnumerable<PurchasableItem>
{
	const string purchaseFileName = "PurchasableItems.xml";
	
	/// <summary>
	/// Keys are the `name` attribute exactly as written and are case-sensitive. A duplicate name
	/// makes `Add` throw, which aborts the whole load.
	/// </summary>
	Dictionary<string,PurchasableItem> items;
	PurchasableData() { items = new Dictionary<string, PurchasableItem>();}
	
	IEnumerator IEnumerable.GetEnumerator (){ return items.Values.GetEnumerator(); }
	static string _path = null;

	/// <summary>
	/// Defers the file load until `instance` is first read.
	/// </summary>
	sealed class PurchasableDataInstance
	{
		// Explicit static constructor to tell C# compiler
		// not to mark type as beforefieldinit
		static PurchasableDataInstance()
		{
			instance = PurchasableData.LoadFromPath(PurchasableData.LocalPath);
		}
		
		internal static PurchasableData instance = null;
	}
	public static PurchasableData instance
	{
		get { return PurchasableDataInstance.instance; }
		private set { PurchasableDataInstance.instance = value; }
	}
	/// <summary>
	/// Cached after the first build; an empty cached value would be rebuilt.
	/// </summary>
	public static string LocalPath {
		get {
			if(string.IsNullOrEmpty(_path)){
				_path = Path.Combine(Application.streamingAssetsPath, purchaseFileName);
			}
			return _path;
		}
	}
	
	/// <summary>
	/// Returns null rather than throwing, so callers must check before use.
	/// </summary>
	public PurchasableItem this[string id] {get { return Contains(id) ? items[id] : null;}}
	
	/// <summary>
	/// Run as a coroutine. Setting `instance` first triggers the holder's static constructor, so
	/// the file load is attempted before the fetched text replaces it.
	/// </summary>
	public static System.Collections.IEnumerator InstanceFromDefaultPath()
	{
		WWW loader = new WWW(LocalPath);
		yield return loader;
		InstanceFromText(loader.text);
	}
	static void InstanceFromText(string text)
	{
		instance = LoadFromText(text);
	}
	/// <summary>
	/// Optional string attributes default to empty, and the flags default to false, including when
	/// their text is unreadable. `name`, `dialog`, `cost`, `switch` and `info` are required: a
	/// missing one throws `NullReferenceException`, and bad `cost` or `switch` text throws
	/// `FormatException`.
	/// </summary>
	static PurchasableData LoadFromText(string text)
	{
		PurchasableData purchaseData = new PurchasableData();
		XmlDocument document = new XmlDocument();
		// With no resolver, external references in the text are not fetched.
		document.XmlResolver = null;
		
		document.LoadXml(text);
		
		XmlNodeList itemList = document.GetElementsByTagName("item");
		
		foreach(XmlNode node in itemList)
		{
			string group = string.Empty;
			XmlAttribute groupAttr = node.Attributes["group"];
			if(groupAttr != null) group = groupAttr.Value;
			
			string requiredModifier = string.Empty;
			XmlAttribute requiredModifierAttr = node.Attributes["prerequisite"];
			if(requiredModifierAttr != null) requiredModifier = requiredModifierAttr.Value;
			
			string obsoletedBy = string.Empty;
			XmlAttribute obsoletedByAttr = node.Attributes["obsoletedby"];
			if(obsoletedByAttr != null) obsoletedBy = obsoletedByAttr.Value;
			
			string supersededBy = string.Empty;
			XmlAttribute supersededByAttr = node.Attributes["supersededby"];
			if(supersededByAttr != null) supersededBy = supersededByAttr.Value;

			bool removesAds = false;
			XmlAttribute removesAdsAttr = node.Attributes["removesads"];
			if(removesAdsAttr != null) bool.TryParse(removesAdsAttr.Value, out removesAds);

			bool consumeImmediately = false;
			XmlAttribute consumeImmediatelyAttr = node.Attributes["consumeimmediately"];
			if(consumeImmediatelyAttr != null) bool.TryParse(consumeImmediatelyAttr.Value, out consumeImmediately);

			// `platforms` is a comma list matched case-sensitively after trimming. For example,
			// "Android, IPhonePlayer" gives two entries. Unknown names are logged and skipped, and
			// an empty result means no restriction.
			List<RuntimePlatform> exclusivePlatforms = new List<RuntimePlatform>();
			XmlAttribute exclusivePlatformsAttr = node.Attributes["platforms"];
			if(exclusivePlatformsAttr != null)
			{
				string[] platforms = exclusivePlatformsAttr.Value.Split(',');
				foreach(string platform in platforms)
				{
					string platformName = platform.Trim();
					try
					{
						RuntimePlatform p = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platformName, false);
						exclusivePlatforms.Add(p);
					}
					catch(ArgumentException)
					{
						Debug.LogError("Unknown Platform");
					}
				}
			}
			
			purchaseData.items.Add(
				node.Attributes["name"].Value,
				new PurchasableItem(
					node.Attributes["name"].Value,
					node.Attributes["dialog"].Value,
					int.Parse(node.Attributes["cost"].Value),
					bool.Parse(node.Attributes["switch"].Value),
					node.Attributes["info"].Value,
					group,requiredModifier,obsoletedBy,supersededBy,removesAds,consumeImmediately,
					exclusivePlatforms.ToArray()));
		}
		
		return purchaseData;
	}
	/// <summary>
	/// A missing file is logged and yields an empty set, so every lookup returns null.
	/// </summary>
	static PurchasableData LoadFromPath(string path)
	{
		PurchasableData purchaseData = new PurchasableData();
		
		if(File.Exists(path)) purchaseData = LoadFromText(File.ReadAllText(path));
		else Debug.LogError("Purchasable Items data not found.");
		
		return purchaseData;
	}
	
	public bool Contains(string id) { return items.ContainsKey(id); }
	
	public IEnumerator<PurchasableItem> GetEnumerator() {return items.Values.GetEnumerator();}
}
