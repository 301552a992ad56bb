// Stand-in for Unity's Physics raycasts against box colliders (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin => o;
		public Vector3 direction => d;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual Bounds WorldBox => new Bounds(transform.position, Vector3.zero);

		// where the ray enters the world box, if it does so within maxDistance (a ray starting inside misses)
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default(RaycastHit);
			if (!enabled) return false;
			Bounds b = WorldBox;
			Vector3 min = b.min, max = b.max, o = ray.origin, d = ray.direction;
			if (b.Contains(o)) return false;
			double near = 0, far = maxDistance;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-9) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				double t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
				near = Math.Max(near, t1);
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			hitInfo = new RaycastHit { collider = this, distance = (float)near };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		// centre and size in local space, moved and scaled with the transform (rotation ignored)
		internal override Bounds WorldBox {
			get {
				var s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		// enabled box colliders of active scene objects, nearest first
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			var hits = new List<RaycastHit>();
			foreach (BoxCollider c in Object.FindObjectsOfType(typeof(BoxCollider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var h, distance)) hits.Add(h);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			var hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
	}
}
