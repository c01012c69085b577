/*
 * Drives the platform player through swipes, key presses and direct placement in scenes 1-1, 1-2
 * and 1-3. Each test checks status, facing, position, velocity, bounding box and the ability
 * components attached to the player. Load stores the player in a field, so it must run before Put,
 * Peak or the swipe helpers. The swipe helpers start every gesture at (400, 300) and move it 200
 * pixels. Put teleports the player and then steps three times, and Peak tracks the highest y over
 * 60 steps after an action. 1-1 and 1-3 attach different ability controls, so tests pick the scene
 * by the ability they need.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Input, abilities, movement on the example course, and pegs.</summary>
public class PlatformerTests : TestScene
{
	PlatformPlayer player;

	PlatformPlayer Load(string level)
	{
		Host.LoadScene(level);
		Host.Step();
		player = GameObject.FindWithTag("Player").GetComponent<PlatformPlayer>();
		return player;
	}

	/// <summary>
	/// hold is passed through to Commands.Swipe, so Up(12) keeps the gesture held longer than Up().
	/// </summary>
	void Swipe(float dx, float dy, int hold = 0) { Commands.Swipe(400, 300, 400 + dx, 300 + dy, hold); }
	void Right() { Swipe(200, 0); }
	void Left() { Swipe(-200, 0); }
	void Up(int hold = 0) { Swipe(0, 200, hold); }
	void Down() { Swipe(0, -200); }

	/// <summary>
	/// Unlike the enemy tests' Put, this one steps three times so the placement settles before the
	/// checks; its status defaults to Falling.
	/// </summary>
	void Put(float x, float y, PlayerStatus status = PlayerStatus.Falling)
	{
		player.transform.position = new Vector3(x, y, 0);
		player.Status = status;
		Host.Step(3);
	}

	/// <summary>
	/// Starts from the current y so a drop never lowers the result. y is sampled before each of the
	/// 60 steps, so the position after the last step is not read.
	/// </summary>
	float Peak(System.Action act)
	{
		float top = player.transform.position.y;
		act();
		for (int i = 0; i < 60; i++) { top = Mathf.Max(top, player.transform.position.y); Host.Step(); }
		return top;
	}

	[Fact]
	public void ControlsRaiseDirectionHoldAndReleaseFromSwipesAndKeys()
	{
		Load("1-1");
		var controls = player.GetComponent<PlayerControls>();
		var events = new List<string>();
		// Directions are recorded as normalised vectors, so a 200-pixel up swipe reads "(0.00,
		// 1.00)".
		controls.OnDirection += (s, id, v) => events.Add("dir " + v.normalized);
		controls.OnDirectionHold += (s, id) => events.Add("hold");
		controls.OnDirectionRelease += (s, id) => events.Add("release");

		// An up swipe held for one step gives a direction, three holds and a release.
		Commands.Swipe(400, 300, 400, 500, 1);
		Assert.Equal(new[] { "dir (0.00, 1.00)", "hold", "hold", "hold", "release" }, events);

		events.Clear();
		// Holding A for two steps gives a left direction and one hold, and key up gives the
		// release.
		Host.SetKey(KeyCode.A, true); Host.Step(2);
		Host.SetKey(KeyCode.A, false); Host.Step();
		Assert.Equal(new[] { "dir (-1.00, 0.00)", "hold", "release" }, events);

		events.Clear();
		// With the controls disabled, a swipe raises only the release.
		controls.enabled = false;
		Commands.Swipe(400, 300, 600, 300);
		Assert.Equal(new[] { "release" }, events);
	}

	[Fact]
	public void LearnedAbilitiesBecomeControls()
	{
		Load("1-1");
		Assert.NotNull(player.GetComponent<HopControl>());
		Assert.Null(player.GetComponent<FlutterJump>());
		Assert.Null(player.GetComponent<AttackControl>());

		// 1-3 has WallHop learned, and FlutterJump and the attack, duck and dive controls take the
		// place of 1-1's HopControl; Glide is not attached.
		Load("1-3");
		Assert.True(GameProgress.instance.IsLearned(CollectibleAbility.WallHop));
		Assert.NotNull(player.GetComponent<FlutterJump>());
		Assert.Null(player.GetComponent<HopControl>());
		foreach (var t in new[] { typeof(AttackControl), typeof(AttackInAirControl), typeof(FlutterFly), typeof(DuckControl), typeof(ClimbAttackControl), typeof(DiveControl) })
			Assert.NotNull(player.GetComponent(t));
		Assert.Null(player.GetComponent<GlideControl>());
	}

	[Fact]
	public void TheRunStepsUpTheLedgeClimbsTheClimbableWallAndStopsAtTheWall()
	{
		Load("1-1");
		Right();
		while (player.transform.position.x < 5f) Host.Step();
		Assert.Equal(0.8f, player.transform.position.y, 2); // on the ledge
		Host.Step(60);
		Assert.Equal(PlayerStatus.Climb, player.Status);
		Host.Step(90);
		Assert.Equal(PlayerStatus.Idle, player.Status);
		Assert.Equal(15.75f, player.transform.position.x, 2); // against the wall
		Assert.Equal(0.5f, player.transform.position.y, 2);
	}

	[Fact]
	public void ASwipeTheOtherWayTurnsTheRun()
	{
		Load("1-1");
		Right();
		Host.Step(10);
		// The x reached after the first run is kept to show that the left swipe reverses the
		// motion.
		float x = player.transform.position.x;
		Left();
		Host.Step(10);
		Assert.Equal(PlayerDirection.Left, player.Facing);
		Assert.True(player.transform.position.x < x);
	}

	[Fact]
	public void AHeldJumpRisesHigherThanAnEarlyReleaseAndAHopLowerStill()
	{
		Load("1-1");
		// The hop is measured in 1-1, where HopControl is attached; the released and held jumps
		// use 1-3's FlutterJump. A hold of 12 must beat the early release by more than 0.3.
		float hop = Peak(() => Up());
		Load("1-3");
		float released = Peak(() => Up());
		float held = Peak(() => Up(12));
		Assert.InRange(released, 1.6f, 2.3f);
		Assert.True(held > released + 0.3f, held + " vs " + released);
		Assert.InRange(hop, 1.0f, 1.3f);
	}

	[Fact]
	public void FlapsLaunchAgainInTheAirUpToTheLimit()
	{
		Load("1-3");
		Up();
		Host.Step(2);
		// single is one Up followed by two steps; flapped is four Ups back to back. The extra
		// height must be between 1 and 2.5.
		float single = Peak(() => { });
		Load("1-3");
		Up(); Up(); Up(); Up();
		float flapped = Peak(() => { });
		Assert.True(flapped > single + 1f, flapped + " vs " + single);
		Assert.True(flapped < single + 2.5f);
	}

	[Fact]
	public void GlidingSlowsARunningFallUnlessItIsAQuickFall()
	{
		// Glide is learned before load so GlideControl gets attached. After 20 steps of falling
		// from (50, 8) while running right, the velocity sits at the glide caps; a down swipe
		// switches to gravity's maximum fall speed at once.
		GameProgress.instance.Learn(CollectibleAbility.Glide);
		Load("1-1");
		Assert.NotNull(player.GetComponent<GlideControl>());
		Put(50, 8);
		Right();
		Host.Step(20);
		Assert.Equal(-player.Settings.glide.maxFallingSpeed, player.velocity.y, 3);
		Assert.Equal(player.Settings.glide.maxHorizontalSpeed, player.velocity.x, 3);
		Down();
		Assert.Equal(-player.Settings.gravity.maxFallingSpeed, player.velocity.y);
	}

	[Fact]
	public void ADownSwipeFallsFastAndASecondDives()
	{
		Load("1-1");
		// In 1-1 a down swipe only makes the fall fast. In 1-3 a second down swipe dives, which
		// counts as attacking, and an up swipe ends the dive.
		Put(0, 5);
		Down();
		Assert.Equal(PlayerStatus.Falling, player.Status);
		Assert.Equal(-player.Settings.gravity.maxFallingSpeed, player.velocity.y);

		Load("1-3");
		Put(0, 8);
		Down();
		Assert.Equal(PlayerStatus.Falling, player.Status);
		Down();
		Assert.Equal(PlayerStatus.Diving, player.Status);
		Assert.True(player.CheckAttacking());
		Up();
		Assert.NotEqual(PlayerStatus.Diving, player.Status);
	}

	[Fact]
	public void DuckingHalvesTheBodyAndStandsOnlyWhenThereIsRoom()
	{
		Load("1-2");
		// Ducking halves the box to height 0.5 with its bottom at 0; the release waits for the
		// minimum duration, and the player stands within 15 steps.
		Commands.Swipe(400, 300, 400, 100, 0);
		Assert.Equal(PlayerStatus.Ducking, player.Status);
		Assert.Equal(0.5f, player.BoundingBox.Size.y, 3);
		Assert.Equal(0f, player.BoundingBox.Bottom, 3);
		Host.Step(15);
		Assert.Equal(PlayerStatus.Idle, player.Status); // the release waited for the minimum duration
		Assert.Equal(1f, player.BoundingBox.Size.y, 3);

		Put(22, 0.5f, PlayerStatus.Idle); // under the ceiling, 1.8 above the ground
		// A platform named "Low" is added over the player; with it in place the player is still
		// ducking 30 steps later, because there is no room to stand.
		Scenes.Platform("Low", 21, 0.7f, 3, 0.2f);
		Commands.Swipe(400, 300, 400, 100, 0);
		Host.Step(30);
		Assert.Equal(PlayerStatus.Ducking, player.Status);
	}

	[Fact]
	public void AttacksSpendChunksThatRefillOverTime()
	{
		Load("1-3");
		Put(50, 0.5f, PlayerStatus.Idle);
		// Each right swipe made 10 steps apart spends an attack chunk. With more than 2 used,
		// GroundAttack is refused, and 60 steps refill enough to attack again.
		for (int i = 0; i < 3; i++) { Right(); Host.Step(10); }
		Assert.Equal(PlayerStatus.Running, player.Status);
		Assert.True(player.AttackChunksUsed > 2f);
		player.GroundAttack();
		Assert.NotEqual(PlayerStatus.Attacking, player.Status);
		Host.Step(60);
		player.GroundAttack();
		Assert.Equal(PlayerStatus.Attacking, player.Status);
	}

	[Fact]
	public void AirAttacksDashAndTurn()
	{
		Load("1-3");
		// A left swipe while falling from (0, 4) is an air attack facing left, and it ends in
		// Falling within 10 steps.
		Put(0, 4);
		Left();
		Assert.Equal(PlayerStatus.AirAttacking, player.Status);
		Assert.Equal(PlayerDirection.Left, player.Facing);
		Assert.True(player.CheckAttacking());
		Host.Step(10);
		Assert.Equal(PlayerStatus.Falling, player.Status);
	}

	[Fact]
	public void ClimbingAWallAttacksUpItAndHangJumpsAway()
	{
		Load("1-3");
		// At x 9.5 a right swipe climbs the wall; an up swipe attacks up it for less than 7 steps.
		// A left swipe jumps away to the left.
		Put(9.5f, 0.5f, PlayerStatus.Idle);
		Right();
		Assert.Equal(PlayerStatus.Climb, player.Status);
		Up();
		Assert.Equal(PlayerStatus.VerticalClimbAttacking, player.Status);
		Host.Step(7);
		Assert.Equal(PlayerStatus.Climb, player.Status);
		Left();
		Assert.Equal(PlayerStatus.Jumping, player.Status);
		Assert.Equal(PlayerDirection.Left, player.Facing);
		Host.Step(5);
		Assert.True(player.transform.position.x < 9.5f);
	}

	[Fact]
	public void ACeilingIsClimbedUnderneathUntilItsEdge()
	{
		Load("1-3");
		// At x 22 an up swipe climbs under the ceiling with the box top at 2.3. A right swipe
		// attacks along it, and 40 steps later the player is on the ground past x 26.
		Put(22, 0.5f, PlayerStatus.Idle);
		Up();
		Host.Step(5);
		Assert.Equal(PlayerStatus.CeilingClimbing, player.Status);
		Assert.Equal(2.3f, player.BoundingBox.Top, 2);
		Right();
		Assert.Equal(PlayerStatus.HorizontalClimbAttacking, player.Status);
		Host.Step(40);
		Assert.True(player.OnGround()); // dropped off the edge
		Assert.True(player.transform.position.x > 26f);
	}

	[Fact]
	public void SlopesSlideThePlayerDown()
	{
		Load("1-1");
		// Dropped at (37.5, 3) onto the slope, the player slides right and down and cannot turn.
		// Within 40 more steps it reaches the ground at y 0.5.
		Put(37.5f, 3f);
		Host.Step(5);
		Assert.Equal(PlayerStatus.Sliding, player.Status);
		var before = player.transform.position;
		Host.Step(5);
		Assert.True(player.transform.position.x > before.x && player.transform.position.y < before.y);
		Left();
		Assert.Equal(PlayerDirection.Right, player.Facing); // no turning while sliding
		Host.Step(40);
		Assert.NotEqual(PlayerStatus.Sliding, player.Status);
		Assert.Equal(0.5f, player.transform.position.y, 2);
	}

	[Fact]
	public void PegsHangAPlayerWhoKnowsWallHopFromBelowOncePerPass()
	{
		Load("1-3");
		// A jump at (29.8, 1.5) catches the peg, with the box top at 2.1 and centred on x 30. It
		// still hangs 10 steps later, and a left swipe jumps off.
		Put(29.8f, 1.5f, PlayerStatus.Jumping);
		Assert.Equal(PlayerStatus.Hanging, player.Status);
		Assert.Equal(2.1f, player.BoundingBox.Top, 3);
		Assert.Equal(30f, player.BoundingBox.Center.x, 3);
		Host.Step(10);
		Assert.Equal(PlayerStatus.Hanging, player.Status);
		Left();
		Assert.Equal(PlayerStatus.Jumping, player.Status);
		Host.Step(2);
		Assert.NotEqual(PlayerStatus.Hanging, player.Status); // still inside the trigger: no second catch

		Load("1-3");
		player.transform.position = new Vector3(30f, 2.3f, 0); // centre above the peg's
		player.Status = PlayerStatus.Jumping;
		// With the player's centre above the peg's and a small upward velocity, it is not caught,
		// so a catch happens only from below.
		player.velocity = new Vector2(0f, 0.1f);
		Host.Step();
		Assert.NotEqual(PlayerStatus.Hanging, player.Status);

		// FreshProgress clears WallHop, so the same jump at the peg no longer catches it.
		FreshProgress();
		Load("1-1");
		Put(29.8f, 1.5f, PlayerStatus.Jumping); // WallHop not learned
		Assert.NotEqual(PlayerStatus.Hanging, player.Status);
	}
}
