/*
 * Runs PurchaseUtil against a UI built for each test: orb purchases and tome pages through
 * dialogs, reveal prices that follow what is still hidden, gated level loading, and real-money
 * purchases through GoogleIAB. Dialogs are read from the "[dialog]" lines in Debug.Lines, which
 * list the text and then each button in brackets, and are answered with Commands.Tap on a button's
 * label. RealMoneyItemPurchased is a static event, so each test that subscribes also unsubscribes
 * in a finally block, and the one that turns on SellForTests turns it off the same way.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Items from PurchasableItems.xml bought with orbs through dialogs, gates, and real money through the billing stand-in.</summary>
public class PurchaseTests : TestScene
{
	GameProgress Progress { get { return GameProgress.instance; } }

	/// <summary>
	/// Each test gets its own UI with a toolkit for the dialogs to open in.
	/// </summary>
	public PurchaseTests() { MakeUI(); }

	/// <summary>
	/// Last with a predicate throws when no dialog line has been logged yet.
	/// </summary>
	string LastDialog { get { return Debug.Lines.Last(l => l.StartsWith("[dialog]")); } }

	[Fact]
	public void EnoughOrbsBuyThroughTheUseOrbsButton()
	{
		Progress.orbsCollected = 600;
		bool called = false;
		// The callback applies what was bought. The true argument makes a dialog for too few orbs
		// offer the Crowmart button, while false only states the price, as 312 and 316 show.
		PurchaseUtil.MakePurchase("HelperBaby", () => { called = true; Progress.AddPurchase("HelperBaby"); }, true);
		Host.Step();
		Assert.Equal("[dialog] Helper Baby: A baby crow follows you and gathers orbs. Get for 500 orbs? [Cancel] [Use Orbs]", LastDialog);

		Commands.Tap("Use Orbs");

		Assert.True(called);
		// Buying spends the item's price, so 600 - 500 leaves 100.
		Assert.Equal(100, Progress.orbsCollected);
		// The save file already holds the item after the tap, so the purchase was saved.
		Assert.Contains("HelperBaby", File.ReadAllText(GameProgress.LocalPath));
		Assert.Null(UI.Find("Use Orbs")); // the dialog closed
		// The analytics line records the orb total from before the 500 were spent.
		Assert.Contains(Debug.Lines, l => l == "[analytics] Purchase Item=HelperBaby, Total Orbs=600");
	}

	[Fact]
	public void CancelBuysNothing()
	{
		Progress.orbsCollected = 600;
		bool called = false;
		PurchaseUtil.MakePurchase("HelperBaby", () => called = true, true);
		Host.Step();
		Commands.Tap("Cancel");
		Assert.False(called);
		// After Cancel, the callback does not run, no orbs are spent, and the dialog closes.
		Assert.Equal(600, Progress.orbsCollected);
		Assert.Null(UI.Find("Use Orbs"));
	}

	[Fact]
	public void TooFewOrbsOfferTheShopOrOnlySayHowMany()
	{
		PurchaseUtil.MakePurchase("ExtraHeart", null, false);
		// A fresh progress holds no orbs, so the 800-orb price cannot be met. With false the
		// dialog shows only a Cancel button.
		Assert.Equal("[dialog] Extra Heart: Start every platform level with one more heart. You need 800 orbs! [Cancel]", LastDialog);
		Commands.Tap("Cancel");

		PurchaseUtil.MakePurchase("ExtraHeart", null, true);
		Host.Step();
		// The Crowmart button records the shop mode and its Orb tab as a request, then loads the
		// menu scene.
		Commands.Tap("Crowmart");
		Assert.Equal(typeof(CrowmartMenu), ModeSelect.requestedMode);
		Assert.Equal("Orb", CrowmartMenu.requestedTab);
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
		Host.Step();
		// After one step in the menu scene, the request is cleared and the shop shows the empty
		// orb count.
		Assert.Null(ModeSelect.requestedMode); // the menu scene opened the shop
		Assert.NotNull(UI.Find("Orbs: 0"));
	}

	[Fact]
	public void OwnedOrUnknownItemsOnlyInform()
	{
		Progress.AddPurchase("ExtraHeart");
		PurchaseUtil.MakePurchase("ExtraHeart", null, true);
		Assert.Equal("[dialog] Extra Heart: You already have this! [Cancel]", LastDialog);
		PurchaseUtil.MakePurchase("NoSuchItem", null, true);
		Assert.Equal("[dialog] Error: Item ID not found! [Cancel]", LastDialog);
	}

	[Fact]
	public void TomePagesBuyWithOrbsOrOfferTheWholeTome()
	{
		Progress.orbsCollected = 50;
		PurchaseUtil.MakeTomePurchase("Page3", 40, () => Progress.PurchaseTomePage("Page3"), "AllTomePages");
		Host.Step();
		Commands.Tap("Get Page");
		Assert.True(Progress.IsTomePagePurchased("Page3"));
		// The page costs 40 of the 50 orbs, leaving 10.
		Assert.Equal(10, Progress.orbsCollected);

		// With 10 orbs left, Page4 cannot be bought, and the dialog offers the whole tome through
		// the "AllTomePages" item instead.
		PurchaseUtil.MakeTomePurchase("Page4", 40, null, "AllTomePages");
		Assert.EndsWith("[Cancel] [Get All Pages]", LastDialog);
		PurchaseUtil.MakeTomePurchase("Page3", 40, null, "AllTomePages");
		Assert.Equal("[dialog] Tome: You already have this page! [Cancel]", LastDialog);
		// A null page id gets an error dialog and no price offer.
		PurchaseUtil.MakeTomePurchase(null, 40, null, "AllTomePages");
		Assert.Equal("[dialog] Error: Page does not exist! [Cancel]", LastDialog);
	}

	[Fact]
	public void RevealPricesFollowWhatIsStillHidden()
	{
		// Reveal prices are set from what is still hidden, so UpdateDynamicPrices must run before
		// the costs are read.
		PurchaseUtil.UpdateDynamicPrices();
		var data = PurchasableData.instance;
		Assert.Equal(800, data["RevealHearts"].cost);
		Assert.Equal(750, data["RevealCollection"].cost);
		Assert.Equal(400, data["RevealTransmissions"].cost);
		Progress.CollectHeart("Heart4-2");
		Progress.AddCollectedItem("Lantern");
		Progress.FindPedestal(PedestalSlideshow.SetSlides.DarkForest);
		// After one heart, one item and one pedestal are found, the prices fall from 800, 750 and
		// 400 to 400, 500 and 200.
		PurchaseUtil.UpdateDynamicPrices();
		Assert.Equal(400, data["RevealHearts"].cost);
		Assert.Equal(500, data["RevealCollection"].cost);
		Assert.Equal(200, data["RevealTransmissions"].cost);
	}

	[Fact]
	public void AGatedLevelLoadsItsGateUntilBought()
	{
		// Without the DarkCityGate purchase, asking for "2-1" loads the gate scene and records the
		// level's index in Gate.levelIndex.
		PurchaseUtil.LoadGateOrLevel("2-1");
		Host.Step();
		Assert.Equal("DarkCityGate", Application.loadedLevelName);
		Assert.Equal(LevelManager.instance.IndexOf("2-1"), Gate.levelIndex);

		Progress.AddPurchase("DarkCityGate");
		PurchaseUtil.LoadGateOrLevel("2-1");
		Host.Step();
		Assert.Equal("2-1", Application.loadedLevelName);

		// The next level is taken from the scene now loaded, so "2-1" leads to "2-2".
		PurchaseUtil.LoadNextGateOrLevel();
		Host.Step();
		Assert.Equal("2-2", Application.loadedLevelName);
	}

	[Fact]
	public void NextAfterTheLastOrAnUnknownLevelIsTheMenu()
	{
		Host.LoadScene("4-2");
		// After "4-2", and after a scene that is not a level, the next stop is the menu scene.
		PurchaseUtil.LoadNextGateOrLevel();
		Host.Step();
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
		Host.LoadScene("Nowhere");
		PurchaseUtil.LoadNextGateOrLevel();
		Host.Step();
		Assert.Equal(Loading.menuSceneName, Application.loadedLevelName);
	}

	[Fact]
	public void RealMoneyEndsUnpaid()
	{
		var bought = new List<string>();
		System.Action<string> onBought = id => bought.Add(id);
		PurchaseUtil.RealMoneyItemPurchased += onBought;
		try {
			PurchaseUtil.RestoreRealMoneyItems();
			// The restore stays in progress until the billing calls finish, within four steps.
			Assert.True(PurchaseUtil.RestoreInProgress);
			Host.Step(4);
			Assert.False(PurchaseUtil.RestoreInProgress);

			PurchaseUtil.PurchaseRealMoneyItem("RemoveAds");
			Assert.True(PurchaseUtil.PurchaseInProgress);
			// Unless SellForTests has been turned on, the purchase ends as failed: the event is
			// not raised and ads are not removed.
			Host.Step(2);
			Assert.False(PurchaseUtil.InProgress);
			Assert.Empty(bought);
			Assert.Contains(Debug.Lines, l => l.StartsWith("Purchase failed"));
			Assert.False(GameProgress.instance.AdRemovalPurchased);
		}
		finally {
			PurchaseUtil.RealMoneyItemPurchased -= onBought;
		}
	}

	[Fact]
	public void WhenBillingSellsBothPurchasePathsRaiseTheEventAndSave()
	{
		var bought = new List<string>();
		System.Action<string> onBought = id => { bought.Add(id); Progress.AddPurchase(id); };
		PurchaseUtil.RealMoneyItemPurchased += onBought;
		// Turned on, billing completes purchases, and the handler above stores each one it is told
		// about.
		GoogleIAB.SellForTests(true);
		try {
			PurchaseUtil.RequestRealMoneyItems();
			Host.Step(4);
			PurchaseUtil.PurchaseRealMoneyItem("RemoveAds");
			Host.Step(2);
			PurchaseUtil.PurchaseRealMoneyItem("OrbPack");
			Host.Step(1);
			Assert.True(PurchaseUtil.PurchaseInProgress); // consuming
			Host.Step(2);
			Assert.False(PurchaseUtil.PurchaseInProgress);
			// RemoveAds and OrbPack each raise the event once, in the order they were bought, and
			// the stored purchase is in the save file.
			Assert.Equal(new[] { "RemoveAds", "OrbPack" }, bought);
			Assert.Contains("RemoveAds", File.ReadAllText(GameProgress.LocalPath));
		}
		finally {
			GoogleIAB.SellForTests(false);
			PurchaseUtil.RealMoneyItemPurchased -= onBought;
		}
	}
}
