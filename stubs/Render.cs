// Stand-in for the Unity engine (not the engine's code): cameras, renderers and GUI. Nothing is drawn;
// the host prints what would be shown (Engine.PrintScreen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(string name) { this.name = name; }
	}

	public class Font : Object
	{
		public Material material = new Material();
		public Font() { }
		public Font(string name) { this.name = name; material.name = name; }
	}

	public class Renderer : Component
	{
		[NonSerialized] Material sharedMaterial;
		public bool enabled { get { return componentEnabled; } set { componentEnabled = value; } }
		public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material()); } set { sharedMaterial = value; } }
		/// <summary>
		/// A box at the object's position sized by its scale, whatever is drawn; Unity takes the
		/// bounds from the mesh.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}

	public class ParticleEmitter : Component
	{
		public int particleCount;
		public void Emit() { particleCount++; Engine.Print("ParticleEmitter.Emit " + Engine.PathOf(gameObject)); }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Orthographic by default; a new Unity camera is perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public float nearClipPlane = 0.3f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public bool Draws(int layer) { return (cullingMask & (1 << layer)) != 0; }

		/// <summary>
		/// Always maps as an orthographic camera and ignores the camera's rotation; Unity uses the
		/// camera's own projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
				c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
				((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
	}

	public class GUIElement : Behaviour
	{
		internal virtual Rect ScreenRect() { return new Rect(0, 0, 0, 0); }
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = Color.white;
		public Rect pixelInset;

		internal override Rect ScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public int fontSize;
	}

	public class GUILayer : Behaviour
	{
		// The active element under the point, highest z first, among the layers this camera draws.
		public GUIElement HitTest(Vector3 screenPosition)
		{
			Camera camera = GetComponent<Camera>();
			GUIElement best = null;
			foreach (GUIElement e in Engine.Live<GUIElement>())
			{
				if (!e.enabled || camera == null || !camera.Draws(e.gameObject.layer)) continue;
				if (!e.ScreenRect().Contains(screenPosition)) continue;
				if (best == null || e.transform.position.z > best.transform.position.z) best = e;
			}
			return best;
		}
	}

	public static class GUI
	{
		// True in the frame in which a touch ends inside rect (GUI coordinates, y down from the top).
		public static bool Button(Rect rect, string text)
		{
			Engine.guiButtons.Add(Engine.PathOf(Engine.currentBehaviour.gameObject) + " button \"" + text + "\" rect=" + rect);
			Touch t;
			if (!Input.TryTouch(out t) || t.phase != TouchPhase.Ended) return false;
			return rect.Contains(new Vector2(t.position.x, Screen.height - t.position.y));
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed size; Unity reports the real screen or window.
		/// </summary>
		public static int width = 1136;
		public static int height = 640;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
