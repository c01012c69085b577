using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player of a platform level, on the object tagged "Player". The controls only request
/// actions; each action checks first that the current status allows it. Every frame the status
/// gives a velocity from the settings, gravity is added, CollisionHandler moves the player along
/// the platforms, and its queries then decide standing, walls, climbing, ceilings, slopes and
/// falling off an edge.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PlatformPlayer : PlayerMovement, ICollidable {
	private const float slopeProbe = 0.1f;

	public CAndWSettings settings = new CAndWSettings {
		movement = new CAndWSettings.BasicMovement { runningSpeed = 4f, slidingSpeed = 5f, climbingSpeed = 2.5f, walkingSpeed = 1.5f },
		attack = new CAndWSettings.Attack { speed = 8f, duration = 0.3f, chunks = 3, chunksEmptiedPerSecond = 0.5f },
		jump = new CAndWSettings.Jump { minHeight = 1.5f, maxHeight = 3f, wallJumpHeight = 1.5f, hopHeight = 0.75f },
		fly = new CAndWSettings.Fly { inAirLaunchHeight = 1f, maxTaps = 2 },
		glide = new CAndWSettings.Glide { maxHorizontalSpeed = 5f, horizontalAcceleration = 10f, maxFallingSpeed = 1.5f },
		duck = new CAndWSettings.Duck { speed = 2f, maximumSpeed = 7f, minimumDuration = 0.3f, maxSpeedDuration = 0.25f, slowdownDuration = 0.5f, minimumSpeed = 0f },
		gravity = new CAndWSettings.Gravity { acceleration = 30f, maxFallingSpeed = 15f },
		dive = new CAndWSettings.Dive { speed = 20f }
	};
	public int maxHealth = 3;
	public float invulnerableDuration = 1.5f;

	public event Action<int> OnHealthChanged;
	public event Action<int> OnTemporaryHealthChanged;
	public event Action OnPlayerStarted;

	public Vector2 velocity;

	public CAndWSettings Settings { get { return settings; } }
	public PlayerStatus Status { get; set; }
	public PlayerState State { get; set; }
	public PlayerDirection Facing { get; set; }
	public int Health { get; private set; }
	public float AttackChunksUsed { get; private set; }
	public CollisionHandler Handler { get; private set; }

	public bool Vulnerable {
		get { return Status != PlayerStatus.Dead && invulnerableTimeLeft <= 0f; }
	}

	public Rectangle BoundingBox {
		get {
			Bounds b = box.bounds;
			return new Rectangle(b.center.x, b.center.y, b.size.x, b.size.y);
		}
	}

	public ICollection<Platform> Platforms {
		get { return platforms; }
	}

	public Vector2 Position {
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	private readonly HashSet<Platform> platforms = new HashSet<Platform>();
	private BoxCollider box;
	private PlayerControls controls;
	private bool running;
	private bool started;
	private bool quickFall;
	private int quickFallFrame = -1;
	private int launchFrame = -1;
	private int flapsUsed;
	private float actionTimeLeft;
	private float duckTime;
	private bool standRequested;
	private float invulnerableTimeLeft;
	private int temporaryHealth;

	protected void Awake() {
		box = GetComponent<BoxCollider>();
		controls = GetComponent<PlayerControls>();
		Handler = new CollisionHandler(this);
		Health = maxHealth + (GameProgress.instance.IsPurchaseActive("ExtraHeart") ? 1 : 0);
		Facing = PlayerDirection.Right;
		Status = PlayerStatus.Falling;
	}

	/// <summary>
	/// A temporary heart bought on the lose screen is given for this try, once the HUD listens;
	/// the shop's Extra Heart, read in Awake, adds a heart to every try.
	/// </summary>
	protected IEnumerator Start() {
		if(!GameProgress.instance.IsPurchaseActive("TempHeart")) yield break;
		GameProgress.instance.RemovePurchase("TempHeart");
		yield return null;
		temporaryHealth++;
		if(OnTemporaryHealthChanged != null) OnTemporaryHealthChanged(1);
	}

	protected void Update() {
		if(controls != null && controls.enabled) controls.ApplyInput();
		float dt = Time.deltaTime;
		if(dt <= 0f) return;
		if(invulnerableTimeLeft > 0f) invulnerableTimeLeft -= dt;
		AttackChunksUsed = Mathf.Max(0f, AttackChunksUsed - settings.attack.chunksEmptiedPerSecond * dt);
		if(Status == PlayerStatus.Dead || Status == PlayerStatus.Hanging) return;

		Tick(dt);
		Vector2 move = NextVelocity(dt) * dt;
		// A move along the ground is level: CollisionHandler steps it up onto low ledges only when
		// it does not also press into the floor.
		if(OnGround() && Status != PlayerStatus.Sliding) move.y = 0f;
		float startX = Position.x;
		Handler.ApplyMovement(move);
		Settle(move.x != 0f && Mathf.Abs(Position.x - startX) < 0.0001f);
	}

	void Tick(float dt) {
		if(pushTimeLeft > 0f) pushTimeLeft -= dt;
		if(Status == PlayerStatus.Ducking) {
			duckTime += dt;
			if(standRequested) StopDuck();
		}
		if(actionTimeLeft <= 0f) return;
		actionTimeLeft -= dt;
		if(actionTimeLeft > 0f) return;
		switch(Status) {
		case PlayerStatus.Attacking:
			Status = running ? PlayerStatus.Running : PlayerStatus.Idle;
			break;
		case PlayerStatus.AirAttacking:
			Status = PlayerStatus.Falling;
			break;
		case PlayerStatus.VerticalClimbAttacking:
			Status = PlayerStatus.Climb;
			break;
		case PlayerStatus.HorizontalClimbAttacking:
			Status = PlayerStatus.CeilingClimbing;
			break;
		}
	}

	float Direction {
		get { return Facing == PlayerDirection.Right ? 1f : -1f; }
	}

	float RunSpeed {
		get { return State == PlayerState.Slowed ? settings.movement.walkingSpeed : settings.movement.runningSpeed; }
	}

	Vector2 NextVelocity(float dt) {
		float g = settings.gravity.acceleration;
		float dir = Direction;
		switch(Status) {
		case PlayerStatus.Idle:
			velocity = Vector2.zero;
			break;
		case PlayerStatus.Running:
			velocity = new Vector2(dir * RunSpeed, 0f);
			break;
		case PlayerStatus.Ducking:
			velocity = new Vector2(dir * DuckSpeed(), 0f);
			break;
		case PlayerStatus.Attacking:
		case PlayerStatus.AirAttacking:
			velocity = new Vector2(dir * settings.attack.speed, 0f);
			break;
		case PlayerStatus.Diving:
			velocity = new Vector2(0f, -settings.dive.speed);
			break;
		case PlayerStatus.Climb:
		case PlayerStatus.CeilingClimbing:
			velocity = new Vector2(dir * settings.movement.climbingSpeed, settings.movement.climbingSpeed);
			break;
		case PlayerStatus.VerticalClimbAttacking:
			velocity = new Vector2(dir * settings.movement.climbingSpeed, settings.attack.speed);
			break;
		case PlayerStatus.HorizontalClimbAttacking:
			velocity = new Vector2(dir * settings.attack.speed, settings.movement.climbingSpeed);
			break;
		case PlayerStatus.Sliding:
			velocity = SlideVelocity();
			break;
		default:
			// Jumping, Hopping and Falling: gravity, with the run carried through the air.
			velocity.y = Mathf.Max(velocity.y - g * dt, -settings.gravity.maxFallingSpeed);
			if(quickFall) velocity.y = -settings.gravity.maxFallingSpeed;
			if(Gliding()) {
				velocity.y = Mathf.Max(velocity.y, -settings.glide.maxFallingSpeed);
				float target = dir * settings.glide.maxHorizontalSpeed;
				velocity.x = Mathf.Abs(target - velocity.x) <= settings.glide.horizontalAcceleration * dt ? target : velocity.x + Mathf.Sign(target - velocity.x) * settings.glide.horizontalAcceleration * dt;
			}
			else velocity.x = running ? dir * RunSpeed : 0f;
			break;
		}
		Vector2 result = velocity;
		if(pushTimeLeft > 0f) result.x = pushDirection * pushSpeed;
		return result;
	}

	bool Gliding() {
		return Status == PlayerStatus.Falling && !quickFall && running && GetComponent<GlideControl>() != null;
	}

	/// <summary>
	/// A running duck slides at full speed, then slows to the minimum; a standing one stays put.
	/// </summary>
	float DuckSpeed() {
		if(!running) return 0f;
		float slowing = duckTime - settings.duck.maxSpeedDuration;
		if(slowing <= 0f) return settings.duck.maximumSpeed;
		return Mathf.Lerp(settings.duck.maximumSpeed, settings.duck.minimumSpeed, slowing / Mathf.Max(0.0001f, settings.duck.slowdownDuration));
	}

	/// <summary>
	/// Down the slope at the sliding speed, parallel to its surface.
	/// </summary>
	Vector2 SlideVelocity() {
		Platform slope = SlopeUnder();
		if(slope == null) return Vector2.zero;
		float angle = slope.Collider.transform.eulerAngles.z * Mathf.Deg2Rad;
		Vector2 along = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		if(along.y > 0f) along = -along;
		Facing = slope.SlopeDirection;
		return along * settings.movement.slidingSpeed;
	}

	/// <summary>
	/// A sliding platform right under a bottom corner of the player.
	/// </summary>
	Platform SlopeUnder() {
		Rectangle b = BoundingBox;
		foreach(Vector2 corner in new[] { b.BottomLeft, b.BottomRight }) {
			RaycastHit hit;
			if(Physics.Raycast(corner + new Vector2(0f, slopeProbe / 2f), Vector3.down, out hit, slopeProbe, 1 << LayerMask.NameToLayer("Platform"))) {
				foreach(Platform p in platforms) {
					if(p.IsSliding() && p.Collider == hit.collider) return p;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// On the top of a level platform and not past its edges. Every platform the detector touches
	/// is asked, since a level move along the ground collides with nothing.
	/// </summary>
	bool StandingOnPlatform() {
		Rectangle b = BoundingBox;
		foreach(Platform p in platforms) {
			Rectangle r = p.Rectangle;
			if(!p.IsSliding() && Mathf.Abs(b.Bottom - r.Top) < Rectangle.Touching && !Handler.PastEdge(p)
			   && b.Right > r.Left + Rectangle.Touching && b.Left < r.Right - Rectangle.Touching) return true;
		}
		return false;
	}

	bool AgainstWallAhead() {
		return Facing == PlayerDirection.Right ? Handler.OnLeftEdge() : Handler.OnRightEdge();
	}

	/// <summary>
	/// The status that the move just made leads to; blocked tells that a sideways move was stopped
	/// dead, so a wall touched in passing, or a ledge low enough to step onto, stops nothing.
	/// </summary>
	void Settle(bool blocked) {
		bool onSlope = SlopeUnder() != null;
		bool grounded = StandingOnPlatform() || onSlope;
		switch(Status) {
		case PlayerStatus.Idle:
		case PlayerStatus.Running:
		case PlayerStatus.Attacking:
		case PlayerStatus.Ducking:
			if(!grounded) {
				if(Status == PlayerStatus.Ducking) Stand();
				Status = PlayerStatus.Falling;
				velocity.y = 0f;
			}
			else if(onSlope && Status != PlayerStatus.Attacking) {
				if(Status == PlayerStatus.Ducking) Stand();
				Status = PlayerStatus.Sliding;
			}
			else if(blocked && AgainstWallAhead() && Status != PlayerStatus.Ducking) {
				if(Handler.ClimbablePlatform()) Status = PlayerStatus.Climb;
				else if(Status == PlayerStatus.Running) {
					running = false;
					Status = PlayerStatus.Idle;
				}
			}
			break;
		case PlayerStatus.Sliding:
			if(!onSlope) Status = StandingOnPlatform() ? (running ? PlayerStatus.Running : PlayerStatus.Idle) : PlayerStatus.Falling;
			break;
		case PlayerStatus.Jumping:
		case PlayerStatus.Hopping:
		case PlayerStatus.Falling:
		case PlayerStatus.Diving:
		case PlayerStatus.AirAttacking:
			if(Handler.VerticalBlocking != null && velocity.y > 0f) {
				velocity.y = 0f;
				Platform ceiling = Handler.CeilingClimbablePlatform();
				Status = (ceiling != null && !Handler.PastEdge(ceiling)) ? PlayerStatus.CeilingClimbing : PlayerStatus.Falling;
			}
			else if(velocity.y <= 0f && grounded) {
				Land(onSlope);
			}
			else if(Handler.ClimbablePlatform() && AgainstWallAhead() && Status != PlayerStatus.Diving) {
				Status = PlayerStatus.Climb;
				quickFall = false;
			}
			else if((Status == PlayerStatus.Jumping || Status == PlayerStatus.Hopping) && velocity.y <= 0f) {
				Status = PlayerStatus.Falling;
			}
			break;
		case PlayerStatus.Climb:
		case PlayerStatus.VerticalClimbAttacking:
			if(!Handler.ClimbablePlatform()) {
				Status = grounded ? (running ? PlayerStatus.Running : PlayerStatus.Idle) : PlayerStatus.Falling;
				velocity.y = 0f;
				flapsUsed = 0;
			}
			break;
		case PlayerStatus.CeilingClimbing:
		case PlayerStatus.HorizontalClimbAttacking:
			Platform above = Handler.CeilingClimbablePlatform();
			if(above == null || Handler.PastEdge(above)) {
				Status = PlayerStatus.Falling;
				velocity.y = 0f;
			}
			break;
		}
	}

	void Land(bool onSlope) {
		quickFall = false;
		flapsUsed = 0;
		velocity.y = 0f;
		Status = onSlope ? PlayerStatus.Sliding : (running ? PlayerStatus.Running : PlayerStatus.Idle);
	}

	//**********************************************************************************
	// requests from the controls
	//**********************************************************************************

	/// <summary>
	/// Starts the run; the first one tells OnPlayerStarted.
	/// </summary>
	public void BeginRun() {
		if(Status == PlayerStatus.Dead) return;
		if(!started) {
			started = true;
			if(OnPlayerStarted != null) OnPlayerStarted();
		}
		running = true;
		if(Status == PlayerStatus.Idle) Status = PlayerStatus.Running;
	}

	bool CanLeaveGround() {
		return Status == PlayerStatus.Idle || Status == PlayerStatus.Running || Status == PlayerStatus.Sliding || (Status == PlayerStatus.Ducking && CanStand());
	}

	void Launch(float speed, PlayerStatus status) {
		if(Status == PlayerStatus.Ducking) Stand();
		velocity.y = speed;
		quickFall = false;
		launchFrame = Time.frameCount;
		Status = status;
	}

	public void Jump() {
		if(CanLeaveGround()) Launch((float)settings.GroundJumpVerticalLaunchSpeed, PlayerStatus.Jumping);
	}

	/// <summary>
	/// A small jump from the ground, or off a wall or peg, away from it.
	/// </summary>
	public void Hop() {
		if(Status == PlayerStatus.Climb || Status == PlayerStatus.Hanging) {
			Facing = Facing == PlayerDirection.Right ? PlayerDirection.Left : PlayerDirection.Right;
			running = true;
			Launch((float)settings.HopVerticalLaunchSpeed, PlayerStatus.Hopping);
		}
		else if(CanLeaveGround()) Launch((float)settings.HopVerticalLaunchSpeed, PlayerStatus.Hopping);
	}

	public bool Jumping() {
		return Status == PlayerStatus.Jumping && velocity.y > 0f;
	}

	/// <summary>
	/// Leaps off a wall or peg towards dir.
	/// </summary>
	public void HangJump(PlayerDirection dir) {
		if(Status != PlayerStatus.Climb && Status != PlayerStatus.Hanging && Status != PlayerStatus.VerticalClimbAttacking) return;
		Facing = dir;
		running = true;
		actionTimeLeft = 0f;
		Launch((float)settings.WallJumpVerticalLaunchSpeed, PlayerStatus.Jumping);
	}

	/// <summary>
	/// A flap in the air, up to fly.maxTaps times before landing; not in the frame the player left
	/// the ground, since the same swipe jumped.
	/// </summary>
	public void Launch() {
		bool inAir = Status == PlayerStatus.Jumping || Status == PlayerStatus.Hopping || Status == PlayerStatus.Falling;
		if(!inAir || launchFrame == Time.frameCount || flapsUsed >= settings.fly.maxTaps) return;
		flapsUsed++;
		Launch((float)settings.FlapLaunchSpeed, PlayerStatus.Jumping);
	}

	public void ApplyForce(Vector2 force) {
		velocity += force;
	}

	/// <summary>
	/// The quick fall: straight down at the falling speed limit. It also lets go of walls, pegs and
	/// ceilings, and ends a dive.
	/// </summary>
	public void Fall() {
		switch(Status) {
		case PlayerStatus.Jumping:
		case PlayerStatus.Hopping:
		case PlayerStatus.Falling:
		case PlayerStatus.Diving:
		case PlayerStatus.AirAttacking:
		case PlayerStatus.Climb:
		case PlayerStatus.Hanging:
		case PlayerStatus.CeilingClimbing:
		case PlayerStatus.HorizontalClimbAttacking:
			if(Status == PlayerStatus.Falling && quickFall) return;
			if(Status == PlayerStatus.Climb || Status == PlayerStatus.Hanging) running = false;
			Status = PlayerStatus.Falling;
			quickFall = true;
			quickFallFrame = Time.frameCount;
			actionTimeLeft = 0f;
			break;
		}
	}

	/// <summary>
	/// A diving attack, from a quick fall begun by an earlier swipe.
	/// </summary>
	public void Dive() {
		if(Status == PlayerStatus.Falling && quickFall && quickFallFrame != Time.frameCount) Status = PlayerStatus.Diving;
	}

	/// <summary>
	/// Halves the player's height, keeping its feet where they are; a running duck slides.
	/// </summary>
	public void BeginDuck() {
		if(!OnGround() || Status == PlayerStatus.Ducking || Status == PlayerStatus.Attacking) return;
		Status = PlayerStatus.Ducking;
		duckTime = 0f;
		standRequested = false;
		box.center = new Vector3(box.center.x, box.center.y - box.size.y / 4f, box.center.z);
		box.size = new Vector3(box.size.x, box.size.y / 2f, box.size.z);
	}

	/// <summary>
	/// Stands up once the duck has lasted its minimum and there is room above; until then the
	/// request waits.
	/// </summary>
	public void StopDuck() {
		if(Status != PlayerStatus.Ducking) return;
		standRequested = true;
		if(duckTime < settings.duck.minimumDuration || !CanStand()) return;
		Stand();
		Status = running ? PlayerStatus.Running : PlayerStatus.Idle;
	}

	bool CanStand() {
		return Handler.RaycastCheckClearanceAbove(box.size.y);
	}

	void Stand() {
		if(Status != PlayerStatus.Ducking) return;
		standRequested = false;
		box.size = new Vector3(box.size.x, box.size.y * 2f, box.size.z);
		box.center = new Vector3(box.center.x, box.center.y + box.size.y / 4f, box.center.z);
	}

	bool SpendAttackChunk() {
		if(AttackChunksUsed + 1f > settings.attack.chunks) return false;
		AttackChunksUsed += 1f;
		actionTimeLeft = settings.attack.duration;
		return true;
	}

	public void GroundAttack() {
		if(OnGround() && Status != PlayerStatus.Attacking && Status != PlayerStatus.Ducking && SpendAttackChunk()) Status = PlayerStatus.Attacking;
	}

	public void AirAttack(PlayerDirection dir) {
		if(!InAir() || Status == PlayerStatus.AirAttacking || Status == PlayerStatus.Diving || !SpendAttackChunk()) return;
		Facing = dir;
		velocity.y = 0f;
		Status = PlayerStatus.AirAttacking;
	}

	public void VerticalClimbAttack() {
		if(Status == PlayerStatus.Climb && SpendAttackChunk()) Status = PlayerStatus.VerticalClimbAttacking;
	}

	public void HorizontalClimbAttack() {
		if(Status == PlayerStatus.CeilingClimbing && SpendAttackChunk()) Status = PlayerStatus.HorizontalClimbAttacking;
	}

	public bool OnGround() {
		return Status == PlayerStatus.Idle || Status == PlayerStatus.Running || Status == PlayerStatus.Ducking || Status == PlayerStatus.Attacking || Status == PlayerStatus.Sliding;
	}

	public bool InAir() {
		return Status == PlayerStatus.Jumping || Status == PlayerStatus.Hopping || Status == PlayerStatus.Falling || Status == PlayerStatus.Diving || Status == PlayerStatus.AirAttacking;
	}

	public bool CheckClimbing() {
		return Status == PlayerStatus.Climb || Status == PlayerStatus.CeilingClimbing || Status == PlayerStatus.VerticalClimbAttacking || Status == PlayerStatus.HorizontalClimbAttacking || Status == PlayerStatus.Hanging;
	}

	public bool CheckAttacking() {
		return Status == PlayerStatus.Attacking || Status == PlayerStatus.AirAttacking || Status == PlayerStatus.VerticalClimbAttacking || Status == PlayerStatus.HorizontalClimbAttacking || Status == PlayerStatus.Diving;
	}

	/// <summary>
	/// An attack from the air bounces off what it hit; ground and climb attacks carry on.
	/// </summary>
	public void AttackMadeContact() {
		if(Status == PlayerStatus.Diving || Status == PlayerStatus.AirAttacking) {
			actionTimeLeft = 0f;
			Launch((float)settings.HopVerticalLaunchSpeed, PlayerStatus.Jumping);
		}
	}

	/// <summary>
	/// A hit while vulnerable takes a temporary heart if there is one, else a heart, then leaves the
	/// player invulnerable for a while; with no hearts left the player dies and the level is lost.
	/// </summary>
	public void Injure(DamageElement element) {
		if(!Vulnerable) return;
		if(temporaryHealth > 0) {
			temporaryHealth--;
			if(OnTemporaryHealthChanged != null) OnTemporaryHealthChanged(-1);
		}
		else {
			Health--;
			if(OnHealthChanged != null) OnHealthChanged(-1);
		}
		invulnerableTimeLeft = invulnerableDuration;
		Debug.Log("[player] hurt, health " + Health + (temporaryHealth > 0 ? " + " + temporaryHealth : ""));
		if(Health <= 0) Die();
	}

	void Die() {
		Status = PlayerStatus.Dead;
		velocity = Vector2.zero;
		Debug.Log("[player] died");
		if(Level.Current != null) Level.Current.Lose();
	}
}
