using UnityEngine;

/// <summary>
/// The gate scene in front of a level that must be bought first; the scene is named after the
/// purchase. It offers the purchase with orbs, and the bigger real-money purchase that supersedes
/// it; once either is owned the level behind the gate loads. Back returns to the menu.
/// </summary>
public class Gate : MonoBehaviour {
	/// <summary>
	/// The LevelManager index of the level behind this gate, set before the gate scene loads.
	/// </summary>
	public static int levelIndex;

	string GateId {
		get { return Application.loadedLevelName; }
	}

	protected void Start() {
		if(GameProgress.instance.IsPurchaseOrSuperStored(GateId)) {
			LevelManager.instance.LoadLevel(levelIndex);
			return;
		}
		PurchasableItem item = PurchasableData.instance[GateId];
		UIToolkit kit = UI.firstToolkit;
		UIText font = new UIText(kit, "font1", "font1.png");
		Text(font, item.dialogName, -0.35f);
		Text(font, item.infoText, -0.2f);

		Button(kit, font, "gate_open.png", "Open for " + item.cost + " orbs", 0.05f, () => PurchaseUtil.MakePurchase(GateId, Opened, true));
		PurchasableItem bigger = string.IsNullOrEmpty(item.supersededBy) ? null : PurchasableData.instance[item.supersededBy];
		if(bigger != null && bigger.cost < 0) {
			PurchaseUtil.RealMoneyItemPurchased += RealMoneyItemPurchased;
			PurchaseUtil.RequestRealMoneyItems();
			Button(kit, font, "gate_all.png", bigger.dialogName, 0.2f, () => PurchaseUtil.PurchaseRealMoneyItem(bigger.id));
		}
		Button(kit, font, "back.png", "Back", 0.38f, () => Loading.Load());
	}

	protected void OnDestroy() {
		PurchaseUtil.RealMoneyItemPurchased -= RealMoneyItemPurchased;
	}

	void Opened() {
		GameProgress.instance.AddPurchase(GateId);
		LevelManager.instance.LoadLevel(levelIndex);
	}

	void RealMoneyItemPurchased(string id) {
		GameProgress.instance.AddPurchase(id);
		if(GameProgress.instance.IsPurchaseOrSuperStored(GateId)) LevelManager.instance.LoadLevel(levelIndex);
	}

	void Text(UIText font, string text, float y) {
		UITextInstance label = font.addTextInstance(text, 0, 0, 0.8f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.positionFromCenter(y, 0f);
	}

	void Button(UIToolkit kit, UIText font, string sprite, string label, float y, System.Action onTap) {
		UIButton button = UIButton.create(kit, sprite, sprite, 0, 0, 1);
		button.positionFromCenter(y, 0f);
		button.onTouchUpInside += (UIButton sender) => onTap();
		Text(font, label, y);
	}
}
