// Stand-in for the Google in-app billing plug-in. It answers on a later frame, never at once,
// and answers unpaid: billing is supported, the inventory holds no purchases and no products,
// and every purchase fails. Only a test's own call (SellForTests) makes it sell.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

public class GooglePurchase
{
	public string productId;
	public override string ToString() { return "GooglePurchase " + productId; }
}

public class GoogleSkuInfo
{
	public string title;
	public string productId;
	public string price;
	public string description;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void InventoryQueried(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
	internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	internal static void ConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
	static readonly HashSet<string> owned = new HashSet<string>();
	static bool sells;

	/// <summary>For tests only: from now on purchases succeed and are owned until consumed.</summary>
	internal static void SellForTests(bool value) { sells = value; if (!value) owned.Clear(); }

	/// <summary>
	/// The key is ignored, unlike the real plug-in, which uses it to check purchase signatures;
	/// billingNotSupportedEvent is never raised.
	/// </summary>
	public static void init(string publicKey) { Host.NextFrame(GoogleIABManager.BillingSupported); }

	/// <summary>
	/// The skus are ignored and no product details come back, whereas the real plug-in returns
	/// details for the skus it is given.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>();
		foreach (var id in owned) purchases.Add(new GooglePurchase { productId = id });
		Host.NextFrame(() => GoogleIABManager.InventoryQueried(purchases, new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		if (!sells) { Host.NextFrame(() => GoogleIABManager.PurchaseFailed("The purchase was not paid for.")); return; }
		owned.Add(sku);
		Host.NextFrame(() => GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku }));
	}

	public static void consumeProduct(string sku)
	{
		if (!owned.Remove(sku)) { Host.NextFrame(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku)); return; }
		Host.NextFrame(() => GoogleIABManager.ConsumeSucceeded(new GooglePurchase { productId = sku }));
	}
}
