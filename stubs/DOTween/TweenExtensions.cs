// Stand-in for DOTween (DG.Tweening.TweenExtensions, TweenSettingsExtensions): control and query of a
// tween, and the chained settings. Settings return the tween with its own type so chains keep it;
// all are safe on a null or killed tween.
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		// The game passes complete only as false: a killed tween stops where it is.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			t.Remove();
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active) t.playing = false;
			return t;
		}

		public static bool IsActive(this Tween t) => t != null && t.active;

		public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

		/// <summary>True once the tween has reached its end (also after it was then removed).</summary>
		public static bool IsComplete(this Tween t) => t != null && t.completed;

		/// <summary>Elapsed share of the duration (delay not counted); 0 for a killed tween.</summary>
		public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
		{
			if (t == null || !t.active) return 0f;
			return t.duration > 0 ? t.position / t.duration : (t.completed ? 1f : 0f);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active) t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active && !t.started) t.delay = delay;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null && t.active) t.id = id;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active) t.target = target;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null && t.active && !t.started) t.isRelative = isRelative;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onUpdate = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onComplete = action;
			return t;
		}
	}
}
