// The host's enemies and props for the platform level scenes, one of each along the ground past
// the course, as their prefabs have them, and the darkness object on layer 14 that `call
// Darkness MoveTo X Y` moves.
using UnityEngine;

/// <summary>The host's handle on the darkness: an object on the darkness layer that call can move.</summary>
public class Darkness : MonoBehaviour
{
	/// <summary>
	/// Sets the whole position rather than moving by an offset, with z forced to 0: `call Darkness
	/// MoveTo -20 0` puts it at x -20 from wherever it was.
	/// </summary>
	public void MoveTo(float x, float y) { transform.position = new Vector3(x, y, 0); }
}

public static partial class Scenes
{
	/// <summary>Named clips for an object's sound script.</summary>
	static T Sounds<T>(GameObject go, params string[] names) where T : GenericSoundScript
	{
		// Reuses a T already on the object and adds one only when none is there, so a second call
		// replaces the clip list instead of stacking components.
		var sound = go.GetComponent<T>() ?? go.AddComponent<T>();
		sound.sounds = System.Array.ConvertAll(names, n => new GenericSoundScript.NamedSound(n, new AudioClip(n)));
		return sound;
	}

	static OTAnimatingSprite Animated(GameObject go, params object[] framesets)
	{
		var sprite = go.AddComponent<OTAnimatingSprite>();
		// Reads the arguments as flat triples of a name and two ints, all at 12 frames per second,
		// so their count must be a multiple of three; "Flying", 0, 4, "Death", 4, 4 gives two
		// framesets.
		for (int i = 0; i < framesets.Length; i += 3) sprite.AddFrameset((string)framesets[i], (int)framesets[i + 1], (int)framesets[i + 2], 12f);
		return sprite;
	}

	static BoxCollider Box(GameObject go, float w, float h, float x = 0, float y = 0)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 1);
		box.center = new Vector3(x, y, 0);
		return box;
	}

	/// <summary>
	/// Needs the Player to exist already, since scripts such as BushType find it by tag when they
	/// wake; PlatformLevelScene makes the player first. The ground spans x -5 to 130, so every
	/// ground enemy from 55 to 125 stands on it.
	/// </summary>
	public static void Enemies()
	{
		TrashCan(55f);
		Manhole(62f);
		DarkFlower(69f);
		Bush(76f);
		TrafficCone(82f);
		SawBlade(88f);
		DemonCrow(24f, 5f);
		CityBird(104f);
		Owl(108f);
		Gopher(114f);
		ShadowCreature(120f);
		ParticleHazard(125f);
		// The darkness starts at x -60, past the ground's left end at -5, and its 40-high box
		// reaches from y -20 to 20.
		var dark = Make("Darkness", "Untagged", -60f, 0f);
		dark.layer = 14;
		Box(dark, 4f, 40f);
		dark.AddComponent<Rigidbody>();
		dark.AddComponent<Darkness>();
	}

	/// <summary>
	/// Shared by the trash can, manhole and dark flower sprites, which thus have one frame layout.
	/// </summary>
	static readonly object[] landMineFrames = { "Sitting", 0, 1, "Shaking", 1, 4, "Attacking", 40, 18, "AttackingFLIP", 60, 12, "AttackingUp", 80, 12, "Death", 100, 6, "Withdraw", 110, 6 };

	/// <summary>
	/// T is only constrained here; each caller adds its T itself, last, after the sprite and
	/// detector children.
	/// </summary>
	static GameObject LandMine<T>(string name, float x) where T : LandMineAIBase
	{
		// The ground's top is at y 0, so a centre of 0.5 seats a one-high box on it.
		var mine = Make(name, "Untagged", x, 0.5f);
		mine.AddComponent<AudioSource>().clip = new AudioClip(name + " Rustle");
		Sounds<PlatformSound>(mine, "Attack", "Break", "Tilt", "Twitching", "Fall");
		var shake = Make(name + " Shake Detector", "Untagged", 0, 0, mine.transform);
		Box(shake, 6f, 3f);
		shake.AddComponent<LandMineShakeDetector>();
		return mine;
	}

	public static GameObject TrashCan(float x)
	{
		var can = LandMine<TrashCan>("TrashCan", x);
		var sprite = Make("TrashCan Sprite", "Untagged", 0, 0, can.transform);
		Animated(sprite, landMineFrames);
		Box(sprite, 1f, 1f);
		sprite.AddComponent<TrashCanSprite>();
		// Side detectors at x -1.5 and 1.5, each 1.5 wide, cover -2.25 to 2.25; their names carry
		// the offset, as "TrashCan Attack 1.5", with a dot because Main sets the invariant
		// culture.
		foreach (var side in new[] { -1.5f, 1.5f }) {
			var d = Make("TrashCan Attack " + side, "Untagged", side, 0, can.transform);
			Box(d, 1.5f, 1f);
			d.AddComponent<TrashCanAttackDetector>();
		}
		var up = Make("TrashCan Attack Up", "Untagged", 0, 1.2f, can.transform);
		Box(up, 1f, 1.4f);
		// Only this upper detector is set to Vertical; the side ones keep the field's default.
		up.AddComponent<TrashCanAttackDetector>().direction = TrashCanAttackDetector.DetectDirection.Vertical;
		can.AddComponent<TrashCan>();
		return can;
	}

	public static GameObject Manhole(float x)
	{
		var hole = LandMine<Manhole>("Manhole", x);
		var sprite = Make("Manhole Sprite", "Untagged", 0, 0, hole.transform);
		Animated(sprite, landMineFrames);
		Box(sprite, 1.2f, 1f);
		sprite.AddComponent<ManholeSprite>();
		var attack = Make("Manhole Attack", "Untagged", 0, 0.5f, hole.transform);
		Box(attack, 3f, 2f);
		attack.AddComponent<LandMineAttackDetector>();
		hole.AddComponent<Manhole>();
		return hole;
	}

	public static GameObject DarkFlower(float x)
	{
		var flower = LandMine<DarkFlowerScript>("DarkFlower", x);
		var sprite = Make("DarkFlower Sprite", "Untagged", 0, 0, flower.transform);
		Animated(sprite, landMineFrames);
		Box(sprite, 1f, 1f);
		// Parented to the sprite, not the flower, so it follows the sprite; 0.3 down and 0.4 high,
		// it covers the sprite's lower part.
		var hit = Make("DarkFlower HitBox", "Untagged", 0, -0.3f, sprite.transform);
		Box(hit, 0.8f, 0.4f);
		hit.AddComponent<LandMineHitBox>();
		sprite.AddComponent<DarkFlowerSprite>();
		var attack = Make("DarkFlower Attack", "Untagged", 0, 0.5f, flower.transform);
		Box(attack, 2.5f, 2f);
		attack.AddComponent<DarkFlowerAttack>();
		flower.AddComponent<DarkFlowerScript>();
		return flower;
	}

	public static GameObject Bush(float x)
	{
		var bush = Make("Bush", "Untagged", x, 0.5f);
		Box(bush, 1.2f, 1f);
		// Added before Bush, so the PlatformSound that BushType requires is already there with its
		// Break clip.
		Sounds<PlatformSound>(bush, "Break");
		Make("Bush Sprite", "Untagged", 0, 0, bush.transform).AddComponent<OTSprite>();
		bush.AddComponent<Bush>();
		return bush;
	}

	public static GameObject TrafficCone(float x)
	{
		var cone = Make("TrafficCone", "Untagged", x, 0.4f);
		Box(cone, 0.6f, 0.8f);
		Sounds<PlatformSound>(cone, "Tilt", "Break");
		cone.AddComponent<TrafficCone>();
		return cone;
	}

	public static GameObject SawBlade(float x)
	{
		var saw = Make("SawBlade", "Untagged", x, 1f);
		Box(saw, 0.8f, 0.8f);
		saw.AddComponent<AudioSource>();
		Sounds<PlatformSound>(saw, "Loop", "Hit");
		saw.AddComponent<SawBlade>().distance = 4f;
		return saw;
	}

	public static GameObject DemonCrow(float x, float y)
	{
		var crow = Make("DemonCrow", "Untagged", x, y);
		Box(crow, 0.8f, 0.6f);
		Animated(crow, "Flying", 0, 4, "Death", 4, 4);
		Sounds<PlatformSound>(crow, "Caw1", "Caw2", "Death");
		crow.AddComponent<DemonCrow>();
		return crow;
	}

	public static GameObject CityBird(float x)
	{
		var bird = Make("CityBird", "Untagged", x, 0.3f);
		// The bird alone gets a sphere, radius 2, in place of a box.
		bird.AddComponent<SphereCollider>().radius = 2f;
		Animated(bird, "Sitting", 0, 1, "Flying", 1, 4, "Pulled", 5, 3);
		Sounds<GenericSoundScript>(bird, "Fly");
		bird.AddComponent<CityBird>();
		return bird;
	}

	public static GameObject Owl(float x)
	{
		// The perch holds the collider and both darkness scripts; the returned Owl and its head
		// are children under it.
		var perch = Make("Owl Perch", "Untagged", x, 1f);
		Box(perch, 1f, 1.5f);
		perch.AddComponent<DarknessCheck>();
		perch.AddComponent<DarknessPull>();
		var owl = Make("Owl", "Untagged", 0, 0, perch.transform);
		owl.AddComponent<OTSprite>();
		Animated(Make("Owl Head", "Untagged", 0, 0.5f, owl.transform), "Front", 0, 1, "Left", 1, 1, "Right", 2, 1);
		owl.AddComponent<Owl>();
		return owl;
	}

	public static GameObject Gopher(float x)
	{
		var gopher = Make("Gopher", "Untagged", x, 0.5f);
		Box(gopher, 3f, 1f);
		gopher.AddComponent<DarknessCheck>();
		Animated(Make("Gopher Sprite", "Untagged", 0, 0, gopher.transform), "Hiding", 0, 2, "PopUp", 2, 4, "Animate", 6, 4, "PopDown", 10, 4);
		gopher.AddComponent<Gopher>();
		return gopher;
	}

	public static GameObject ShadowCreature(float x)
	{
		var creature = Make("ShadowCreature", "Untagged", x, 1f);
		Box(creature, 1f, 2f);
		Sounds<PlatformSound>(creature, "Pull", "Laugh");
		var shadow = creature.AddComponent<ShadowCreature>();
		// The sprites and pullFrame are assigned after the component is added.
		shadow.headSprite = Make("Shadow Head", "Untagged", 0, 0.6f, creature.transform).AddComponent<OTSprite>();
		shadow.bodySprite = Make("Shadow Body", "Untagged", 0, 0, creature.transform).AddComponent<OTSprite>();
		shadow.pullFrame = 7;
		return creature;
	}

	public static GameObject ParticleHazard(float x)
	{
		var spray = Make("Spray", "Untagged", x, 1f);
		var ps = spray.AddComponent<ParticleSystem>();
		ps.loop = true;
		ps.sendCollisionMessages = true;
		ps.collisionArea = new Vector3(1f, 2f, 1f);
		ps.Play();
		spray.AddComponent<ParticleInjurePlatformPlayer>();
		return spray;
	}
}
