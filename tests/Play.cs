using System.Linq;
using UnityEngine;

/// <summary>Plays a level of the example's scene: taps on tiles where the main camera shows them.</summary>
public static class Play
{
	public static Camera Camera(int index) { return Game.Find<CameraManager>().GetCamera(index); }

	public static void Tap(Camera camera, Vector3 world)
	{
		Vector3 p = camera.WorldToScreenPoint(world);
		Game.Do("tap " + p.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	/// <summary>Taps the centre of a level tile where the main camera shows it.</summary>
	public static void TapTile(float x, float y) { Tap(Camera(CameraManager.CAMERA_MAIN), Scene.Tile(x, y)); }

	/// <summary>Taps the selector of a level in the level selection.</summary>
	public static void TapLevel(int number)
	{
		LevelSelector selector = Object.FindObjectsOfType(typeof(LevelSelector)).Cast<LevelSelector>().First(s => s.levelInfo.number == number);
		Tap(Camera(CameraManager.CAMERA_MENU), selector.transform.position);
	}

	/// <summary>A new run with the count of unlocked levels stored.</summary>
	public static void New(int unlocked)
	{
		Game.Start(setup: () => PlayerPrefs.SetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT, unlocked));
	}

	/// <summary>From the main menu: start, pick the level, wait for loading, continue, wait for the beams.</summary>
	public static void FromMainMenu(int number)
	{
		Game.Do("tap 567 352", "wait 1");
		TapLevel(number);
		Game.Do("wait 2.5", "tap 567 128", "wait 4");
	}

	/// <summary>A new run with the level unlocked, played from the main menu.</summary>
	public static void Start(int number)
	{
		New(number);
		FromMainMenu(number);
	}

	/// <summary>The tile of the first actor of a type.</summary>
	public static Vector2 TileOf(SceneObject.Type type)
	{
		Actor actor = Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().First(a => a.type == type);
		return Game.Find<GameManager>().getTileCoords(actor.transform.position);
	}
}
