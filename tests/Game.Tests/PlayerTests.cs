/*
 * Drives the platform player through scene loads and fixed host steps, checking the hit-and-rest
 * cycle that leads to death, how player effects are placed and removed, and how the AI snap
 * utility fits a collider. Each test starts from the state set up by the TestScene constructor and
 * calls Load first. Load looks up the player by its tag, so a level without a "Player"-tagged
 * object cannot be used here.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Health and damage, the player effects, and the AI collider snap.</summary>
public class PlayerTests : TestScene
{
	PlatformPlayer Load(string level)
	{
		Host.LoadScene(level);
		// One step runs the freshly loaded scene before the player object is looked up.
		Host.Step();
		return GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	[Fact]
	public void HitsCostHeartsWithARestBetweenAndDeathLosesTheLevel()
	{
		var player = Load("1-1");
		// Every accepted hit adds one -1 here: the hits on 24, 30 and 32 land, and the hit on 25
		// falls inside the rest and is ignored, so health goes 3, 2, 1, 0.
		var changes = new List<int>();
		player.OnHealthChanged += changes.Add;
		player.Injure(DamageElement.Normal);
		player.Injure(DamageElement.Normal);
		Assert.Equal(2, player.Health);
		Assert.False(player.Vulnerable);
		// Forty-six steps is long enough for the rest after a hit to end.
		Host.Step(46);
		Assert.True(player.Vulnerable);
		player.Injure(DamageElement.Normal);
		Host.Step(46);
		player.Injure(DamageElement.Normal);
		Assert.Equal(new[] { -1, -1, -1 }, changes);
		Assert.Equal(PlayerStatus.Dead, player.Status);
		Assert.Contains("[level] lost 1-1", Debug.Lines);
		// The death count is read back from the saved file, so it must have been written to disk,
		// not only kept in memory.
		ReloadProgressFromFile();
		Assert.Equal(1, GameProgress.instance.deathCount);
		// Once the rest ends, a further hit leaves a dead player's health at 0 rather than below
		// it.
		Host.Step(46);
		player.Injure(DamageElement.Normal);
		Assert.Equal(0, player.Health);
	}

	[Fact]
	public void EffectsSitAtThePlayerAndGoAfterOnePlay()
	{
		var player = Load("1-1");
		var poof = GameObject.Find("Poof");
		Assert.Equal(new Vector3(0f, 0f, 0f), poof.transform.position); // at the player's feet
		// Facing left mirrors the burst's offset to -0.25 on x and turns the trail 180 degrees
		// about y.
		player.Facing = PlayerDirection.Left;
		var burst = Scenes.PlayerEffect<AttackBurstParticle>("Burst2");
		var trail = Scenes.PlayerEffect<TrailParticle>("Trail2");
		Host.Step(2);
		Assert.Equal(new Vector3(-0.25f, 0.5f, 0f), burst.transform.position);
		Assert.Equal(180f, trail.transform.eulerAngles.y, 1);
		// Twenty more steps is longer than one play of each effect, after which the named objects
		// no longer exist.
		Host.Step(20);
		Assert.Null(GameObject.Find("Poof"));
		Assert.Null(GameObject.Find("Burst2"));
		Assert.Null(GameObject.Find("BigPoof"));
	}

	[Fact]
	public void ATrailLeansWhileThePlayerSlides()
	{
		var player = Load("1-1");
		// From this spot the player reaches the sliding state within the 30-step limit of the loop
		// below.
		player.transform.position = new Vector3(37.5f, 3f, 0f);
		for (int i = 0; i < 30 && player.Status != PlayerStatus.Sliding; i++) Host.Step();
		Assert.Equal(PlayerStatus.Sliding, player.Status);
		var trail = Scenes.PlayerEffect<TrailParticle>("Trail2");
		Host.Step(2);
		// While sliding, the trail is tilted to 315 degrees about z and sits at the bottom of the
		// player's bounding box.
		Assert.Equal(315f, trail.transform.eulerAngles.z, 1);
		Assert.Equal(player.BoundingBox.Bottom, trail.transform.position.y, 1);
	}

	[Fact]
	public void AnEffectReenabledStartsAgainAtThePlayer()
	{
		var player = Load("1-1");
		var big = GameObject.Find("BigPoof");
		player.transform.position = new Vector3(3f, 2f, 0f);
		big.SetActive(false);
		// Turning the effect off and on starts it playing again, half a unit below the player's
		// new position of (3, 2).
		big.SetActive(true);
		Assert.Equal(new Vector3(3f, 1.5f, 0f), big.transform.position);
		Assert.True(big.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void MatchColliderFitsTheAIsColliderToItsSprite()
	{
		Load("1-1");
		var walker = GameObject.Find("Walker");
		walker.GetComponent<AIPlatformSnapUtil>().MatchCollider();
		var box = walker.GetComponent<BoxCollider>();
		Assert.Equal(new Vector3(1.5f, 2f, 1f), box.size);
		Assert.Equal(new Vector3(0.25f, 0.5f, 0f), box.center);
		// The walker is stepped for 60 frames before its box's lowest point is checked.
		Host.Step(60);
		Assert.Equal(0f, box.bounds.min.y, 3); // standing on the ground
	}
}
