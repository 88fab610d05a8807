// Stand-in for UnityEngine.Random (Unity engine): a seeded pseudo-random source. It starts from a fixed
// seed so runs repeat; InitState reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random(12345);

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// Float range includes both ends.
		public static float Range(float min, float max)
		{
			double t = Math.Min(rng.NextDouble() * (1.0 + 1e-7), 1.0);
			return min + (max - min) * (float)t;
		}

		// Int range excludes max; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return rng.Next(min, max);
		}

		public static float value { get { return Range(0f, 1f); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double ang = rng.NextDouble() * Math.PI * 2.0, rad = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(Math.Cos(ang) * rad), (float)(Math.Sin(ang) * rad));
			}
		}
	}
}
