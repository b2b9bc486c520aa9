using System.Linq;
using UnityEngine;

/// <summary>Starts the example's scene for a test and types the example's commands.</summary>
public static class Game
{
	/// <summary>A new run; setup sets the device's state (its stored prefs) before the scene loads; then
	/// the given seconds run.</summary>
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
	public static string Show(params string[] commands)
	{
		Do(commands);
		return Screen();
	}

	/// <summary>The one-shot sounds of a screen print.</summary>
	public static string Sounds(string screen)
	{
		return Line(screen, "sounds:").Substring("sounds:".Length).Trim();
	}

	/// <summary>The first line of a screen print that holds the text ("" when none does).</summary>
	public static string Line(string screen, string text)
	{
		return screen.Split('\n').FirstOrDefault(l => l.Contains(text)) ?? "";
	}

	/// <summary>How many console lines hold the text.</summary>
	public static int Count(string text) { return Engine.console.Count(l => l.Contains(text)); }

	public static void NoException() { Xunit.Assert.Equal(0, Count("Exception")); }

	/// <summary>Runs the body with LANG set to the language, then restores LANG.</summary>
	public static void InLanguage(string lang, System.Action body)
	{
		string old = System.Environment.GetEnvironmentVariable("LANG");
		System.Environment.SetEnvironmentVariable("LANG", lang);
		try { body(); }
		finally { System.Environment.SetEnvironmentVariable("LANG", old); }
	}

	public static T Find<T>() where T : Object { return Object.FindObjectOfType(typeof(T)) as T; }

}
