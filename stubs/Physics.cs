// Stand-in for the Unity engine (not the engine's code): box colliders, raycasts and triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled { get { return componentEnabled; } set { componentEnabled = value; } }
		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
		internal bool Live { get { return componentEnabled && !destroyed && gameObject.activeInHierarchy && !gameObject.IsAsset; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		// Takes the renderer's bounds when it is added to an object that has one.
		internal void FitRenderer()
		{
			Renderer r = GetComponent<Renderer>();
			if (r == null) return;
			Vector3 s = transform.lossyScale, b = r.bounds.size;
			size = new Vector3(s.x == 0 ? 0 : b.x / s.x, s.y == 0 ? 0 : b.y / s.y, s.z == 0 ? 0 : b.z / s.z);
		}

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			// The box stays axis-aligned and ignores the object's rotation; Unity turns a box
			// collider with its transform.
			return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
		}
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
		{
			return Raycast(origin, direction, out hit, Mathf.Infinity, -1);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
		{
			return Raycast(origin, direction, out hit, maxDistance, -1);
		}

		// The nearest enabled, non-trigger box on a layer in the mask that the ray enters; a box
		// holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = float.PositiveInfinity;
			foreach (Collider c in Engine.Live<Collider>())
			{
				// Triggers are always skipped, while Unity's raycasts hit triggers by default; a
				// mask of -1 also takes layer 2, which Unity's default mask leaves out.
				if (!c.Live || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				if (Enter(c.WorldBounds(), origin, d, out t) && t <= maxDistance && t < best)
				{
					best = t;
					hit.collider = c;
					hit.distance = t;
					hit.point = origin + d * t;
				}
			}
			return hit.collider != null;
		}

		static bool Enter(Bounds b, Vector3 o, Vector3 d, out float t)
		{
			Vector3 min = b.min, max = b.max;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			bool inside = true;
			t = 0;
			for (int i = 0; i < 3; i++)
			{
				if (os[i] < mins[i] || os[i] > maxs[i]) inside = false;
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) return false;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (inside || near > far || near < 0) return false;
			t = near;
			return true;
		}

		internal static bool Overlap(Bounds a, Bounds b)
		{
			float[] amin = { a.min.x, a.min.y, a.min.z }, amax = { a.max.x, a.max.y, a.max.z };
			float[] bmin = { b.min.x, b.min.y, b.min.z }, bmax = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				float overlap = Math.Min(amax[i], bmax[i]) - Math.Max(amin[i], bmin[i]);
				bool flat = amax[i] - amin[i] < 1e-4f || bmax[i] - bmin[i] < 1e-4f;
				if (flat ? overlap < 0 : overlap <= 0.01f) return false;
			}
			return true;
		}
	}
}
