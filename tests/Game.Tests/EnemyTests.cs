/*
 * Exercises the enemies and props of scene "1-3" by moving the player beside each one, stepping
 * the simulation and checking status fields, animation framesets, player health, achievement
 * counters and logged sound lines. The constructor loads the scene and steps once, then finds the
 * tagged player that every test reuses. Put only sets position and status, so nothing reacts until
 * the test steps. Seconds turns durations into whole steps at 30 per second. Some tests also set
 * scene objects' fields, colliders or statuses directly to reach states that placement alone would
 * not produce.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The land mines, and the other enemies and props, met in the example's platform level.</summary>
public class EnemyTests : TestScene
{
	/// <summary>
	/// The player of the freshly loaded scene; xUnit builds a new instance per test, so each test
	/// gets its own scene and player.
	/// </summary>
	PlatformPlayer player;

	public EnemyTests()
	{
		Host.LoadScene("1-3");
		// One step after the load runs the scene before the Player tag is searched for.
		Host.Step();
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
	}

	/// <summary>
	/// Teleports the player and forces its status without stepping, so the effect only shows after
	/// the caller's next Step; y 0.5 is the standing height the platform tests also land at.
	/// </summary>
	void Put(float x, float y = 0.5f, PlayerStatus status = PlayerStatus.Idle)
	{
		player.transform.position = new Vector3(x, y, 0);
		player.Status = status;
	}

	/// <summary>
	/// Rounds to whole steps at 30 per second: 1.6 s gives 48 steps, 2.1 s gives 63 and 2 s gives
	/// 60.
	/// </summary>
	void Seconds(float s) { Host.Step(Mathf.RoundToInt(s * 30f)); }

	/// <summary>
	/// Finds by exact object name and calls GetComponent on the result directly, so a missing
	/// object throws a NullReferenceException instead of returning null.
	/// </summary>
	T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	/// <summary>
	/// Matches whole logged lines exactly; tests that need a prefix use StartsWith on Debug.Lines
	/// instead.
	/// </summary>
	bool Logged(string line) { return Debug.Lines.Contains(line); }

	[Fact]
	public void ATrashCanShakesAttacksCoolsDownAndSitsAgain()
	{
		var can = Get<TrashCan>("TrashCan");
		Put(53.4f);
		Host.Step(3);
		Assert.Equal(LandMineAIBase.Status.Attacking, can.status); // shook, then the player in its attack detector set it off
		Assert.Equal("Attacking", can.GetComponentInChildren<OTAnimatingSprite>().animationFrameset); // player left of the detector
		// 48 steps carry the attack through into CoolDown, where attackAble is false.
		Seconds(1.6f);
		Assert.Equal(LandMineAIBase.Status.CoolDown, can.status);
		Assert.False(can.attackAble);
		// Moving the player away to x 50 lets the cool-down end; 63 steps later the can sits again
		// and can attack.
		Put(50f);
		Seconds(2.1f);
		Assert.Equal(LandMineAIBase.Status.Sitting, can.status);
		Assert.True(can.attackAble);
	}

	[Fact]
	public void TouchingATrashCanInjuresAndAnAttackBreaksItAndCounts()
	{
		var can = Get<TrashCan>("TrashCan");
		// At 54.3 the player is touching the can, so contact alone costs health without any
		// attack.
		Put(54.3f);
		Host.Step(4);
		Assert.Equal(2, player.Health);
		Seconds(2f);
		// The kill count is read after the 60-step wait, so only the attack below can raise it by
		// one.
		int kills = AchievementData.KilledEnemyCount;
		// Facing right points the ground attack at the can; GroundAttack starts it without a
		// swipe.
		player.Facing = PlayerDirection.Right;
		player.GroundAttack();
		Host.Step(2);
		Assert.Equal(LandMineAIBase.Status.Death, can.status);
		Assert.Equal(kills + 1, AchievementData.KilledEnemyCount);
		// KilledEnemyCount is compared with its earlier value, but DestroyedTrashCount with an
		// absolute 1, so this can is also the first trash destroyed.
		Assert.Equal(1, AchievementData.DestroyedTrashCount);
		Seconds(1f);
		Assert.Null(GameObject.Find("TrashCan")); // gone after its death animation
	}

	[Fact]
	public void SteppingOnAShakingManholeDisarmsItUntilThePlayerHasLeft()
	{
		var hole = Get<Manhole>("Manhole");
		// Resetting to Sitting means the shake below comes from the player's approach, whatever
		// state the scene left it in.
		hole.status = LandMineAIBase.Status.Sitting;
		Put(60f);
		Host.Step();
		Assert.Equal(LandMineAIBase.Status.Shaking, hole.status);
		// With the attack detector's collider off, the shaking manhole cannot attack, so the
		// landing on the lid is what changes its state.
		hole.GetComponentInChildren<LandMineAttackDetector>().collider.enabled = false;
		Put(62f, 1.4f, PlayerStatus.Falling); // on the lid
		Host.Step(3);
		Assert.Equal(LandMineAIBase.Status.SteppedOn, hole.status);
		Seconds(3f); // still standing on it: the re-arm waits
		Assert.Equal(LandMineAIBase.Status.SteppedOn, hole.status);
		// Leaving to x 60 lets the re-arm start; after 2 + 48 steps it is Shaking again, because x
		// 60 is close enough to set it off at once.
		Put(60f);
		Host.Step(2);
		Seconds(1.6f);
		Assert.Equal(LandMineAIBase.Status.Shaking, hole.status); // re-armed, and the player is near
	}

	[Fact]
	public void AManholeDiesToAnAttackOnlyInItsOpenFrames()
	{
		var hole = Get<Manhole>("Manhole");
		var lid = hole.GetComponentInChildren<OTAnimatingSprite>();
		// At 60.4 the player is inside the attack detector, so three steps bring the manhole to
		// Attacking.
		Put(60.4f, 0.5f, PlayerStatus.Idle);
		Host.Step(3);
		Assert.Equal(LandMineAIBase.Status.Attacking, hole.status);
		Put(61.2f, 0.5f, PlayerStatus.Attacking);
		Host.Step(2);
		// An attack while the lid is still below frame 43 disarms the manhole instead of killing
		// it.
		Assert.True(lid.frameIndex < 43);
		Assert.Equal(LandMineAIBase.Status.SteppedOn, hole.status); // attacked too early: disarmed

		// The second half sets up a fresh attack by hand: back to Shaking, attackAble true, and
		// the player idle so nothing is hit while InitiateAttack runs.
		hole.status = LandMineAIBase.Status.Shaking;
		hole.attackAble = true;
		player.Status = PlayerStatus.Idle;
		hole.InitiateAttack();
		while (lid.frameIndex < 44) Host.Step();
		Assert.True(hole.Vulnerable);
		player.Status = PlayerStatus.Attacking;
		Host.Step();
		Assert.Equal(LandMineAIBase.Status.Death, hole.status);
	}

	[Fact]
	public void ADarkFlowerIsOnlyKillableAfterItsAttack()
	{
		var flower = Get<DarkFlowerScript>("DarkFlower");
		var body = flower.GetComponentInChildren<DarkFlowerSprite>();
		// At 68.4 the flower attacks, and its sprite is not vulnerable while the attack runs.
		Put(68.4f);
		Host.Step(3);
		Assert.Equal(LandMineAIBase.Status.Attacking, flower.status);
		Assert.False(body.Vulnerable);
		// 48 steps finish the attack: attackDone is set and the sprite becomes vulnerable.
		Seconds(1.6f);
		Assert.True(flower.attackDone);
		Assert.True(body.Vulnerable);
		int killed = AchievementData.KilledEnemyCount;
		player.Status = PlayerStatus.Attacking;
		Host.Step(6); // an attack of several frames kills it once
		Assert.Equal(LandMineAIBase.Status.Death, flower.status);
		Assert.Equal(killed + 1, AchievementData.KilledEnemyCount);
		// A single Break sound confirms that the six attacking steps killed it only once.
		Assert.Single(Debug.Lines, l => l.StartsWith("[sound] Break"));
	}

	[Fact]
	public void AFlowerWithdrawsWhenThePlayerLeavesAfterItsAttack()
	{
		var flower = Get<DarkFlowerScript>("DarkFlower");
		Put(68.4f);
		Host.Step(3);
		Seconds(1.6f);
		// Leaving to x 60 after the attack sends the flower into CoolDown within two steps, and
		// its sprite is no longer vulnerable.
		Put(60f);
		Host.Step(2);
		Assert.Equal(LandMineAIBase.Status.CoolDown, flower.status);
		Assert.False(flower.GetComponentInChildren<DarkFlowerSprite>().Vulnerable);
	}

	[Fact]
	public void ABushBreaksToAnAttackAndOtherwiseShakesHurtsAndPushes()
	{
		var bush = Get<Bush>("Bush");
		// At 75.3 the bush shakes, so its sprite rotation is non-zero, and it costs one health.
		Put(75.3f);
		Host.Step(3);
		Assert.Equal(2, player.Health);
		Assert.NotEqual(0f, bush.GetComponentInChildren<OTSprite>().rotation);
		Host.Step(3);
		Assert.True(player.transform.position.x < 75f); // pushed away to the left
		Seconds(2f);
		// After the 60-step wait, position and status are set directly, the same way Put does, so
		// the attack lands at 75.5.
		player.transform.position = new Vector3(75.5f, 0.5f, 0);
		player.Status = PlayerStatus.Attacking;
		Host.Step(2);
		Assert.False(bush.Vulnerable);
		Assert.Equal(1, AchievementData.DestroyedBushCount);
		// Breaking spawns six untagged objects named "Bush piece"; filtering by that name keeps
		// other untagged objects out of the count.
		Assert.Equal(6, GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Bush piece"));
		Seconds(1f);
		Assert.Null(GameObject.Find("Bush"));
	}

	[Fact]
	public void AConeSlowsThePlayerAndFliesOffWhenAttacked()
	{
		// The cone is looked up as a GameObject, because only the player's State and the logged
		// sound show its effect.
		var cone = GameObject.Find("TrafficCone");
		// At 81.5 the cone slows the player, and moving to 78 restores Normal within two steps.
		Put(81.5f);
		Host.Step(2);
		Assert.Equal(PlayerState.Slowed, player.State);
		Put(78f);
		Host.Step(2);
		Assert.Equal(PlayerState.Normal, player.State);
		// An attack at the same spot breaks the cone instead: the state stays Normal and Break is
		// logged.
		Put(81.5f, 0.5f, PlayerStatus.Attacking);
		Host.Step(2);
		Assert.Equal(PlayerState.Normal, player.State);
		Assert.True(Logged("[sound] Break"));
		// 180 steps give the cone time to fall out of the level.
		Seconds(6f);
		Assert.Null(GameObject.Find("TrafficCone")); // fell below the level
	}

	[Fact]
	public void ASawSwingsAroundItsSpawnAndHurtsAVulnerablePlayer()
	{
		var saw = GameObject.Find("SawBlade");
		// Both bounds start at 88 and widen over 300 steps; the ranges then require a swing of 2
		// either side of 88, from about 86 to about 90.
		float min = 88f, max = 88f;
		for (int i = 0; i < 300; i++) { Host.Step(); min = Mathf.Min(min, saw.transform.position.x); max = Mathf.Max(max, saw.transform.position.x); }
		Assert.InRange(max, 89.9f, 90.01f);
		Assert.InRange(min, 85.99f, 86.1f);
		// Dropping the player on the saw's current x at height 1, with the default Idle status
		// rather than an attack, costs one health and logs Hit.
		Put(saw.transform.position.x, 1f);
		Host.Step(2);
		Assert.Equal(2, player.Health);
		Assert.True(Logged("[sound] Hit"));
	}

	[Fact]
	public void ADemonCrowFliesASineDiesToAnAttackAndHurtsOtherwise()
	{
		var crow = Get<DemonCrow>("DemonCrow");
		var ys = new System.Collections.Generic.List<float>();
		// Samples y on each of 200 steps; the spread must lie between 1.5 and 2.01, which matches
		// a wave of height 1 on each side.
		for (int i = 0; i < 200; i++) { Host.Step(); ys.Add(crow.transform.position.y); }
		Assert.True(crow.transform.position.x < 24f); // flies left
		Assert.InRange(ys.Max() - ys.Min(), 1.5f, 2.01f); // wave height 1 either side
		// Hanging 0.3 below the crow is contact without an attack, so it costs health.
		Put(crow.transform.position.x, crow.transform.position.y - 0.3f, PlayerStatus.Hanging);
		Host.Step(2);
		Assert.Equal(2, player.Health);
		// Kills are read before the 60-step wait, so a kill during the wait would also break the
		// plus-one check.
		int kills = AchievementData.KilledEnemyCount;
		Seconds(2f);
		// AirAttacking at the same offset kills the crow: Vulnerable goes false and the kill count
		// rises by exactly one.
		Put(crow.transform.position.x, crow.transform.position.y - 0.3f, PlayerStatus.AirAttacking);
		Host.Step(2);
		Assert.False(crow.Vulnerable);
		Assert.Equal(kills + 1, AchievementData.KilledEnemyCount);
		Seconds(1f);
		Assert.Null(GameObject.Find("DemonCrow"));
	}

	[Fact]
	public void APooledCrowWaitsForSetupFromItsTemplateAndLeavesFarFromTheCamera()
	{
		var template = Get<DemonCrow>("DemonCrow");
		// The template's wave height and direction are changed first, so the pooled crow can only
		// pick them up through Setup.
		template.waveHeight = 0.5f;
		template.direction = DemonCrow.HoriDirection.Right;
		// Scenes.DemonCrow builds a crow at (10, 5); with UsePooling set, its waveSpeed stays at 1
		// after five steps.
		var pooled = Scenes.DemonCrow(10f, 5f).GetComponent<DemonCrow>();
		pooled.UsePooling = true;
		Host.Step(5);
		Assert.Equal(1f, pooled.waveSpeed); // not prepared on its own
		// Setup copies from the template's GameObject: 30 steps later the pooled crow moves right
		// and has waveHeight 0.5.
		pooled.Setup(template.gameObject);
		float x = pooled.transform.position.x;
		Host.Step(30);
		Assert.True(pooled.waveSpeed > 0 && pooled.transform.position.x > x); // flies right like its template
		Assert.Equal(0.5f, pooled.waveHeight);
		// A distanceDestroy of 1 puts the template beyond its allowed distance from the camera, so
		// it is destroyed within two steps; Unity's overloaded == reports a destroyed object as
		// null.
		template.distanceDestroy = 1f;
		Host.Step(2);
		Assert.True(template == null);
	}

	[Fact]
	public void ACityBirdFliesAwayFromThePlayerAndLeavesAboveTheView()
	{
		var bird = GameObject.Find("CityBird");
		// Two steps after the player arrives the status still reads Sitting, but the Fly sound has
		// been logged; ten more steps move the bird up and to the right.
		Put(102.5f);
		Host.Step(2);
		Assert.Equal(CityBird.Status.Sitting, bird.GetComponent<CityBird>().status);
		Assert.True(Logged("[sound] Fly"));
		Host.Step(10);
		Assert.True(bird.transform.position.x > 104f && bird.transform.position.y > 0.5f);
		// 180 steps take the bird above the view, where it is removed.
		Seconds(6f);
		Assert.Null(GameObject.Find("CityBird"));
	}

	[Fact]
	public void DarknessPullsABirdAShadowCreatureAnOwlAndAnExposedGopher()
	{
		var darkness = GameObject.Find("Darkness").GetComponent<Darkness>();
		var gopher = GameObject.Find("Gopher");
		// MoveTo places the darkness at x 114; the gopher is hidden there, so canBePulled stays
		// false and its collider stays on.
		darkness.MoveTo(114f, 0f);
		Host.Step(2);
		Assert.False(gopher.GetComponent<DarknessCheck>().canBePulled);
		Assert.True(gopher.collider.enabled); // hidden gophers are not pulled

		// The darkness is sent far away to x -60 while the player at 113 makes the gopher pop up
		// over ten steps.
		darkness.MoveTo(-60f, 0f);
		Put(113f);
		Host.Step(10);
		Assert.Equal("Animate", gopher.GetComponentInChildren<OTAnimatingSprite>().animationFrameset); // popped up
		// With the gopher out, the same darkness position now pulls it, and its collider turns
		// off.
		darkness.MoveTo(114f, 0f);
		Host.Step(2);
		Assert.False(gopher.collider.enabled);

		// Each MoveTo reaches one more object. At 104 the bird gains a DarknessPull and loses its
		// CityBird, at 108 the owl perch's pull is enabled and the owl shows frame 11, and at 120
		// the shadow creature is swapped the same way.
		darkness.MoveTo(104f, 0f); Host.Step(2);
		Assert.NotNull(GameObject.Find("CityBird").GetComponent<DarknessPull>());
		Assert.Null(GameObject.Find("CityBird").GetComponent<CityBird>());
		darkness.MoveTo(108f, 0f); Host.Step(2);
		Assert.True(GameObject.Find("Owl Perch").GetComponent<DarknessPull>().enabled);
		Assert.Equal(11, GameObject.Find("Owl").GetComponent<OTSprite>().frameIndex);
		darkness.MoveTo(120f, 0f); Host.Step(2);
		var creature = GameObject.Find("ShadowCreature");
		Assert.Null(creature.GetComponent<ShadowCreature>());
		Assert.True(creature.GetComponent<DarknessPull>().enabled);
		Assert.True(Logged("[sound] Pull"));
		// 240 steps give the pulled creature time to leave the level.
		Seconds(8f);
		Assert.Null(GameObject.Find("ShadowCreature")); // pulled out of the level
	}

	[Fact]
	public void AnOwlTurnsItsHeadAsThePlayerPasses()
	{
		var head = GameObject.Find("Owl Head").GetComponent<OTAnimatingSprite>();
		// Two steps after load the head faces Left; the player at x 107 gives Front and at x 112
		// gives Right.
		Host.Step(2);
		Assert.Equal("Left", head.animationFrameset); // the player is far to its left
		Put(107f);
		Host.Step(2);
		Assert.Equal("Front", head.animationFrameset);
		Put(112f);
		Host.Step(2);
		Assert.Equal("Right", head.animationFrameset);
	}

	[Fact]
	public void AShadowCreatureBobsAndLaughsOnceOnScreen()
	{
		var body = GameObject.Find("Shadow Body").transform;
		float y = body.position.y;
		// Nine steps move the body off its starting y while the player is still far away, and no
		// laugh is logged.
		Host.Step(9);
		Assert.NotEqual(y, body.position.y);
		Assert.False(Logged("[sound] Laugh"));
		// With the player at 118 for 30 steps, the laugh is counted by exact line, so a repeated
		// laugh would fail the check for exactly one.
		Put(118f);
		Seconds(1f);
		Assert.Equal(1, Debug.Lines.Count(l => l == "[sound] Laugh"));
	}

	[Fact]
	public void ParticlesHurtThePlayerTheyHit()
	{
		// At (125, 1) the player is in the particles' path, and two steps cost one health.
		Put(125f, 1f);
		Host.Step(2);
		Assert.Equal(2, player.Health);
	}
}
