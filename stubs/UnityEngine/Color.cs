// Stand-in for UnityEngine.Color (Unity engine): an RGBA float colour with public fields r, g, b, a,
// the named colours, comparison and the Vector4 conversion the game's scripts use.
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		// Colours this close (squared differences summed below 1e-10) count as equal, as in the engine.
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 1e-10f;
		}
		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

		// The host's dump prints colours.
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
		}
	}
}
