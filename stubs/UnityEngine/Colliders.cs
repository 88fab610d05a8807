// Stand-in for UnityEngine.Collider, BoxCollider, Rigidbody (3D) and Collider2D, BoxCollider2D,
// CircleCollider2D (Unity engine). No physics simulation: the shapes follow their object's world
// position, rotation and scale (transform.position, rotation, lossyScale) and answer bounds, point
// and ray queries; the engine stand-in uses them for trigger overlaps.
using System;

namespace UnityEngine
{
	internal static class ColliderMath
	{
		// World axis-aligned box around a local box (center, size) placed by the transform.
		public static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 pos = t.position, scale = t.lossyScale;
			Quaternion rot = t.rotation;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(pos + rot * Vector3.Scale(center, scale), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				b.Encapsulate(pos + rot * Vector3.Scale(corner, scale));
			}
			return b;
		}

		// A world point in the transform's unscaled local frame, then divided by the scale;
		// false when a scale component is zero.
		public static bool ToLocal(Transform t, Vector3 world, out Vector3 local)
		{
			Vector3 scale = t.lossyScale;
			local = Quaternion.Inverse(t.rotation) * (world - t.position);
			if (scale.x == 0f || scale.y == 0f || scale.z == 0f) return false;
			local = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			return true;
		}

		public static bool Live(Component c, bool enabled)
		{
			return enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
		}
	}

	// ---- 3D ----

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			return ColliderMath.Live(this, enabled) && RaycastShape(ray, out d) && d <= maxDistance;
		}

		// Default shape: the world bounds. The distance is along the ray to where it enters.
		internal virtual bool RaycastShape(Ray ray, out float distance)
		{
			return bounds.IntersectRay(ray, out distance);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return ColliderMath.WorldBox(transform, center, size); } }

		// Ray tested in the box's local frame, so rotation and scale count.
		internal override bool RaycastShape(Ray ray, out float distance)
		{
			distance = 0f;
			Transform t = transform;
			Vector3 o, end;
			if (!ColliderMath.ToLocal(t, ray.origin, out o) || !ColliderMath.ToLocal(t, ray.origin + ray.direction, out end)) return false;
			Ray local = new Ray(o, end - o);
			float ld;
			if (!new Bounds(center, size).IntersectRay(local, out ld)) return false;
			Vector3 point = t.position + t.rotation * Vector3.Scale(local.GetPoint(ld), t.lossyScale);
			distance = Vector3.Distance(ray.origin, point);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		// Physics state, not serialized: a copy made by Instantiate starts at rest, as in Unity.
		[System.NonSerialized] public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
	}

	// ---- 2D ----

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset = Vector2.zero;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool OverlapPoint(Vector2 point)
		{
			return ColliderMath.Live(this, enabled) && ContainsPoint(point);
		}

		internal virtual bool ContainsPoint(Vector2 point) { return false; }

		// Shape overlap with another 2D collider (both enabled and active).
		public bool IsTouching(Collider2D other)
		{
			if (other == null || other == this || !ColliderMath.Live(this, enabled) || !ColliderMath.Live(other, other.enabled)) return false;
			CircleCollider2D ca = this as CircleCollider2D, cb = other as CircleCollider2D;
			if (ca != null && cb != null)
			{
				float r = ca.WorldRadius + cb.WorldRadius;
				return (ca.WorldCenter - cb.WorldCenter).sqrMagnitude <= r * r;
			}
			if (ca != null && other is BoxCollider2D) return ((BoxCollider2D)other).TouchesCircle(ca);
			if (cb != null && this is BoxCollider2D) return ((BoxCollider2D)this).TouchesCircle(cb);
			Bounds a = bounds, b = other.bounds;
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Bounds b = ColliderMath.WorldBox(transform, new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f));
				// Flat in z at the object's depth, as 2D colliders are.
				b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
				b.extents = new Vector3(b.extents.x, b.extents.y, 0f);
				return b;
			}
		}

		internal override bool ContainsPoint(Vector2 point)
		{
			Vector3 l;
			if (!LocalPoint(point, out l)) return false;
			return Math.Abs(l.x - offset.x) <= Math.Abs(size.x) * 0.5f && Math.Abs(l.y - offset.y) <= Math.Abs(size.y) * 0.5f;
		}

		private bool LocalPoint(Vector2 point, out Vector3 local)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			local = Quaternion.Inverse(t.rotation) * (new Vector3(point.x, point.y, t.position.z) - t.position);
			if (scale.x == 0f || scale.y == 0f) return false;
			local = new Vector3(local.x / scale.x, local.y / scale.y, 0f);
			return true;
		}

		// Closest point of the box to the circle's centre, measured in world units.
		internal bool TouchesCircle(CircleCollider2D c)
		{
			Transform t = transform;
			Vector2 wc = c.WorldCenter;
			Vector3 l;
			if (!LocalPoint(wc, out l)) return false;
			float hx = Math.Abs(size.x) * 0.5f, hy = Math.Abs(size.y) * 0.5f;
			Vector3 closest = new Vector3(offset.x + Mathf.Clamp(l.x - offset.x, -hx, hx), offset.y + Mathf.Clamp(l.y - offset.y, -hy, hy), 0f);
			Vector3 w = t.position + t.rotation * Vector3.Scale(closest, t.lossyScale);
			float r = c.WorldRadius;
			return ((Vector2)w - wc).sqrMagnitude <= r * r;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal Vector2 WorldCenter
		{
			get { Transform t = transform; return t.position + t.rotation * Vector3.Scale(new Vector3(offset.x, offset.y, 0f), t.lossyScale); }
		}

		// The radius grows with the larger of the x and y scales.
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
		}

		public override Bounds bounds
		{
			get
			{
				Vector2 c = WorldCenter;
				float r = WorldRadius;
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(r * 2f, r * 2f, 0f));
			}
		}

		internal override bool ContainsPoint(Vector2 point)
		{
			float r = WorldRadius;
			return (point - WorldCenter).sqrMagnitude <= r * r;
		}
	}
}
