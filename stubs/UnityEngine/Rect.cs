// Stand-in for UnityEngine.Rect (Unity engine): an axis-aligned 2D rectangle (position and size);
// setting xMin/yMin/xMax/yMax moves that edge only.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}

		public float xMin { get { return Math.Min(x, x + width); } set { float right = xMax; x = value; width = right - x; } }
		public float yMin { get { return Math.Min(y, y + height); } set { float top = yMax; y = value; height = top - y; } }
		public float xMax { get { return Math.Max(x, x + width); } set { width = value - x; } }
		public float yMax { get { return Math.Max(y, y + height); } set { height = value - y; } }

		// Inclusive of the min edges, exclusive of the max edges.
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		// Position, then size (the host's dump prints camera rectangles).
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}) {2:0.###} x {3:0.###}", x, y, width, height);
		}
	}
}
