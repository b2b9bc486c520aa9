// Stand-in for the Unity engine (not the engine's code): behaviours, time, input, application,
// resources, player prefs and the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int doneFrame;
		public bool isDone { get { return Engine.frame >= doneFrame; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal float resumeTime;
		internal int resumeFrame;
		internal AsyncOperation waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Engine.FindMessage(GetType(), methodName).Invoke(this, null) as IEnumerator;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.InvokeRepeating(this, methodName, time, repeatRate); }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Escape, RightArrow, O }

	public static class Input
	{
		internal static List<Touch> touches = new List<Touch>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		internal static bool TryTouch(out Touch t) { t = touches.Count > 0 ? touches[0] : new Touch(); return touches.Count > 0; }

		// A touch also acts as the mouse.
		public static Vector3 mousePosition { get { Touch t; return TryTouch(out t) ? (Vector3)t.position : Vector3.zero; } }
		/// <summary>
		/// The button name is ignored, so every button reads the first touch; Unity looks the name
		/// up among the input axes it defines.
		/// </summary>
		public static bool GetButton(string name) { Touch t; return TryTouch(out t) && t.phase != TouchPhase.Ended; }
		public static bool GetButtonDown(string name) { Touch t; return TryTouch(out t) && t.phase == TouchPhase.Began; }
		public static bool GetButtonUp(string name) { Touch t; return TryTouch(out t) && t.phase == TouchPhase.Ended; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// True on every frame the key is in the set, just like GetKey; in Unity GetKeyDown is true
		/// only in the frame the key is pressed.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
	}

	public enum SystemLanguage { English, German, French, Spanish, Korean }

	public static class Application
	{
		// Follows the process's UI culture (LANG); English when unknown.
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG");
				if (string.IsNullOrEmpty(lang)) lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
				switch (lang.Length >= 2 ? lang.Substring(0, 2).ToLowerInvariant() : "")
				{
					case "de": return SystemLanguage.German;
					case "fr": return SystemLanguage.French;
					case "es": return SystemLanguage.Spanish;
					case "ko": return SystemLanguage.Korean;
					default: return SystemLanguage.English;
				}
			}
		}

		// No scene is loaded (scenes are not written) and nothing is destroyed.
		public static void LoadLevel(string name) { Engine.Print("Application.LoadLevel " + name); Engine.levelLoadedFrame = Engine.frame + 1; }
		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation { doneFrame = Engine.frame + 1 }; }
		public static void Quit() { Engine.Print("Application.Quit"); Engine.quit = true; }
	}

	public class TextAsset : Object
	{
		public string text = "";
		public byte[] bytes = new byte[0];
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// A registered prefab, or a file under Resources beside the build as a TextAsset; else null.
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
			if (type != typeof(TextAsset) && type != typeof(Object)) return null;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				byte[] bytes = File.ReadAllBytes(file);
				return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = bytes, text = File.ReadAllText(file) };
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for this run, and only ints are kept; Unity's PlayerPrefs
		/// also store floats and strings and keep them between runs.
		/// </summary>
		internal static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			if (key == null) throw new ArgumentNullException("key");
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			if (key == null) throw new ArgumentNullException("key");
			ints[key] = value;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values; Unity reports the device's memory in megabytes.
		/// </summary>
		public static int systemMemorySize = 1024;
		public static int graphicsMemorySize = 256;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
		public static void LogError(object message) { Engine.Print("Error: " + message); }
		public static void Break() { Engine.Print("Debug.Break: the editor pauses"); }
		/// <summary>
		/// Both overloads do nothing; Unity draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
		{
			Engine.Print("Handheld.PlayFullScreenMovie " + path + " (" + mode + ")");
			return true;
		}
	}
}
