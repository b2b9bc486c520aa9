using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the game's scene at 60 frames a second, reading one command a line from standard input:
/// wait S, tap X Y, swipe X1 Y1 X2 Y2, drag X1 Y1 X2 Y2, key NAME, show.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 3 && args[0] == "--memory")
		{
			SystemInfo.systemMemorySize = int.Parse(args[1]);
			SystemInfo.graphicsMemorySize = int.Parse(args[2]);
		}
		Engine.Reset();
		Scene.Build();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			try { Run(line); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Console.WriteLine("? " + line); }
		}
		if (Engine.HasQuit) Console.WriteLine("The game quit.");
		return 0;
	}

	static float N(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one command.</summary>
	public static void Run(string line)
	{
		string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "wait": Engine.Run(N(w[1])); break;
			case "tap": Touch(new Vector2(N(w[1]), N(w[2])), new Vector2(N(w[1]), N(w[2])), float.MaxValue); break;
			case "swipe": Touch(new Vector2(N(w[1]), N(w[2])), new Vector2(N(w[3]), N(w[4])), float.MaxValue); break;
			case "drag": Touch(new Vector2(N(w[1]), N(w[2])), new Vector2(N(w[3]), N(w[4])), 10); break;
			case "key": Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Engine.Step(); break;
			case "show": Console.Write(Engine.PrintScreen()); break;
			default: throw new ArgumentException(w[0]);
		}
	}

	/// <summary>A touch begins at from, moves to to at most step pixels a frame, and ends there.</summary>
	static void Touch(Vector2 from, Vector2 to, float step)
	{
		Engine.SetTouch(from, TouchPhase.Began);
		Engine.Step();
		Vector2 at = from;
		while (at != to)
		{
			at = Vector3.MoveTowards(at, to, step);
			Engine.SetTouch(at, TouchPhase.Moved);
			Engine.Step();
		}
		Engine.SetTouch(to, TouchPhase.Ended);
		Engine.Step();
	}
}
