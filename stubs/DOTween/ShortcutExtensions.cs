// Stand-in for DOTween (DG.Tweening.ShortcutExtensions): tweens on a Transform's position, rotation
// and scale. The transform is the tween's target: once it is destroyed the tween dies silently.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>Kills the tweens whose target is this transform.</summary>
		public static int DOKill(this Transform target, bool complete = false) => DOTween.Kill(target, complete);

		// The game passes snapping only as false: positions are never rounded.
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			Vec(target, () => target.position, v => target.position = v, endValue, duration);

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			Axis(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
			Axis(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			Axis(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
			Axis(target, () => target.localPosition.z, z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration);

		/// <summary>Rotates to the given world Euler angles, each axis the short way round.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
			new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.eulerAngles, v => target.eulerAngles = v,
				endValue, duration, ResolveEuler, Lerps.V3, target);

		/// <summary>
		/// The mode argument is ignored in this stub: every call turns each axis by at most 180
		/// degrees, as the library's default Fast mode does, while the library's other modes would
		/// take other paths.
		/// </summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
			new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localEulerAngles, v => target.localEulerAngles = v,
				endValue, duration, ResolveEuler, Lerps.V3, target);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			Vec(target, () => target.localScale, v => target.localScale = v, endValue, duration);

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
			Axis(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

		public static Tweener DOScaleZ(this Transform target, float endValue, float duration) =>
			Axis(target, () => target.localScale.z, z => { Vector3 s = target.localScale; s.z = z; target.localScale = s; }, endValue, duration);

		static Tweener Vec(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration) =>
			new TweenerCore<Vector3, Vector3, VectorOptions>(get, set, end, duration, Plug<Vector3>.Resolve, Lerps.V3, target);

		static Tweener Axis(Transform target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
			new TweenerCore<float, float, FloatOptions>(get, set, end, duration, Plug<float>.Resolve, Lerps.F, target);

		// Relative: the angles are added as given. Absolute: each axis turns by at most 180 degrees.
		static Vector3 ResolveEuler(Vector3 start, Vector3 end, bool relative)
		{
			if (relative) return Lerps.AddV3(start, end);
			return new Vector3(start.x + Short(end.x - start.x), start.y + Short(end.y - start.y), start.z + Short(end.z - start.z));
		}

		static float Short(float delta)
		{
			delta %= 360f;
			if (delta > 180f) delta -= 360f;
			else if (delta < -180f) delta += 360f;
			return delta;
		}
	}
}
