/*
 * The shop screen. Load prepares the textures and font, refreshes prices, listens for store
 * purchases and then calls Build. Build throws away every sprite and text it made before and lays
 * the screen out again from the current tab and the player's progress. Tab taps, switches, store
 * purchases and orb purchases all end by calling Build again, so the screen always comes from
 * stored state. The sprites and texts lists own what Build made, and CleanUp empties them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop. Its tabs list the items of PurchasableData: real-money items under Orb, the babies
/// and their skins under Baby, and the other orb-priced items under Assist. A tap buys through
/// PurchaseUtil, or switches an owned item that can be switched.
/// </summary>
public class CrowmartMenu : MenuBase {
	/// <summary>
	/// The tab to open on ("Orb", "Baby" or "Assist"), or null for the first.
	/// </summary>
	public static string requestedTab;

	/// <summary>
	/// Tab order sets the button x as -0.3 + 0.3 * index, so Orb sits at -0.3, Baby at 0 and Assist
	/// at 0.3.
	/// </summary>
	private static readonly string[] tabs = { "Orb", "Baby", "Assist" };

	public string configName = "Crowmart";

	private string currentTab = "Orb";
	private UIText _font;
	/// <summary>
	/// Every sprite and text Build makes goes in these lists, so CleanUp can destroy them before a
	/// rebuild or on leaving.
	/// </summary>
	private readonly List<UISprite> sprites = new List<UISprite>();
	private readonly List<UITextInstance> texts = new List<UITextInstance>();

	public override void Load() {
		if(cameraTarget != null) Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();
		_font = new UIText(_commonManager, font1Name, font1Tex);

		PurchaseUtil.UpdateDynamicPrices();
		// Removing before adding keeps a single subscription when Load runs again, so one purchase
		// is not added twice.
		PurchaseUtil.RealMoneyItemPurchased -= RealMoneyItemPurchased;
		PurchaseUtil.RealMoneyItemPurchased += RealMoneyItemPurchased;
		PurchaseUtil.RequestRealMoneyItems();

		currentTab = requestedTab ?? tabs[0];
		// The request is used up once, so a later visit opens on the first tab.
		requestedTab = null;
		state = ShowState.Primary;
		Build();
	}

	protected void OnDestroy() {
		PurchaseUtil.RealMoneyItemPurchased -= RealMoneyItemPurchased;
	}

	void RealMoneyItemPurchased(string id) {
		GameProgress.instance.AddPurchase(id);
		// A purchase is stored even while the shop is hidden; only the screen refresh waits for
		// the Primary state.
		if(state == ShowState.Primary) Build();
	}

	static bool InTab(PurchasableItem item, string tab) {
		// The baby groups are checked first, so a baby or skin lands under Baby whatever its
		// price.
		if(item.group == "Baby" || item.group == "BabySkin") return tab == "Baby";
		if(item.cost < 0) return tab == "Orb";
		// The level skip is the lose screen's skip of one level, not a stored purchase.
		return tab == "Assist" && item.cost > 0 && !IsGatePurchase(item.id) && item.id != "LevelSkip";
	}

	static bool IsGatePurchase(string id) {
		// Purchases that unlock a level are sold on their gate scene, not in the shop.
		foreach(LevelDetails level in LevelManager.instance) {
			if(level.purchase == id) return true;
		}
		return false;
	}

	IEnumerable<PurchasableItem> Offered() {
		GameProgress progress = GameProgress.instance;
		foreach(PurchasableItem item in PurchasableData.instance) {
			// The filters are lazy and run again on every Build. An item with a prerequisite shows
			// once that purchase, or one superseding it, is owned.
			if(InTab(item, currentTab) && item.IsPlatformAllowed(Application.platform) && !progress.IsPurchaseObsolete(item.id)
			   && (string.IsNullOrEmpty(item.prerequisite) || progress.IsPurchaseOrSuperStored(item.prerequisite))) {
				yield return item;
			}
		}
	}

	string Label(PurchasableItem item) {
		GameProgress progress = GameProgress.instance;
		// A cost of 50 reads "50 orbs". A stored item that can be switched reads "Name ON" or
		// "Name OFF" instead of a price.
		string price = item.cost >= 0 ? item.cost + " orbs" : RealMoneyPrice(item.id);
		if(progress.IsPurchaseStored(item.id)) {
			return item.dialogName + (item.canSwitch ? (progress.IsPurchaseActive(item.id) ? " ON" : " OFF") : " OWNED");
		}
		return item.dialogName + " " + price;
	}

	static string RealMoneyPrice(string id) {
		try {
			return PurchaseUtil.GetRealMoneyProduct(id).FormattedPrice;
		}
		catch(KeyNotFoundException) {
			return "(store)";
		}
	}

	void Build() {
		CleanUp();
		sprites.Add(CreateBackButton(_commonManager, "back.png"));
		Text("Orbs: " + GameProgress.instance.orbsCollected, 0f, -0.42f);

		for(int i = 0; i < tabs.Length; i++) {
			string tab = tabs[i];
			UIButton tabButton = BuildButton(_manager, "tab_" + tab + ".png", UIxAnchor.Center, UIyAnchor.Center, -0.3f + 0.3f * i, -0.3f);
			tabButton.color = tab == currentTab ? Color.white : Color.gray;
			// Each loop pass declares its own tab, so every button's closure keeps its own tab.
			AttatchAnimations(tabButton, () => { currentTab = tab; Build(); });
			sprites.Add(tabButton);
			Text(tab, -0.3f + 0.3f * i, -0.3f).parentUIObject = tabButton;
		}

		int row = 0;
		foreach(PurchasableItem item in Offered()) {
			PurchasableItem offered = item;
			// Rows are 0.1 apart from -0.15, so the fourth item sits at 0.15.
			float y = -0.15f + 0.1f * row++;
			UIButton itemButton = BuildButton(_manager, "shop_item.png", UIxAnchor.Center, UIyAnchor.Center, 0f, y);
			AttatchAnimations(itemButton, () => Buy(offered));
			sprites.Add(itemButton);
			Text(Label(item), 0f, y).parentUIObject = itemButton;
		}

		if(currentTab == "Orb") {
			UIButton restore = BuildButton(_manager, "restore.png", UIxAnchor.Center, UIyAnchor.Center, 0.35f, 0.4f);
			AttatchAnimations(restore, PurchaseUtil.RestoreRealMoneyItems);
			sprites.Add(restore);
			Text("Restore", 0.35f, 0.4f).parentUIObject = restore;
		}
	}

	UITextInstance Text(string text, float x, float y) {
		UITextInstance label = _font.addTextInstance(text, 0, 0, ScaleFactorToFit * 0.6f, -3, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(y, x);
		texts.Add(label);
		return label;
	}

	void Buy(PurchasableItem item) {
		// An owned switchable item is toggled. An unowned real-money item goes to the store, and
		// its result comes back through RealMoneyItemPurchased. Anything else is bought with orbs,
		// and Build is passed so the screen can be redrawn.
		if(GameProgress.instance.IsPurchaseStored(item.id) && item.canSwitch) {
			PurchaseUtil.TogglePurchase(item.id);
			Build();
		}
		else if(item.cost < 0 && !GameProgress.instance.IsPurchaseStored(item.id)) {
			PurchaseUtil.PurchaseRealMoneyItem(item.id);
		}
		else {
			PurchaseUtil.MakePurchase(item.id, () => GameProgress.instance.AddPurchase(item.id), false, Build);
		}
	}

	void CleanUp() {
		foreach(UISprite sprite in sprites) sprite.destroy();
		foreach(UITextInstance text in texts) text.destroy();
		sprites.Clear();
		texts.Clear();
	}

	protected override void GoBack() {
		// Back does nothing while the menu is hidden.
		if(state == ShowState.Primary) {
			CleanUp();
			GoToMenu(_modeSelect);
		}
	}
}
