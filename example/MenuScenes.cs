// The host's title, menu, gate and film scenes: the first scene with TitleTasks; the menu scene
// that Loading.Load() reaches, with the top menu, the level select, infinite space and the shop,
// each with its own toolkit and camera target; a gate scene for each purchase a level needs; and
// a scene for each film (Cutscene level), whose film ends by itself.
using System;
using System.Collections;
using System.Linq;
using RenteNor;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterMenus()
	{
		builders["Title"] = TitleScene;
		builders[Loading.menuSceneName] = MenuScene;
		foreach (var level in LevelManager.instance.Where(l => !string.IsNullOrEmpty(l.purchase)))
			builders[level.purchase] = GateScene;
		foreach (var level in LevelManager.instance.Where(l => l.type == LevelType.Cutscene))
			builders[level.name] = FilmScene;
	}

	static void Camera2D(float x, float y)
	{
		var camera = Make("Main Camera", "MainCamera", x, y);
		camera.transform.position = new Vector3(x, y, -10);
		camera.AddComponent<Camera>();
	}

	public static void TitleScene()
	{
		UIRoot();
		Camera2D(0, 0);
		Make("Title").AddComponent<TitleTasks>();
	}

	/// <summary>A menu with its toolkit at the UI's origin and its camera target x units along.</summary>
	static T Menu<T>(string name, float x) where T : MenuBase
	{
		var go = Make(name);
		go.AddComponent<UIToolkit>();
		var menu = go.AddComponent<T>();
		menu.cameraTarget = Make(name + " Camera Target", "Untagged", x, 0, go.transform).transform;
		return menu;
	}

	static LevelSelectMenu.WorldEnvironment Environment(string name, LevelEnvironment environment)
	{
		var env = (LevelSelectMenu.WorldEnvironment)Activator.CreateInstance(typeof(LevelSelectMenu.WorldEnvironment), true);
		env.Name = name;
		env.environment = environment;
		env.buttonColorMuiltiplier = Color.white;
		return env;
	}

	public static void MenuScene()
	{
		UIRoot();
		Camera2D(0, 0);
		// The corner buttons are placed past the screen's corner; their art is large enough to reach in.
		UIToolkit.imageSizes["crowmart.png"] = UIToolkit.imageSizes["games_leaderboards_white.png"] = new Vector2(160, 160);
		GameObject.FindWithTag("MainCamera").AddComponent<CameraOrthelloSmoothMoveToPosition>();
		Sounds<GenericSoundScript>(Make("Menu Sound"), "Swipe", "Click");

		Menu<ModeSelect>("ModeSelect", 0f);
		var levels = Menu<LevelSelectMenu>("LevelSelect", 20f);
		levels.configName = "LevelSelect";
		levels.worlds = new[] {
			new LevelSelectMenu.World {
				name = "The Dark",
				environments = new[] {
					Environment("The Forest", LevelEnvironment.DarkForest),
					Environment("The Moon", LevelEnvironment.Moon),
					Environment("The City", LevelEnvironment.DarkCity),
					Environment("The Desert", LevelEnvironment.Desert),
					Environment("Sand City", LevelEnvironment.SandyCity),
				}
			}
		};
		int movie = 1;
		levels.cutscenes = LevelManager.instance.Where(l => l.type == LevelType.Cutscene)
			.Select(l => new LevelSelectMenu.LevelIcon { name = l.name, iconName = string.Format("levelSelect_Movie{0:00}.png", movie++) }).ToArray();
		Menu<InfiniteSpaceMenu>("InfiniteSpace", 40f).configName = "InfiniteSpaceMenu";
		Menu<CrowmartMenu>("Crowmart", 60f);
	}

	public static void GateScene()
	{
		UIRoot();
		Camera2D(0, 0);
		Make("Gate").AddComponent<Gate>();
	}

	/// <summary>A film level: the "Level" object with Level and the host's Film.</summary>
	public static void FilmScene()
	{
		Camera2D(0, 0);
		var level = Make("Level", "Level");
		level.AddComponent<Level>();
		level.AddComponent<Film>();
	}
}

/// <summary>
/// The host's stand-in for a film, which is not here: it plays for a few seconds, then the level
/// is won and the game goes on to the next gate or level.
/// </summary>
public class Film : MonoBehaviour
{
	public float seconds = 5f;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(seconds);
		GetComponent<Level>().Win(false);
		PurchaseUtil.LoadNextGateOrLevel();
	}
}
