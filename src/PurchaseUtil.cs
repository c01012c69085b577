/*
 * Coordinates purchases for the game. Real-money purchases go through the billing plugin, whose
 * event handlers are attached lazily; flags ensure each group of handlers is attached once. Orb
 * purchases show confirmation dialogs and deduct from `GameProgress`, and levels can be gated
 * behind purchases. Billing calls do nothing until the billing-supported event sets
 * `purchasingAllowed`, and that event itself triggers the product query. Progress is saved after
 * each completed orb or real-money purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class PurchaseUtil
{
	public const string USE_ORBS = "Use Orbs";
	public const string ANALYTICS_EVENT_PURCHASE = "Purchase";
	public const string ANALYTICS_PARAMETER_ITEM = "Item";
	public const string ANALYTICS_PARAMETER_TOTAL_ORBS = "Total Orbs";

	/// <summary>
	/// When true, billing errors are also shown as dialogs; otherwise they are only logged or
	/// ignored.
	/// </summary>
	public static bool showErrors = false;

	/// <summary>
	/// Keyed by the item id as written in the item data, while the store uses lowercased ids.
	/// </summary>
	private static Dictionary<string, PurchasableRealMoneyItem> realMoneyItems = new Dictionary<string, PurchasableRealMoneyItem>();

	/// <summary>
	/// Each of these flags is set after the first call of its method. `purchaseRequested` and
	/// `restoreRequested` together make sure the purchase handlers are attached only once,
	/// whichever of the two methods runs first.
	/// </summary>
	private static bool productsRequested = false;
	private static bool restoreRequested = false;
	private static bool purchaseRequested = false;
	private static bool initRequested = false;
	/// <summary>
	/// Changed only by the billing support events; until the supported event arrives, queries are
	/// skipped and purchases end at once.
	/// </summary>
	private static bool purchasingAllowed = false;

	public static bool PurchaseInProgress { get; private set; }
	public static bool RestoreInProgress { get; private set; }

	public static bool InProgress { get { return PurchaseInProgress || RestoreInProgress; } }

	#region Initialization

	/// <summary>
	/// Only the first call subscribes and starts billing; later calls do nothing.
	/// </summary>
	private static void Init()
	{
		if (!initRequested)
		{
			GoogleIABManager.billingSupportedEvent += () =>
			{
				purchasingAllowed = true;

				RequestRealMoneyItems();
			};

			GoogleIABManager.billingNotSupportedEvent += (reason) =>
			{
				purchasingAllowed = false;

				if (showErrors)
					UserDialog.ShowDialog("Not Supported", reason, "Dismiss");
			};

			GoogleIAB.init(AndroidUtility.billingIdentifier);
		}

		initRequested = true;
	}

	#endregion

	#region GetProductDetails

	public static event Action RealMoneyItemsUpdated;

	/// <summary>
	/// Each call ensures billing is started and subscribes the inventory handlers once. The
	/// inventory is queried only when billing is allowed, and negative-cost items are treated as
	/// real-money products, sent with lowercased ids.
	/// </summary>
	public static void RequestRealMoneyItems()
	{
		Init();

		if (!productsRequested)
		{
			GoogleIABManager.queryInventorySucceededEvent += (history, products) =>
			{
				foreach (var product in products)
				{
					string title = product.title;
					// Cuts the title before its last '(' and the one character before it, so "Tome
					// Pages (Game)" becomes "Tome Pages".
					int index = title.LastIndexOf('(');
					if (index != -1)
						title = title.Substring(0, index - 1);

					// Maps the store's lowercased id back to the item's own id; `First` throws if
					// no item matches.
					realMoneyItems[PurchasableData.instance.Where(item =>
						item.id.ToLower() == product.productId).Select(item => item.id).First()] =
							new PurchasableRealMoneyItem(
								product.productId,
								title,
								product.price,
								product.description);
				}

				if (RealMoneyItemsUpdated != null)
					RealMoneyItemsUpdated();

				// Just in case, take over everything we have.
				foreach (var item in history)
					GooglePurchaseSucessfull(item);

				RestoreInProgress = false;

				if (RealMoneyItemsRestored != null)
					RealMoneyItemsRestored();
			};

			GoogleIABManager.queryInventoryFailedEvent += (reason) =>
			{
				RestoreInProgress = false;

				Debug.Log("Failed to query inventory: " + reason);

				if (RealMoneyItemsRestored != null)
					RealMoneyItemsRestored();

				if (showErrors)
					UserDialog.ShowDialog("Error", reason, "Dismiss");
			};
		}

		if (purchasingAllowed)
		{
			GoogleIAB.queryInventory(PurchasableData.instance.Where(item => item.cost < 0).Select(item => item.id.ToLower()).ToArray());
		}

		productsRequested = true;
	}

	/// <summary>
	/// Throws `KeyNotFoundException` until the inventory query has filled the entry.
	/// </summary>
	public static PurchasableRealMoneyItem GetRealMoneyProduct(string id)
	{
		return realMoneyItems[id];
	}

	#endregion

	#region Purch, Restore, and PostPurchase

	/// <summary>
	/// `PurchaseInProgress` is set before anything else. When billing is not allowed it is cleared
	/// at once, and no event fires.
	/// </summary>
	public static void PurchaseRealMoneyItem(string id)
	{
		PurchaseInProgress = true;

		if (!purchaseRequested && !restoreRequested)
		{
			GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumeSucceed;
			GoogleIABManager.consumePurchaseFailedEvent += GooglePurchaseFailed;
			GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucessfull;
			GoogleIABManager.purchaseFailedEvent += GooglePurchaseFailed;
		}

		if (purchasingAllowed)
		{
			GoogleIAB.purchaseProduct(id.ToLower());
		}
		else
		{
			PurchaseInProgress = false;
		}

		purchaseRequested = true;
	}

	/// <summary>
	/// Restores by querying the inventory; only the inventory success or failure handler clears
	/// `RestoreInProgress`.
	/// </summary>
	public static void RestoreRealMoneyItems()
	{
		RestoreInProgress = true;

		if (!restoreRequested && !purchaseRequested)
		{
			GoogleIABManager.consumePurchaseSucceededEvent += GoogleConsumeSucceed;
			GoogleIABManager.consumePurchaseFailedEvent += GooglePurchaseFailed;
			GoogleIABManager.purchaseSucceededEvent += GooglePurchaseSucessfull;
			GoogleIABManager.purchaseFailedEvent += GooglePurchaseFailed;
		}

		RequestRealMoneyItems();

		restoreRequested = true;
	}

	public static event Action<string> RealMoneyItemPurchased;
	public static event Action RealMoneyItemsRestored;
	/// <summary>
	/// The analytics event is logged only when at least one listener is subscribed.
	/// </summary>
	private static void OnRealMoneyItemPurchased(string id)
	{
		if (RealMoneyItemPurchased != null)
		{
			FlurryWrapper.LogEvent(ANALYTICS_EVENT_PURCHASE, new Dictionary<string, string>
			{ { ANALYTICS_PARAMETER_ITEM, id } });
			RealMoneyItemPurchased(id);
		}
	}

	/// <summary>
	/// Handles both new purchases and replayed history. With no listener, it only clears the
	/// progress flag. Items marked to consume immediately stay in progress until the consume
	/// succeeds, which then reports them; other items are reported and saved right away.
	/// </summary>
	private static void GooglePurchaseSucessfull(GooglePurchase purchase)
	{
		PurchaseInProgress = false;

		if (RealMoneyItemPurchased != null)
		{
			var purchaseItem = PurchasableData.instance[PurchasableData.instance.Where(item => item.id.ToLower() == purchase.productId).Select
							(item => item.id).First()];

			if (purchaseItem.consumeImmediately)
			{
				PurchaseInProgress = true;
				GoogleIAB.consumeProduct(purchase.productId);
			}
			else
			{
				OnRealMoneyItemPurchased(PurchasableData.instance.Where(item =>
					item.id.ToLower() == purchase.productId).Select(item => item.id).First());
				SaveProgress();
			}
		}
	}

	/// <summary>
	/// Shared by purchase and consume failures.
	/// </summary>
	private static void GooglePurchaseFailed(string reason)
	{
		PurchaseInProgress = false;

		Debug.Log("Purchase failed: " + reason);

		if (showErrors)
			UserDialog.ShowDialog("Error", reason, "Dismiss");
	}

	private static void GoogleConsumeSucceed(GooglePurchase purchase)
	{
		PurchaseInProgress = false;

		OnRealMoneyItemPurchased(PurchasableData.instance.Where(item =>
			item.id.ToLower() == purchase.productId).Select(item => item.id).First());
		SaveProgress();
	}

	#endregion

	#region Purchase

	/// <summary>
	/// Checks run in order: unknown id, already owned, enough orbs, shop redirect allowed, debug
	/// build, plain notice. For example, cost 500 with 300 orbs, no redirect and a release build
	/// shows only "You need 500 orbs!".
	/// </summary>
	public static void MakePurchase(string id, Action purchaseCall, bool canGoToCrowmart, Action orbCall = null)
	{
		PurchasableItem purchaseItem = PurchasableData.instance[id];
		if (purchaseItem != null)
		{
			if (!GameProgress.instance.IsPurchaseStored(purchaseItem.id))
			{
				if (GameProgress.instance.orbsCollected >= purchaseItem.cost)
				{
					UserDialog.ShowDialog(purchaseItem.dialogName,
						string.Format("{0} Get for {1} orbs?", purchaseItem.infoText, purchaseItem.cost),
						"Cancel",
						new DialogAction(USE_ORBS, () => 
					{
						Purchase(purchaseItem.id, purchaseItem.cost, purchaseCall, orbCall);
						SaveProgress();
					}));
				}
				else if (canGoToCrowmart)
				{
					UserDialog.ShowDialog(purchaseItem.dialogName,
						string.Format("{0} You need {1} orbs! Go to Crow Mart to buy more orbs?", purchaseItem.infoText,
							purchaseItem.cost),
						"Cancel",
						new DialogAction("Crowmart", () =>
					{
						// Asks for the orb tab of the shop menu, then reloads through the loading
						// scene.
						ModeSelect.requestedMode = typeof(CrowmartMenu);
						CrowmartMenu.requestedTab = "Orb";
						Loading.Load();
					}));
				}
				else if (Debug.isDebugBuild)
				{
					UserDialog.ShowDialog(purchaseItem.dialogName,
						string.Format("{0} You need {1} orbs!", purchaseItem.infoText, purchaseItem.cost),
						"Cancel",
						new DialogAction("Gimme Orbs", () =>
						{
							 Debug.Log("1000 Orbs Added.");
							 // Adds orbs without saving progress.
							 GameProgress.instance.orbsCollected += 10000;
							 if (orbCall != null)
								 orbCall();
						}));
				}
				else
				{
					UserDialog.ShowDialog(purchaseItem.dialogName,
						string.Format("{0} You need {1} orbs!", purchaseItem.infoText, purchaseItem.cost),
						"Cancel");
				}

			}
			else
			{
				UserDialog.ShowDialog(purchaseItem.dialogName, "You already have this!", "Cancel");
			}
		}
		else
		{
			UserDialog.ShowDialog("Error", "Item ID not found!", "Cancel");
		}
	}

	/// <summary>
	/// A page can be bought with orbs or unlocked by the real-money all-pages item; that second
	/// route needs no orbs. A null id shows an error.
	/// </summary>
	public static void MakeTomePurchase(string id, int orbCost, Action purchaseCall, string allPagesPurchaseName, Action orbCall = null)
	{
		if (id != null)
		{
			if (!GameProgress.instance.IsTomePagePurchased(id))
			{
				if (GameProgress.instance.orbsCollected >= orbCost)
				{
					UserDialog.ShowDialog("Tome",
						string.Format("Get {0} early for {1} orbs? Or get all pages?", id, orbCost),
						"Cancel",
						new DialogAction("Get Page", () =>
					{
						Purchase(id, orbCost, purchaseCall, orbCall);
						SaveProgress();
					}),
						new DialogAction("Purchase All Pages", () =>
					{
						PurchaseRealMoneyItem(allPagesPurchaseName);
					}));
				}
				else
				{
					UserDialog.ShowDialog("Tome",
						string.Format("You do not have enough orbs to get {0} early for {1}. Get all pages instead?", id, orbCost),
						"Cancel",
						new DialogAction("Get All Pages", () =>
					{
						PurchaseRealMoneyItem(allPagesPurchaseName);
					}));
				}
			}
			else
			{
				UserDialog.ShowDialog("Tome", "You already have this page!", "Cancel");
			}
		}
		else
		{
			UserDialog.ShowDialog("Error", "Page does not exist!", "Cancel");
		}
	}

	/// <summary>
	/// Flips the active state and saves.
	/// </summary>
	public static void TogglePurchase(string id)
	{
		if (GameProgress.instance.IsPurchaseActive(id))
		{
			GameProgress.instance.SetPurchaseActive(id, false);
		}
		else
		{
			GameProgress.instance.SetPurchaseActive(id, true);
		}

		SaveProgress();
	}

	#endregion

	#region Level Loading

	/// <summary>
	/// Collects the purchase names of levels up to and including this one, and checks the last,
	/// which is the nearest gate at or before it. For levels A, B("P1"), C, D("P2"), C checks "P1".
	/// An unknown name matches no level and returns true.
	/// </summary>
	public static bool CheckLevelAccessPurchase(string levelName)
	{
		IEnumerable<string> purchaseNames = LevelManager.instance.Where(level => LevelManager.instance.IndexOf(level.name) <= LevelManager.instance.IndexOf(levelName)
			&& !string.IsNullOrEmpty(level.purchase)).Select(level => level.purchase);

		if (purchaseNames.Count() > 0)
		{
			return GameProgress.instance.IsPurchaseOrSuperStored(purchaseNames.Last());
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Each reveal price is recomputed from the uncollected hidden items, so 3 uncollected hearts
	/// cost 1200. Both data sets must be loaded, the three reveal items must exist, and
	/// transmission item names must parse as slide names, or this throws.
	/// </summary>
	public static void UpdateDynamicPrices()
	{
		//Heart cost: 400 each
		PurchasableData.instance["RevealHearts"].cost = LevelManager.instance.Where
		(levelDetails => levelDetails.hidden == LevelHidden.Heart && !GameProgress.instance.IsHeartCollected(levelDetails.hiddenItemName)).Count() * 400;

		//Extra collection: 250 each
		PurchasableData.instance["RevealCollection"].cost = LevelManager.instance.Where
		(levelDetails => levelDetails.hidden == LevelHidden.Collection && !GameProgress.instance.IsItemCollected(levelDetails.hiddenItemName)).Count() * 250;

		//Pedestal value: 200 each
		PurchasableData.instance["RevealTransmissions"].cost = LevelManager.instance.Where
		(levelDetails => levelDetails.hidden == LevelHidden.Transmission && !GameProgress.instance.IsPedestalFound(
			(PedestalSlideshow.SetSlides)Enum.Parse(typeof(PedestalSlideshow.SetSlides), levelDetails.hiddenItemName))).Count() * 200;
	}

	/// <summary>
	/// A free or owned level loads directly. Otherwise the gate scene named after the purchase is
	/// loaded in landscape, with the index stored for it. An out-of-range index loads with no name.
	/// </summary>
	private static void LoadGateOrLevel(int index)
	{
		if (0 <= index && index < LevelManager.instance.Count)
		{
			string purchaseName = LevelManager.instance[index].purchase;
			if (string.IsNullOrEmpty(purchaseName) || GameProgress.instance.IsPurchaseOrSuperStored(purchaseName))
			{
				LevelManager.instance.LoadLevel(index);
			}
			else
			{
				ScreenRotationManager.Lock();
				Screen.orientation = ScreenRotationManager.preferredLandscape;
				Gate.levelIndex = index;
				Loading.Load(purchaseName);
			}
		}
		else
		{
			Loading.Load();
		}
	}

	public static void LoadGateOrLevel(string levelName)
	{
		LoadGateOrLevel(LevelManager.instance.IndexOf(levelName));
	}

	/// <summary>
	/// The current level is found by the loaded scene name; after the last level, index equals
	/// `Count`, which falls back to `Loading.Load()`.
	/// </summary>
	public static void LoadNextGateOrLevel()
	{
		int currentIndex = LevelManager.instance.IndexOf(Application.loadedLevelName);
		if (currentIndex != -1)
		{
			LoadGateOrLevel(currentIndex + 1);
		}
		else
		{
			Loading.Load();
		}
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Does not check the balance; callers do that first. The analytics event records the total
	/// before the deduction, and saving is left to the caller.
	/// </summary>
	static void Purchase(string id, int orbCost, Action purchaseCall, Action orbCall = null)
	{
		FlurryWrapper.LogEvent(ANALYTICS_EVENT_PURCHASE, new Dictionary<string, string>
		{
			{ ANALYTICS_PARAMETER_ITEM, id },
			{ ANALYTICS_PARAMETER_TOTAL_ORBS, GameProgress.instance.orbsCollected.ToString() }
		});
		GameProgress.instance.orbsCollected -= orbCost;
		if (purchaseCall != null)
			purchaseCall();
		if (orbCall != null)
			orbCall();
	}

	private static void SaveProgress()
	{
		GameProgress.instance.Save();
	}

	#endregion
}
