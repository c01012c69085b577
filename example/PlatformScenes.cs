// The host's platform level scenes: the player with its controls and platform detector, the
// course (ground, a low ledge, a climbable wall, a wall, a ceiling to climb under, a peg, a
// climbable plateau and a slope down from it), the camera, the music and the "Level" object.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static Scenes()
	{
		foreach (var level in LevelManager.instance.Where(l => l.type == LevelType.Platform))
			builders[level.name] = () => PlatformLevelScene(level.name);
		foreach (var level in LevelManager.instance.Where(l => l.type == LevelType.Space))
			builders[level.name] = SpaceLevelScene;
		foreach (var level in LevelManager.instance.Where(l => l.type == LevelType.Fall))
			builders[level.name] = FallLevelScene;
		RegisterMenus();
	}

	/// <summary>Abilities each example level grants, so its moves can be tried from the example.</summary>
	static CollectibleAbility[] GrantedIn(string level)
	{
		switch (level) {
		case "1-1": return new CollectibleAbility[0];
		case "1-2": return new[] { CollectibleAbility.Attack, CollectibleAbility.Duck };
		default: return ((CollectibleAbility[])System.Enum.GetValues(typeof(CollectibleAbility))).Where(a => a != CollectibleAbility.Glide).ToArray();
		}
	}

	public static void PlatformLevelScene(string name)
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		OT.view.worldBounds = new Rect(-10, -10, 100, 30);
		Make("Abilities").AddComponent<GrantAbilities>().abilities = GrantedIn(name);
		UIRoot();
		var level = Make("Level", "Level");
		level.AddComponent<PlatformLevel>();
		Sounds<GenericSoundScript>(level, "Click", "BabyPoint", "OrbPoint", "HeartPoint");
		level.AddComponent<PlatformMenu>();

		var camera = Make("Main Camera", "MainCamera", 2, 1);
		camera.transform.position = new Vector3(2, 1, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<CamGeneralSettings>();
		camera.AddComponent<VignettingMediator>();
		var vignette = Make("Vignette");
		vignette.AddComponent<Animation>().SetCurve("intensity", 0f, 0.2f, 1f, 0.6f, 2f, 0.2f);
		vignette.AddComponent<VignetteAnimator>();
		Music();
		if (name == "2-2") {
			var intro = Make("Intro Trigger", "Untagged", 3f, 1f);
			intro.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4f, 1f);
			intro.AddComponent<IntroScene>();
		}
		if (name == "1-3") {
			var pedestal = Make("Pedestal");
			pedestal.AddComponent<UIToolkit>();
			pedestal.AddComponent<PedestalSlideshow>().currentSlides = PedestalSlideshow.SetSlides.DarkForest;
		}

		PlatformCourse();
		Player(0f, 0.5f);
		PlayerEffect<PoofParticle>("Poof");
		PlayerEffect<AttackBurstParticle>("AttackBurst");
		PlayerEffect<TrailParticle>("Trail");
		PlayerEffect<BigPoofParticle>("BigPoof");
		Walker(45f, 1f);
		Enemies();
	}

	/// <summary>A player effect as its prefab has it: a sprite child for the sprite effects, a particle system for the others.</summary>
	public static T PlayerEffect<T>(string name) where T : PlayerParticle
	{
		var go = Make(name);
		if (typeof(PlayerShurikenParticle).IsAssignableFrom(typeof(T))) go.AddComponent<ParticleSystem>().duration = 0.5f;
		else Make(name + " Sprite", "Untagged", 0, 0, go.transform).AddComponent<OTAnimatingSprite>().AddFrameset("", 0, 6, 12);
		return go.AddComponent<T>();
	}

	/// <summary>An AI that stands on the platforms, with its sprite off centre and the snap utility.</summary>
	public static GameObject Walker(float x, float y)
	{
		var walker = Make("Walker", "Untagged", x, y);
		walker.AddComponent<BoxCollider>();
		walker.AddComponent<Rigidbody>();
		walker.AddComponent<PlatformCollidableAI>();
		walker.AddComponent<AIPlatformSnapUtil>();
		var sprite = Make("Walker Sprite", "Untagged", 0.25f, 0.5f, walker.transform).AddComponent<OTSprite>();
		sprite.size = new Vector2(1.5f, 2f);
		var detector = Make("Walker Detector", "Untagged", 0, 0, walker.transform);
		detector.layer = LayerMask.NameToLayer("PlatformDetector");
		detector.AddComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1f);
		detector.AddComponent<PlatformDetectorHelper>();
		return walker;
	}

	static void Music()
	{
		var music = Make("MusicHandler");
		music.AddComponent<AudioSource>().clip = new AudioClip("Level Music");
		music.AddComponent<MusicHandler>();
	}

	/// <summary>A space level: the ship steered by tilt, the space HUD on the "Level" object.</summary>
	public static void SpaceLevelScene()
	{
		// Space levels are played upright; the art the HUD measures itself by has its own sizes.
		Screen.orientation = ScreenOrientation.Portrait;
		UIToolkit.imageSizes["spaceHUD_Container.png"] = new Vector2(640, 184);
		UIToolkit.imageSizes["raceHUD_back.png"] = new Vector2(40, 600);
		UIToolkit.imageSizes["raceHUD_ship.png"] = new Vector2(40, 64);
		UIToolkit.imageSizes["spaceWin_Back.png"] = UIToolkit.imageSizes["spaceLose_Back.png"] = new Vector2(480, 360);
		LevelWithHud<SpaceHUD>(0, -3).AddComponent<SpaceshipControls>();
	}

	/// <summary>A falling level: the falling player and the falling HUD on the "Level" object.</summary>
	public static void FallLevelScene()
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		LevelWithHud<FallingGUI>(0, 0).AddComponent<FallPlayer>();
	}

	/// <summary>The UI, camera and music, the "Level" object with Level and the HUD, and the Player object it returns.</summary>
	static GameObject LevelWithHud<T>(float x, float y) where T : PauseMenu
	{
		UIRoot();
		Camera2D(0, 0);
		Music();
		var level = Make("Level", "Level");
		level.AddComponent<Level>();
		Sounds<GenericSoundScript>(level, "Click", "First Star", "Second Star", "Third Star");
		level.AddComponent<T>();
		return Make("Player", "Player", x, y);
	}

	/// <summary>The UI object with one toolkit under it.</summary>
	public static UIToolkit UIRoot()
	{
		var ui = Make("UI");
		ui.AddComponent<UI>();
		var kit = Make("UIToolkit", "Untagged", 0, 0, ui.transform);
		return kit.AddComponent<UIToolkit>();
	}

	/// <summary>A platform: a box on the "Platform" layer, left, bottom, width and height in world units, turned by rotation degrees.</summary>
	public static GameObject Platform(string name, float left, float bottom, float width, float height, string tag = "Untagged", float rotation = 0f)
	{
		var go = Make(name, tag, left + width / 2f, bottom + height / 2f);
		go.layer = LayerMask.NameToLayer("Platform");
		go.transform.rotation = Quaternion.Euler(0, 0, rotation);
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		return go;
	}

	public static void PlatformCourse()
	{
		Platform("Ground", -5, -1, 135, 1);
		Platform("Ledge", 4, 0, 3, 0.3f);
		Platform("ClimbWall", 10, 0, 1, 3, "ClimbablePlatform");
		Platform("Wall", 16, 0, 1, 1.2f);
		Platform("Ceiling", 20, 2.3f, 6, 0.5f, "CeilingClimbablePlatform");
		var peg = Make("Peg", "Untagged", 30, 1.9f);
		peg.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1);
		peg.AddComponent<OTSprite>();
		peg.AddComponent<Peg>();
		Platform("Plateau", 33, 0, 3, 2, "ClimbablePlatform");
		// The slope runs down to the right from the plateau's top right corner, 21.8 degrees.
		var slope = Platform("Slope", 36, 0, 5.4f, 0.4f, "Untagged", -21.8f);
		slope.transform.position = new Vector3(38.43f, 0.81f, 0);
	}

	/// <summary>The player with its controls, the always-present run, turn and fall controls, and its platform detector.</summary>
	public static GameObject Player(float x, float y)
	{
		var player = Make("Player", "Player", x, y);
		player.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 1f);
		player.AddComponent<Rigidbody>();
		player.AddComponent<PlatformPlayer>();
		player.AddComponent<PlayerControls>();
		player.AddComponent<RunControl>();
		player.AddComponent<TurnControl>();
		player.AddComponent<FallFasterControl>();
		// The detector's layer meets only platforms, as the project's layer collision matrix has it.
		int detectorLayer = LayerMask.NameToLayer("PlatformDetector");
		for (int layer = 0; layer < 32; layer++)
			Physics.IgnoreLayerCollision(detectorLayer, layer, layer != LayerMask.NameToLayer("Platform"));
		var detector = Make("PlatformDetector", "Untagged", 0, 0, player.transform);
		detector.layer = detectorLayer;
		detector.AddComponent<BoxCollider>().size = new Vector3(0.9f, 1.4f, 1f);
		detector.AddComponent<PlatformDetectorHelper>();
		return player;
	}
}
