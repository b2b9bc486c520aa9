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
		Game.Do(Taps.Start, "wait 1");
		TapLevel(number);
		Game.Do("wait 2.5", Taps.Continue, "wait 4");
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

/// <summary>Taps on the buttons (screen 1136x640): the centres of their printed rects.</summary>
public static class Taps
{
	public const string Start = "tap 567 352", Sound = "tap 113 77", Tutorial = "tap 567 224", Info = "tap 1022 77";
	public const string Back = "tap 90 480", Positive = "tap 454 256", Negative = "tap 681 256", Continue = "tap 567 128";
	public const string Pause = "tap 1067 576", Undo = "tap 68 64", Switch = "tap 1067 64", Zoom = "tap 68 480";
	public const string Resume = "tap 568 448", Restart = "tap 568 320", Quit = "tap 568 192";
}
