// Stand-in for DOTween (DG.Tweening.DOTween): tweens of any getter/setter pair. Both the standard
// Color overload and the surrogate ColorWrapper one exist, since the game's code uses both forms.
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, Plug<float>.Resolve, Plug<float>.Lerp);

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
			new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Plug<Vector3>.Resolve, Plug<Vector3>.Lerp);

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
			new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Plug<Color>.Resolve, Plug<Color>.Lerp);

		public static TweenerCore<ColorWrapper, ColorWrapper, ColorOptions> To(DOGetter<ColorWrapper> getter, DOSetter<ColorWrapper> setter, Color endValue, float duration) =>
			new TweenerCore<ColorWrapper, ColorWrapper, ColorOptions>(getter, setter, endValue, duration, Plug<ColorWrapper>.Resolve, Plug<ColorWrapper>.Lerp);

		/// <summary>The one-type-argument form the game writes as To&lt;Color&gt;(...).</summary>
		public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration) =>
			new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration, Plug<T>.Resolve, Plug<T>.Lerp);

		/// <summary>Kills the tweens whose target or id is targetOrId. Returns how many were killed.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (Tween t in TweenRunner.All)
			{
				if (!t.active || (!Equals(t.target, targetOrId) && !Equals(t.id, targetOrId))) continue;
				t.Kill();
				n++;
			}
			return n;
		}
	}
}
