/*
 * Holds one shop entry as read from the item XML. The fields are public and mutable, so `cost` can
 * be rewritten at runtime. `IsPlatformAllowed` filters the item by platform.
 */
using UnityEngine;

public class PurchasableItem
{
	public string id;
	public string dialogName;
	public string infoText;
	public int cost;
	public bool canSwitch;
	public string group;
	public string prerequisite;
	public string obsoletedBy;
	public string supersededBy;
	public bool removesAds;
	public bool consumeImmediately;
	public RuntimePlatform[] exclusivePlatforms;
	
	public PurchasableItem(string idName, string itemDialogName, int itemCost, 
	                       bool itemSwitchable, string info, string group, string prerequisite, string obsoletedBy,
						   string supersededBy, bool removesAds, bool consumeImmediately, RuntimePlatform[] exclusivePlatforms)
	{
		id = idName;
		dialogName = itemDialogName;
		cost = itemCost;
		canSwitch = itemSwitchable;
		infoText = info;
		this.group = group;
		this.prerequisite = prerequisite;
		this.obsoletedBy = obsoletedBy;
		this.supersededBy = supersededBy;
		this.removesAds = removesAds;
		this.consumeImmediately = consumeImmediately;
		this.exclusivePlatforms = exclusivePlatforms;
	}

	/// <summary>
	/// A null or empty list allows every platform; otherwise it does a linear search. With
	/// [Android], Android gives true and IPhonePlayer false.
	/// </summary>
	public bool IsPlatformAllowed(RuntimePlatform platform)
	{
		bool found = exclusivePlatforms == null || exclusivePlatforms.Length == 0;
		for (int i = 0; !found && i < exclusivePlatforms.Length; i++)
			if (exclusivePlatforms[i] == platform)
				found = true;
		return found;
	}
}
