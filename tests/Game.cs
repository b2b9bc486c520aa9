using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starts the example's scene for a test and types the example's commands.</summary>
public static class Game
{
	/// <summary>Builds the scene and runs the given seconds; setup runs before the build (prefs,
	/// resources).</summary>
	public static void Start(int systemMemory = 1024, int graphicsMemory = 256, System.Action setup = null, float seconds = 1)
	{
		Engine.Reset();
		Engine.output = null;
		SystemInfo.systemMemorySize = systemMemory;
		SystemInfo.graphicsMemorySize = graphicsMemory;
		if (setup != null) setup();
		Scene.Build();
		Engine.Run(seconds);
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands) Program.Run(command);
	}

	public static string Screen() { return Engine.PrintScreen(); }

	/// <summary>Types the commands, then prints the screen.</summary>
	public static string Show(params string[] commands) { Do(commands); return Screen(); }

	public static T Find<T>() where T : Object { return Object.FindObjectOfType(typeof(T)) as T; }

	/// <summary>The console lines that contain the text.</summary>
	public static int Count(string text) { return Engine.console.Count(l => l.Contains(text)); }

	/// <summary>The line of the screen print that shows the object at the path.</summary>
	public static string Line(string screen, string path)
	{
		return screen.Split('\n').FirstOrDefault(l => l.Contains(" " + path + " ")) ?? "";
	}

	/// <summary>The one-shot sounds of a screen print, e.g. "slide_in, click".</summary>
	public static string Sounds(string screen)
	{
		return screen.Split('\n').Last(l => l.StartsWith("sounds:")).Substring(7).Trim();
	}

	/// <summary>The console holds no exception.</summary>
	public static void NoException() { Assert.Equal(0, Count("Exception")); }

	/// <summary>Runs the test with the process's LANG set, and restores it.</summary>
	public static void InLanguage(string lang, System.Action test)
	{
		string before = System.Environment.GetEnvironmentVariable("LANG");
		System.Environment.SetEnvironmentVariable("LANG", lang);
		try { test(); }
		finally { System.Environment.SetEnvironmentVariable("LANG", before); }
	}
}

/// <summary>Taps on the menus' buttons (screen 1136x640).</summary>
public static class Taps
{
	public const string Start = "tap 567 352", Sound = "tap 113 77", Tutorial = "tap 567 224", Info = "tap 1022 77";
	public const string Back = "tap 90 576", Positive = "tap 454 256", Negative = "tap 681 256";
}
