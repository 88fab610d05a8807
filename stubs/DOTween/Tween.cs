// Stand-in for DOTween (DG.Tweening): the tween types. A tween reads its start value when it starts
// (after its delay), then writes the eased value through its setter each frame until its duration
// has run; the frames come from TweenRunner (Engine.PostUpdate, scaled time).
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, InOutBack }

	public enum RotateMode { Fast }

	public abstract class Tween
	{
		internal float duration, delay, delayElapsed, position;
		internal Ease ease = Ease.OutQuad; // the library's default ease
		internal bool isRelative, active = true, playing = true, started, completed;
		internal object target; // the transform/sprite of a shortcut tween, else null
		internal object id;
		internal TweenCallback onStart, onUpdate, onComplete;

		// Summed frame steps fall a hair short of round times; this keeps e.g. 30 frames = 0.5 s.
		const float Slack = 1e-5f;

		/// <summary>Reads the start value and works out the end value.</summary>
		internal abstract void Startup();
		/// <summary>Writes the value at eased fraction k (0..1, may overshoot).</summary>
		internal abstract void Apply(float k);

		/// <summary>Advances by dt seconds: delay first, then the tween itself.</summary>
		internal void Step(float dt)
		{
			if (!started)
			{
				delayElapsed += dt;
				if (delayElapsed < delay - Slack) return;
				dt = Math.Max(0f, delayElapsed - delay);
				started = true;
				if (!Guard(Startup)) return;
				Call(onStart);
				if (!active) return;
			}
			position += dt;
			bool done = position >= duration - Slack;
			if (done) position = duration;
			float k = done ? 1f : EaseCurves.Evaluate(ease, position / duration);
			if (!Guard(() => Apply(k))) return;
			Call(onUpdate);
			if (!active || !done) return;
			completed = true;
			playing = false;
			Call(onComplete);
			Remove();
		}

		internal void Remove()
		{
			active = false;
			playing = false;
			TweenRunner.Remove(this);
		}

		// Getter/setter failures (e.g. a destroyed object) kill the tween, as the library's safe mode does.
		bool Guard(Action a)
		{
			try { a(); return true; }
			catch (Exception e)
			{
				if (!(e is NullReferenceException))   // a destroyed target goes quietly
					UnityEngine.Hosting.Engine.Log("Tween killed, its getter/setter threw " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				Remove();
				return false;
			}
		}

		// Callback exceptions are logged and the loop goes on, as the engine does for Update.
		void Call(TweenCallback c)
		{
			if (c == null) return;
			try { c(); }
			catch (Exception e) { UnityEngine.Hosting.Engine.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
		}
	}

	public abstract class Tweener : Tween
	{
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>A tween of one value read by a getter and written by a setter.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
	{
		readonly DOGetter<T1> getter;
		readonly DOSetter<T1> setter;
		readonly T2 endValue;
		readonly Func<T1, T2, bool, T1> resolveEnd; // (start, end value given, relative) -> absolute end
		readonly Func<T1, T1, float, T1> lerp;
		T1 startValue, endResolved;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
			Func<T1, T2, bool, T1> resolveEnd, Func<T1, T1, float, T1> lerp, object target = null)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration < 0 ? 0 : duration;
			this.resolveEnd = resolveEnd;
			this.lerp = lerp;
			this.target = target;
			TweenRunner.Add(this);
		}

		internal override void Startup()
		{
			startValue = getter();
			endResolved = resolveEnd(startValue, endValue, isRelative);
		}

		internal override void Apply(float k) => setter(lerp(startValue, endResolved, k));
	}
}
