// Stand-in for DG.Tweening (DOTween): Tween, Tweener, Sequence, Ease, LoopType, TweenCallback and the DOTween manager.
// Tweens start from the target's current value on their first tick, advance by Time.deltaTime, fire OnComplete once,
// are killed on completion and stop quietly when their target is destroyed.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

	public enum LoopType { Restart, Yoyo, Incremental }

	public abstract class Tween
	{
		internal UnityEngine.Object target;
		internal float duration;
		internal float elapsed;
		internal Ease ease;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenCallback onComplete;
		internal bool active = true;
		internal bool started;
		internal bool paused;
		internal Func<Action<float>> begin;   // reads the start value, returns the setter for an eased 0..1
		internal Action<float> apply;

		internal void Start()
		{
			if (!started) { started = true; apply = begin(); }
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
				default: return t * (2f - t);   // OutQuad
			}
		}

		// eased position of the current loop
		internal void Goto(float time)
		{
			float loopPos = duration > 0f ? time / duration : 1f;
			int loop = (int)MathF.Floor(loopPos);
			float t = loopPos - loop;
			if (loops >= 0 && loop >= loops) { loop = loops - 1; t = 1f; }
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			apply(Evaluate(ease, t));
		}

		internal bool TargetGone => target is not null && (target == null || (target is UnityEngine.Component c && c.gameObject == null));

		internal void Finish()
		{
			active = false;
			DOTween.tweens.Remove(this);
			// as DOTween's safe mode: a failing callback is logged and the other tweens go on
			try { onComplete?.Invoke(); }
			catch (Exception e) { UnityEngine.Debug.LogWarning("An error inside a tween callback: " + e); }
		}
	}

	public class Tweener : Tween { }

	public class Sequence : Tween { }

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		internal static T Add<T>(T t, UnityEngine.Object target, float duration, Ease ease, Func<Action<float>> begin) where T : Tween
		{
			t.target = target;
			t.duration = duration;
			t.ease = ease;
			t.begin = begin;
			tweens.Add(t);
			return t;
		}

		// Called once a frame by the engine stand-in's frame loop.
		internal static void Tick(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || t.paused) continue;
				if (t.TargetGone) { t.active = false; tweens.Remove(t); continue; }
				t.Start();
				t.elapsed += deltaTime;
				bool done = t.loops >= 0 && t.elapsed >= t.duration * t.loops;
				t.Goto(t.elapsed);
				if (done) t.Finish();
			}
		}

		public static int PauseAll()
		{
			foreach (Tween t in tweens) t.paused = true;
			return tweens.Count;
		}

		public static int KillAll(bool complete = false)
		{
			int n = tweens.Count;
			foreach (Tween t in tweens.ToArray())
			{
				if (complete) t.Complete(); else t.Kill();
			}
			tweens.Clear();
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		public static bool IsActive(this Tween t) => t != null && t.active;

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete) { t.Complete(); return; }
			t.active = false;
			DOTween.tweens.Remove(t);
		}

		// Jumps to the end and fires OnComplete (no effect on infinite loops).
		public static void Complete(this Tween t)
		{
			if (t == null || !t.active || t.loops < 0) return;
			if (t.TargetGone) { t.Kill(); return; }
			t.Start();
			t.elapsed = t.duration * t.loops;
			t.Goto(t.elapsed);
			t.Finish();
		}
	}
}
