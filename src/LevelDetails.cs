/*
 * Holds the fixed description of one level as set by its constructor: name, type, environment, the
 * kind and name of its hidden item, whether it can be skipped, a purchase id and a display name.
 */
using UnityEngine;
using System.Xml.Serialization;

public class LevelDetails
{
	public string name;
	public LevelType type;
	public LevelEnvironment environment;
	public LevelHidden hidden;
	public bool skippable;
	public string hiddenItemName;
	public string purchase;
	public string friendlyName;

	public LevelDetails( string newName,
					 LevelType newType,
					 LevelEnvironment newEnvironment,
					 LevelHidden newHidden,
					 string newHiddenItemName,
					 bool newSkippable,
					 string newPurchase,
					 string friendlyName ) {
		name = newName;
		type = newType;
		environment = newEnvironment;
		hidden = newHidden;
		hiddenItemName = newHiddenItemName;
		skippable = newSkippable;
		purchase = newPurchase;
		this.friendlyName = friendlyName;
	}
	
	public string FriendlyNameOrName
	{
		get {
			// Falls back to name when friendlyName is null or "".
			return string.IsNullOrEmpty(this.friendlyName) ?
				this.name :
					this.friendlyName;
		}
	}
}
