// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box (center and extents) with
// containment, intersection and ray tests.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 center { get; set; }
		// Half the size on each axis.
		public Vector3 extents { get; set; }
		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 a = min, b = max;
			return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 a = min, b = max, oa = other.min, ob = other.max;
			return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
		}

		// Grows the box just enough to take in the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 low = Vector3.Min(min, point), high = Vector3.Max(max, point);
			center = (low + high) * 0.5f;
			extents = (high - low) * 0.5f;
		}

		// Slab test; distance is where the ray enters the box (0 when it starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 a = min, b = max, o = ray.origin, d = ray.direction;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < a[i] || o[i] > b[i]) return false;
					continue;
				}
				float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			distance = Math.Max(tmin, 0f);
			return true;
		}

		// The host's dump prints bounds.
		public override string ToString()
		{
			return min + " to " + max;
		}
	}
}
