// Stand-in for UnityEngine.Random (Unity engine): a seeded pseudo-random source. It starts from a fixed
// seed at each host reset, so runs (and each test, whatever ran before it) repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random rng = new System.Random(12345);

		internal static void Reset() { rng = new System.Random(12345); }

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
	}
}
