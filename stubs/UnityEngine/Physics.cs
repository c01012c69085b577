// Stand-in for UnityEngine's physics as the scripts use it: colliders with world bounds, trigger
// contacts (sent by the Host each frame), Physics.Raycast against box colliders on a layer mask,
// and the project's layer names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public abstract Bounds bounds { get; }

		/// <summary>Strict overlap in the x-y plane: touching edges do not count.</summary>
		internal bool Touches(Collider o)
		{
			Bounds a = bounds, b = o.bounds;
			return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal Vector3[] Corners()
		{
			var h = size * 0.5f;
			return new[] { new Vector3(-h.x, -h.y), new Vector3(h.x, -h.y), new Vector3(h.x, h.y), new Vector3(-h.x, h.y) }
				.Select(c => transform.TransformPoint(center + c)).ToArray();
		}

		public override Bounds bounds
		{
			get
			{
				var cs = Corners();
				float x0 = cs.Min(c => c.x), x1 = cs.Max(c => c.x), y0 = cs.Min(c => c.y), y1 = cs.Max(c => c.y);
				var z = transform.TransformPoint(center).z;
				return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, z), new Vector3(x1 - x0, y1 - y0, Math.Abs(size.z * transform.lossyScale.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public class Rigidbody : Component
	{
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

		/// <summary>The layer collision matrix: pairs of layers whose colliders send each other no triggers.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		/// <summary>
		/// The nearest box collider on the mask that the ray enters within distance, in the x-y
		/// plane; boxes may be rotated about z, and a ray that starts inside a box does not hit it.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			var dir = ((Vector2)direction).normalized;
			if (dir.sqrMagnitude == 0f) return false;
			bool found = false;
			foreach (var box in Host.Objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
					.SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.enabled && !b.destroyed).ToList()) {
				var cs = box.Corners();
				for (int i = 0; i < 4; i++) {
					Vector2 a = cs[i], b = cs[(i + 1) % 4];
					float t;
					if (!Cross(origin, dir, a, b, out t) || t > distance || (found && t >= hitInfo.distance)) continue;
					var edge = (b - a).normalized;
					var normal = new Vector2(edge.y, -edge.x);
					if (Vector2.Dot(normal, (Vector2)(cs[(i + 2) % 4] - (Vector3)a)) > 0) normal = -normal;
					if (Vector2.Dot(normal, dir) >= 0) continue; // leaving the box, not entering it
					found = true;
					hitInfo.distance = t;
					hitInfo.point = (Vector2)origin + dir * t;
					hitInfo.normal = new Vector3(Clean(normal.x), Clean(normal.y), 0);
					hitInfo.collider = box;
				}
			}
			return found;
		}

		static float Clean(float f) { return Math.Abs(f) < 1e-5f ? 0f : f; }

		static bool Cross(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
		{
			t = 0;
			var e = b - a;
			float den = d.x * e.y - d.y * e.x;
			if (Math.Abs(den) < 1e-9f) return false;
			var w = a - o;
			t = (w.x * e.y - w.y * e.x) / den;
			float u = (w.x * d.y - w.y * d.x) / den;
			return t >= 0f && u >= 0f && u <= 1f;
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Platform", 8 }, { "PlatformDetector", 9 }, { "Darkness", 14 },
		};
		public int value;
		public static int NameToLayer(string name) { int l; return layers.TryGetValue(name, out l) ? l : -1; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}
}
