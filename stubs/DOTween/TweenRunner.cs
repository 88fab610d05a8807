// Stand-in for DOTween (DG.Tweening): the tween manager. Keeps the live tweens in a static list (so
// they outlive scene loads) and advances them once a frame from the engine's PostUpdate event.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace DG.Tweening.Core
{
	internal static class TweenRunner
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;
		static int generation;

		internal static void Add(Tween t)
		{
			if (!hooked)
			{
				hooked = true;
				Engine.PostUpdate += Update;
			}
			DropOldWorld();
			tweens.Add(t);
		}

		internal static void Remove(Tween t) => tweens.Remove(t);

		internal static IEnumerable<Tween> All => tweens.ToArray();

		// The host reset the world: its tweens go with it.
		static void DropOldWorld()
		{
			if (generation == Engine.Generation) return;
			generation = Engine.Generation;
			foreach (Tween t in tweens) { t.active = false; t.playing = false; }
			tweens.Clear();
		}

		static void Update()
		{
			DropOldWorld();

			float dt = Time.deltaTime;
			// A copy: callbacks may create or kill tweens meanwhile.
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active) continue;
				if (t.target is Object o && o == null) { t.Remove(); continue; } // target destroyed
				if (t.playing) t.Step(dt);
			}
		}
	}

	/// <summary>Interpolation and relative addition per value type.</summary>
	internal static class Plug<T>
	{
		internal static readonly System.Func<T, T, float, T> Lerp;
		internal static readonly System.Func<T, T, T> Add;

		static Plug()
		{
			object lerp = null, add = null;
			if (typeof(T) == typeof(float))
			{
				lerp = (System.Func<float, float, float, float>)Lerps.F;
				add = (System.Func<float, float, float>)((a, b) => a + b);
			}
			else if (typeof(T) == typeof(Vector3))
			{
				lerp = (System.Func<Vector3, Vector3, float, Vector3>)Lerps.V3;
				add = (System.Func<Vector3, Vector3, Vector3>)Lerps.AddV3;
			}
			else if (typeof(T) == typeof(Color))
			{
				lerp = (System.Func<Color, Color, float, Color>)Lerps.C;
				add = (System.Func<Color, Color, Color>)Lerps.AddColor;
			}
			else if (typeof(T) == typeof(Surrogates.ColorWrapper))
			{
				lerp = (System.Func<Surrogates.ColorWrapper, Surrogates.ColorWrapper, float, Surrogates.ColorWrapper>)((a, b, k) => Lerps.C(a, b, k));
				add = (System.Func<Surrogates.ColorWrapper, Surrogates.ColorWrapper, Surrogates.ColorWrapper>)((a, b) => Lerps.AddColor(a, b));
			}
			else
				throw new System.NotSupportedException("No tween interpolation for " + typeof(T).Name);
			Lerp = (System.Func<T, T, float, T>)lerp;
			Add = (System.Func<T, T, T>)add;
		}

		/// <summary>End value resolver: the end as given, or start + end when relative.</summary>
		internal static T Resolve(T start, T end, bool relative) => relative ? Add(start, end) : end;
	}

	/// <summary>Unclamped component-wise interpolation (eases like InOutBack overshoot).</summary>
	internal static class Lerps
	{
		internal static float F(float a, float b, float k) => a + (b - a) * k;
		internal static Vector3 V3(Vector3 a, Vector3 b, float k) => new Vector3(F(a.x, b.x, k), F(a.y, b.y, k), F(a.z, b.z, k));
		internal static Vector3 AddV3(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		internal static Color C(Color a, Color b, float k) => new Color(F(a.r, b.r, k), F(a.g, b.g, k), F(a.b, b.b, k), F(a.a, b.a, k));
		internal static Color AddColor(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
	}
}
