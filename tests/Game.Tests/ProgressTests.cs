/*
 * Checks GameProgress as it is written to and read back from GameProgress.LocalPath, and the rules
 * it keeps for Revert, Reset, level padding, the unlock order, purchase groups and superseding
 * purchases, and hidden points. Each test starts from a first-run progress that the TestScene
 * constructor makes. ReloadProgressFromFile replaces the singleton with a new object built from
 * the file, so tests compare that new object with what was saved.
 */
using System.IO;
using Xunit;

/// <summary>Progress saved to progress.xml and read back, and the rules it keeps.</summary>
public class ProgressTests : TestScene
{
	/// <summary>
	/// The instance is read at each use because reloading swaps in a new object, and a reference
	/// kept from before would point at the old one.
	/// </summary>
	GameProgress Progress { get { return GameProgress.instance; } }

	[Fact]
	public void SaveWritesEverySectionAndAFreshLoadReadsItBack()
	{
		var p = Progress;
		// One value goes into every section of the save, so the reload below covers each of them.
		p.orbsCollected = 1234; p.deathCount = 7; p.longestSpace = 3000;
		p["1-1"].completed = true;
		p["1-1"].detail.SecondPoint = true;
		p["S-1"].detail.ThirdPoint = true;
		p.CollectHeart("Heart1-2");
		p.CollectOrbBox("Box1");
		p.FindPedestal(PedestalSlideshow.SetSlides.Desert);
		p.AddPurchase("HelperBaby");
		// Passing false stores DragonBaby without making it active, as checked on 146 and 147.
		p.AddPurchase("DragonBaby", false);
		p.AddCollectedItem("Lantern");
		p.PurchaseTomePage("PageOne");
		p.Learn(CollectibleAbility.WallHop);
		p.AddBabyBookUnlock("Owl");
		// The reset count is remembered so the test can show that saving and loading leave it
		// unchanged.
		int resets = p.resetCount;
		p.Save();
		Assert.True(File.Exists(GameProgress.LocalPath));

		ReloadProgressFromFile();
		var q = Progress;
		// The reload built a new object, so the checks below can only pass if the values came from
		// the file.
		Assert.NotSame(p, q);
		Assert.Equal(1234, q.orbsCollected);
		Assert.Equal(7, q.deathCount);
		Assert.Equal(3000, q.longestSpace);
		Assert.Equal(resets, q.resetCount);
		Assert.True(q["1-1"].completed);
		// The type of a level's detail comes back from the file: platform progress for "1-1" and
		// space progress for "S-1".
		Assert.IsType<PlatformProgress>(q["1-1"].detail);
		Assert.True(q["1-1"].detail.SecondPoint);
		Assert.IsType<SpaceProgress>(q["S-1"].detail);
		Assert.True(q["S-1"].detail.ThirdPoint);
		Assert.False(q["1-2"].completed);
		Assert.True(q.IsHeartCollected("Heart1-2"));
		Assert.True(q.IsOrbBoxCollected("Box1"));
		Assert.True(q.IsPedestalFound(PedestalSlideshow.SetSlides.Desert));
		Assert.True(q.IsPurchaseActive("HelperBaby"));
		Assert.True(q.IsPurchaseStored("DragonBaby"));
		Assert.False(q.IsPurchaseActive("DragonBaby"));
		Assert.True(q.IsItemCollected("Lantern"));
		// The page was stored as "PageOne", so this lookup shows that page names match without
		// regard to case.
		Assert.True(q.IsTomePagePurchased("pageone"));
		Assert.True(q.IsLearned(CollectibleAbility.WallHop));
		Assert.True(q.IsBabyFound("Owl"));
		// The additions above raise these notice flags, and the flags survive the save.
		// HiddenPointsByKind passes false to FindPedestal and leaves noticeCutscenes off.
		Assert.True(q.noticeCutscenes && q.noticeCollection && q.noticeTome && q.noticeBabyBook);
	}

	[Fact]
	public void RevertReturnsToTheSnapshotEveryTime()
	{
		Progress.orbsCollected = 10;
		GameProgress.TakeSnapshot();
		Progress.orbsCollected = 99;
		// Revert keeps the snapshot it returns to, so the second Revert on 164 goes back to 10
		// again.
		GameProgress.Revert();
		Assert.Equal(10, Progress.orbsCollected);
		Progress.orbsCollected = 55;
		GameProgress.Revert();
		Assert.Equal(10, Progress.orbsCollected);
	}

	[Fact]
	public void ResetKeepsPurchasesPagesAndOrbsButClearsTheRest()
	{
		var p = Progress;
		p.orbsCollected = 50;
		p["1-1"].completed = true;
		p.Learn(CollectibleAbility.Attack);
		p.CollectHeart("Heart1-2");
		p.AddPurchase("ExtraHeart");
		p.PurchaseTomePage("PageOne");
		int resets = p.resetCount;
		// Reset keeps orbs, stored purchases and tome pages, clears completion, abilities and
		// hearts, and adds one to resetCount.
		p.Reset();
		Assert.False(p["1-1"].completed);
		Assert.False(p.IsLearned(CollectibleAbility.Attack));
		Assert.False(p.IsHeartCollected("Heart1-2"));
		Assert.True(p.IsPurchaseStored("ExtraHeart"));
		Assert.True(p.IsTomePagePurchased("PageOne"));
		Assert.Equal(50, p.orbsCollected);
		Assert.Equal(resets + 1, p.resetCount);
		Assert.Equal(12, LevelManager.instance.levelNames.Length); // Pad gave every level an entry again
		Assert.NotNull(p["4-2"]);
	}

	[Fact]
	public void LevelsAddedAfterASaveArePadded()
	{
		Progress.Save();
		var text = File.ReadAllText(GameProgress.LocalPath);
		// Cutting the "4-2" element out of the saved XML makes the file look like a save from
		// before that level existed.
		int start = text.IndexOf("<LevelProgress name=\"4-2\"");
		// Adding the closing tag's length moves end past the tag, so the whole element is removed.
		int end = text.IndexOf("</LevelProgress>", start) + "</LevelProgress>".Length;
		File.WriteAllText(GameProgress.LocalPath, text.Remove(start, end - start));
		// On load, the missing level is padded with a new entry that is not completed and holds
		// platform detail.
		ReloadProgressFromFile();
		Assert.False(Progress["4-2"].completed);
		Assert.IsType<PlatformProgress>(Progress["4-2"].detail);
	}

	[Fact]
	public void ALevelUnlocksWhenTheOneBeforeIsCompleted()
	{
		// Both cutscenes count as unlocked from the start, "1-2" waits on "1-1", and a name that
		// is not a level gives false.
		Assert.True(Progress.IsPreviousCompleted("cutScene1"));
		Assert.True(Progress.IsPreviousCompleted("cutScene3"));
		Assert.False(Progress.IsPreviousCompleted("1-2"));
		Assert.False(Progress.IsPreviousCompleted("no such level"));
		Progress["1-1"].completed = true;
		Assert.True(Progress.IsPreviousCompleted("1-2"));
	}

	[Fact]
	public void ActivatingAPurchaseTurnsOffTheRestOfItsGroup()
	{
		// HelperBaby and DragonBaby share a group, so adding DragonBaby turns HelperBaby off and
		// SetPurchaseActive turns it back on.
		Progress.AddPurchase("HelperBaby");
		Progress.AddPurchase("DragonBaby");
		Assert.False(Progress.IsPurchaseActive("HelperBaby"));
		Assert.True(Progress.IsPurchaseActive("DragonBaby"));
		Progress.SetPurchaseActive("HelperBaby");
		Assert.True(Progress.IsPurchaseActive("HelperBaby"));
		Assert.False(Progress.IsPurchaseActive("DragonBaby"));
		Progress.AddPurchase("ExtraHeart");
		Progress.AddPurchase("TempHeart");
		Assert.True(Progress.IsPurchaseActive("ExtraHeart")); // no group, no exclusion
		Progress.SetPurchaseActive("OrbPack"); // not stored: nothing happens
		Assert.False(Progress.IsPurchaseStored("OrbPack"));
	}

	[Fact]
	public void SupersedingAndObsoletingPurchases()
	{
		Assert.False(Progress.IsPurchaseOrSuperStored("DarkCityGate"));
		// AllGates counts as owning DarkCityGate, InfiniteSpaceMode makes the freemium version
		// obsolete, and RemoveAds sets AdRemovalPurchased.
		Progress.AddPurchase("AllGates");
		Assert.True(Progress.IsPurchaseOrSuperStored("DarkCityGate"));
		Assert.False(Progress.IsPurchaseObsolete("InfiniteSpaceModeFreemium"));
		Progress.AddPurchase("InfiniteSpaceMode");
		Assert.True(Progress.IsPurchaseObsolete("InfiniteSpaceModeFreemium"));
		Assert.False(Progress.AdRemovalPurchased);
		Progress.AddPurchase("RemoveAds");
		Assert.True(Progress.AdRemovalPurchased);
	}

	[Fact]
	public void HiddenPointsByKind()
	{
		var levels = LevelManager.instance;
		// Each level's hidden point is of a different kind: a heart for "1-2", the Lantern item
		// for "2-2", and the Desert pedestal for "4-1". None of these counts for "1-1".
		Assert.False(Progress.IsHiddenPointCollected(levels["1-2"]));
		Progress.CollectHeart("Heart1-2");
		Assert.True(Progress.IsHiddenPointCollected(levels["1-2"]));
		Progress.AddCollectedItem("Lantern");
		Assert.True(Progress.IsHiddenPointCollected(levels["2-2"]));
		Assert.False(Progress.IsHiddenPointCollected(levels["4-1"]));
		// Passing false records the pedestal without raising the cutscene notice, as the check on
		// 259 shows.
		Progress.FindPedestal(PedestalSlideshow.SetSlides.Desert, false);
		Assert.True(Progress.IsHiddenPointCollected(levels["4-1"]));
		Assert.False(Progress.IsHiddenPointCollected(levels["1-1"]));
		Assert.False(Progress.noticeCutscenes);
	}
}
