// Stand-in for the Unity engine (not the engine's code): the host side. It builds scenes, registers
// prefabs and resources, runs frames (messages, coroutines, invokes, triggers, deferred destroys),
// takes touches and keys, and prints what the screen would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<Component> components = new List<Component>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<Object> destroyQueue = new List<Object>();
		static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static long orderCounter;
		static bool loading;
		internal static int frame;
		internal static int levelLoadedFrame = -1;
		internal static bool quit;
		internal static MonoBehaviour currentBehaviour;
		internal static List<string> guiButtons = new List<string>();
		internal static List<string> oneShots = new List<string>();

		/// <summary>Seconds of one frame, before Time.timeScale.</summary>
		public static float frameStep = 1f / 60f;
		/// <summary>Everything the console printed.</summary>
		public static List<string> console = new List<string>();
		/// <summary>Where the console prints; null prints nowhere.</summary>
		public static TextWriter output = Console.Out;
		public static bool HasQuit { get { return quit; } }

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float next, rate;
		}

		/// <summary>Forgets the scene, the prefabs, the prefs and the time: a new run.</summary>
		public static void Reset()
		{
			components.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			triggerPairs.Clear(); guiButtons.Clear(); oneShots.Clear(); console.Clear();
			Resources.assets.Clear(); PlayerPrefs.ints.Clear(); Input.touches.Clear(); Input.keys.Clear();
			frame = 0; levelLoadedFrame = -1; quit = false;
			Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
			// In this stub Random is reseeded with a fixed 1 on every Reset, so each run draws the
			// same numbers; Unity seeds its generator differently on each start unless the game
			// sets a seed.
			Random.Seed(1);
		}

		internal static long NextOrder() { return ++orderCounter; }

		internal static void Print(string line)
		{
			console.Add(line);
			if (output != null) output.WriteLine(line);
		}

		internal static string PathOf(GameObject go)
		{
			Transform parent = go.transform.parent;
			return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
		}

		#region objects and components

		internal static void AttachComponent(GameObject go, Component c)
		{
			c.owner = go;
			c.order = NextOrder();
			go.components.Add(c);
			components.Add(c);
		}

		static bool InScene(GameObject go) { return !go.destroyed && !go.IsAsset; }

		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (Component c in components.ToArray())
			{
				if (c is T && !c.destroyed && InScene(c.gameObject) && c.gameObject.activeInHierarchy) yield return (T)c;
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (go.GetComponent(rc.type) == null) AddComponent(go, rc.type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(go, c);
			if (c is BoxCollider) ((BoxCollider)c).FitRenderer();
			CopyFields(c, c, new Dictionary<Object, Object>());
			if (!loading && InScene(go) && go.activeInHierarchy) { Awake(c); Enable(c); }
			return c;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Component c in Live<Component>()) if (type.IsInstanceOfType(c)) found.Add(c);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		static List<Component> Tree(GameObject go)
		{
			List<Component> list = new List<Component>(go.components);
			foreach (Transform child in go.transform.ChildList()) list.AddRange(Tree(child.gameObject));
			return list;
		}

		static void Awake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			c.EngineAwake();
			Call(c, "Awake");
		}

		static void Enable(Component c)
		{
			if (!(c is MonoBehaviour) || !c.componentEnabled || c.onEnableSent || c.destroyed) return;
			c.onEnableSent = true;
			Call(c, "OnEnable");
		}

		static void Disable(Component c)
		{
			if (!c.onEnableSent) return;
			c.onEnableSent = false;
			Call(c, "OnDisable");
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf == value) return;
			List<Component> tree = Tree(go);
			Dictionary<Component, bool> before = tree.ToDictionary(c => c, c => c.gameObject.activeInHierarchy);
			go.activeSelf = value;
			if (loading || !InScene(go)) return;
			foreach (Component c in tree)
			{
				bool now = c.gameObject.activeInHierarchy;
				if (now == before[c]) continue;
				if (now) { Awake(c); Enable(c); }
				else { Disable(c); EndCoroutines(c); }
			}
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			b.componentEnabled = value;
			if (loading || !InScene(b.gameObject) || !b.gameObject.activeInHierarchy || !b.awoken) return;
			if (value) Enable(b); else Disable(b);
		}

		/// <summary>Builds a scene inside one call: no message runs while it builds; then Awake for every
		/// active component in creation order, then OnEnable.</summary>
		public static void LoadScene(System.Action build)
		{
			loading = true;
			try { build(); } finally { loading = false; }
			List<Component> scene = components.Where(c => InScene(c.gameObject)).ToList();
			foreach (Component c in scene) CopyFields(c, c, new Dictionary<Object, Object>());
			foreach (Component c in scene) if (c.gameObject.activeInHierarchy) Awake(c);
			foreach (Component c in scene) if (c.gameObject.activeInHierarchy) Enable(c);
		}

		/// <summary>Makes an object (with its children) an asset: outside the scene, no messages.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.isAsset = true;
			return go;
		}

		/// <summary>Registers an asset for Resources.Load.</summary>
		public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }

		#endregion

		#region instantiate and destroy

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			if (!loading)
			{
				List<Component> tree = Tree(copy).Where(c => c.gameObject.activeInHierarchy).ToList();
				foreach (Component c in tree) Awake(c);
				foreach (Component c in tree) Enable(c);
			}
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
			map[source] = copy;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				AttachComponent(copy, n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.ChildList()) CloneTree(child.gameObject, t, map);
			return copy;
		}

		// Public fields and [SerializeField] ones of serializable types, as the engine's serializer sees them.
		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (serialized.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (Serializable(f.FieldType)) list.Add(f);
				}
			}
			return serialized[type] = list.ToArray();
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return SerializableClass(t);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(to.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map));
		}

		// Arrays, Lists and [Serializable] instances are copied; a null one becomes empty (or new), as
		// after the engine's deserialization; references into the copied tree point to their match.
		static object CloneValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object mapped;
				return value != null && map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (type == typeof(string)) return value ?? "";
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array source = value as Array;
				Array copy = Array.CreateInstance(element, source == null ? 0 : source.Length);
				for (int i = 0; source != null && i < source.Length; i++) copy.SetValue(CloneValue(source.GetValue(i), element, map), i);
				return copy;
			}
			if (IsList(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				if (value != null) foreach (object item in (IList)value) copy.Add(CloneValue(item, element, map));
				return copy;
			}
			if (SerializableClass(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value ?? copy, copy, map);
				return copy;
			}
			return value;
		}

		internal static void Destroy(Object obj)
		{
			if (!obj || obj.destroyPending) return;
			obj.destroyPending = true;
			destroyQueue.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (obj.destroyed) continue;
				GameObject go = obj as GameObject;
				Transform parent = go != null ? go.transform.parentTransform : null;
				List<Component> gone = go != null ? Tree(go) : new List<Component> { (Component)obj };
				foreach (Component c in gone) Disable(c);
				foreach (Component c in gone) if (c.awoken && !c.destroyed) { Call(c, "OnDestroy"); }
				foreach (Component c in gone)
				{
					c.destroyed = true;
					EndCoroutines(c);
					c.gameObject.components.Remove(c);
				}
				if (go != null)
				{
					foreach (Component c in gone) c.gameObject.destroyed = true;
					if (parent != null) parent.children.RemoveAll(t => t.gameObject == go);
				}
			}
			components.RemoveAll(c => c.destroyed);
		}

		#endregion

		#region messages, coroutines and invokes

		internal static MethodInfo FindMessage(Type type, string name)
		{
			MethodInfo method;
			if (messages.TryGetValue((type, name), out method)) return method;
			for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			return messages[(type, name)] = method;
		}

		// Calls a message found by name; an exception is printed as the engine's console would.
		static bool Call(Component c, string name, object arg = null)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return false;
			MethodInfo m = FindMessage(b.GetType(), name);
			if (m == null) return false;
			MonoBehaviour previous = currentBehaviour;
			currentBehaviour = b;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { PrintException(e.InnerException); }
			finally { currentBehaviour = previous; }
			return true;
		}

		static void PrintException(Exception e)
		{
			string[] trace = (e.StackTrace ?? "").Split('\n');
			Print(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", trace.Take(4)));
		}

		internal static void SendMessage(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray()) received |= Call(c, name, arg);
			if (!received) Print("Error: SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Print("Error: Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			MonoBehaviour previous = currentBehaviour;
			currentBehaviour = co.owner;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e) { PrintException(e); co.done = true; return; }
			finally { currentBehaviour = previous; }
			object y = co.routine.Current;
			co.resumeFrame = frame + 1;
			// Only WaitForSeconds and AsyncOperation are waited on here; any other yielded value,
			// a nested Coroutine or WaitForEndOfFrame included, resumes on the next frame, whereas
			// Unity waits for a yielded Coroutine to finish and resumes WaitForEndOfFrame at the
			// end of the same frame.
			co.resumeTime = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : float.NegativeInfinity;
			co.waitFor = y as AsyncOperation;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (frame < co.resumeFrame || Time.time < co.resumeTime - 1e-4f) continue;
				if (co.waitFor != null && !co.waitFor.isDone) continue;
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner && (name == null || co.methodName == name)) co.done = true;
		}

		static void EndCoroutines(Component c)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)c) co.done = true;
		}

		internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, next = Time.time + time, rate = rate });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time < i.next - 1e-4f || !i.owner.gameObject.activeInHierarchy) continue;
				Call(i.owner, i.method);
				if (i.rate > 0) i.next += i.rate; else invokes.Remove(i);
			}
		}

		#endregion

		#region frames and input

		/// <summary>Runs one frame: Start for new components, triggers, Update, the engine's own
		/// components, coroutines and invokes, OnGUI, then the end-of-frame destroys.</summary>
		public static void Step()
		{
			frame++;
			// Every frame lasts exactly frameStep times timeScale, unlike Unity, where deltaTime
			// follows the real time each frame took.
			Time.deltaTime = frameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				if (b.awoken && b.componentEnabled && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
			}
			UpdateTriggers();
			// OnLevelWasLoaded always receives 1 in this stub, while Unity passes the index of the
			// level that was loaded.
			if (levelLoadedFrame == frame) foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.componentEnabled) Call(b, "OnLevelWasLoaded", 1);
			// Update is the only per-frame script message here besides OnGUI; this stub sends no
			// FixedUpdate or LateUpdate, which Unity sends to every enabled script that defines
			// them.
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.componentEnabled && b.started && !b.destroyed) Call(b, "Update");
			foreach (Component c in Live<Component>()) if (c.componentEnabled && !c.destroyed) c.EngineUpdate(Time.deltaTime);
			RunCoroutines();
			RunInvokes();
			guiButtons.Clear();
			// OnGUI runs once per frame here; Unity calls it at least twice per frame, for a
			// layout and a repaint event, and again for each input event.
			foreach (MonoBehaviour b in Live<MonoBehaviour>()) if (b.componentEnabled && b.started && !b.destroyed) Call(b, "OnGUI");
			ProcessDestroys();
			// Touches and keys last for one frame, and SetTouch keeps a single touch, so a held
			// finger must be set again every frame and no second finger can be down, unlike
			// Unity's touch input.
			Input.touches.Clear();
			Input.keys.Clear();
		}

		/// <summary>Runs frames for the given seconds of frame time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !quit; t += frameStep) Step();
		}

		/// <summary>A touch at a screen pixel (origin bottom left) for the next frame.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase) { Input.touches.Clear(); Input.touches.Add(new Touch { position = position, phase = phase }); }

		/// <summary>A key that is down in the next frame.</summary>
		public static void SetKey(KeyCode key) { Input.keys.Add(key); }

		static void UpdateTriggers()
		{
			List<Collider> live = Live<Collider>().Where(c => c.componentEnabled).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in live)
			{
				if (!a.isTrigger) continue;
				foreach (Collider b in live)
				{
					if (b == a || b.gameObject == a.gameObject || (b.isTrigger && b.order < a.order)) continue;
					// Overlapping bounds alone make a trigger pair in this stub, with no Rigidbody
					// needed; Unity sends trigger messages only when at least one collider of the
					// pair has a Rigidbody.
					if (Physics.Overlap(a.WorldBounds(), b.WorldBounds())) now.Add((a, b));
				}
			}
			// Only enter and exit are sent here; Unity also sends OnTriggerStay in each physics
			// step while a pair keeps overlapping.
			foreach ((Collider a, Collider b) in now) if (!triggerPairs.Contains((a, b))) SendTrigger("OnTriggerEnter", a, b);
			foreach ((Collider a, Collider b) in triggerPairs)
			{
				// A pair that ends because a box was disabled or destroyed sends no exit.
				if (!now.Contains((a, b)) && a.Live && b.Live) SendTrigger("OnTriggerExit", a, b);
			}
			triggerPairs = now;
		}

		static void SendTrigger(string message, Collider a, Collider b)
		{
			foreach (Component c in a.gameObject.components.ToArray()) if (c.awoken) Call(c, message, b);
			foreach (Component c in b.gameObject.components.ToArray()) if (c.awoken) Call(c, message, a);
		}

		#endregion

		#region the screen

		static Camera CameraFor(GameObject go)
		{
			return Live<Camera>().FirstOrDefault(c => c.componentEnabled && c.Draws(go.layer));
		}

		static string F(float f) { return f.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); }

		/// <summary>One line per visible item (GUI element, GUI.Button, sprite, text) with its path, its
		/// texture, atlas element or text, its alpha and its screen rect or position; then the music
		/// and the one-shot sounds played since the last print.</summary>
		public static string PrintScreen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Component c in Live<Component>())
			{
				if (!c.componentEnabled && !(c is TextMesh)) continue;
				Camera cam = CameraFor(c.gameObject);
				if (cam == null) continue;
				string path = PathOf(c.gameObject);
				if (c is GUITexture)
				{
					GUITexture g = (GUITexture)c;
					sb.AppendLine("gui " + path + " texture=" + (g.texture ? g.texture.name : "-") + " alpha=" + F(g.color.a) + " rect=" + g.ScreenRect());
				}
				else if (c is GUIText)
				{
					GUIText g = (GUIText)c;
					Vector3 p = g.transform.position;
					sb.AppendLine("guitext " + path + " \"" + g.text + "\" font=" + (g.font ? g.font.name : "-") + " size=" + g.fontSize + " at=(" + F(p.x * Screen.width) + ", " + F(p.y * Screen.height) + ")");
				}
				else if (c is exSprite)
				{
					exSprite s = (exSprite)c;
					Vector3 p = cam.WorldToScreenPoint(s.transform.position);
					exSpriteAnimation anim = s.spanim;
					sb.AppendLine("sprite " + path + " " + s.ElementName() + (anim != null && anim.Playing() != "" ? " anim=" + anim.Playing() : "")
						+ " alpha=" + F(s.color.a) + " at=(" + F(p.x) + ", " + F(p.y) + ")");
				}
				else if (c is TextMesh)
				{
					TextMesh t = (TextMesh)c;
					Vector3 p = cam.WorldToScreenPoint(t.transform.position);
					sb.AppendLine("textmesh " + path + " \"" + t.text + "\" font=" + (t.font ? t.font.name : "-") + " at=(" + F(p.x) + ", " + F(p.y) + ")");
				}
			}
			foreach (string b in guiButtons) sb.AppendLine(b);
			foreach (AudioSource a in Live<AudioSource>())
			{
				if (a.loop && a.clip) sb.AppendLine("music " + a.clip.name + (a.isPlaying ? " playing" : " paused"));
			}
			sb.AppendLine("sounds: " + string.Join(", ", oneShots));
			oneShots.Clear();
			return sb.ToString();
		}

		#endregion
	}
}
