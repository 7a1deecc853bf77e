// Stand-in for DG.Tweening.ShortcutExtensions (the DOMove/DOScale/DOJump/DOColor shortcuts that src calls).
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// The ease is fixed to OutQuad here, while real DOTween takes DOTween.defaultEaseType,
		/// which is OutQuad only until a game changes it.
		/// </summary>
		static Tweener Make(UnityEngine.Object target, float duration, Func<Action<float>> begin) =>
			DOTween.Add(new Tweener(), target, duration, Ease.OutQuad, begin);

		static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
			Make(t, duration, () =>
			{
				Vector3 from = t.position;
				return e => { Vector3 p = Vector3.LerpUnclamped(from, endValue, e); t.position = new Vector3(Snap(p.x, snapping), Snap(p.y, snapping), Snap(p.z, snapping)); };
			});

		public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
			Make(t, duration, () =>
			{
				float from = t.position.x;
				return e => { Vector3 p = t.position; p.x = Snap(Mathf.LerpUnclamped(from, endValue, e), snapping); t.position = p; };
			});

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
			Make(t, duration, () =>
			{
				float from = t.localPosition.y;
				return e => { Vector3 p = t.localPosition; p.y = Snap(Mathf.LerpUnclamped(from, endValue, e), snapping); t.localPosition = p; };
			});

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
			Make(t, duration, () =>
			{
				Vector3 from = t.localScale;
				return e => t.localScale = Vector3.LerpUnclamped(from, endValue, e);
			});

		public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
			Make(t, duration, () =>
			{
				float from = t.localScale.x;
				return e => { Vector3 s = t.localScale; s.x = Mathf.LerpUnclamped(from, endValue, e); t.localScale = s; };
			});

		public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
			Make(t, duration, () =>
			{
				float from = t.localScale.y;
				return e => { Vector3 s = t.localScale; s.y = Mathf.LerpUnclamped(from, endValue, e); t.localScale = s; };
			});

		// Moves to endValue in a straight line while bouncing numJumps times, each up to jumpPower above the line.
		public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
			DOTween.Add(new Sequence(), t, duration, Ease.Linear, () =>
			{
				Vector3 from = t.position;
				int n = Math.Max(1, numJumps);
				return e =>
				{
					Vector3 p = Vector3.LerpUnclamped(from, endValue, e);
					float f = e * n - MathF.Floor(e * n);
					if (e < 1f) p.y += 4f * jumpPower * f * (1f - f);
					t.position = new Vector3(Snap(p.x, snapping), Snap(p.y, snapping), Snap(p.z, snapping));
				};
			});

		public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
			Make(r, duration, () =>
			{
				Color from = r.color;
				return e => r.color = LerpColor(from, endValue, e);
			});

		public static Tweener DOColor(this UnityEngine.UI.Graphic g, Color endValue, float duration) =>
			Make(g, duration, () =>
			{
				Color from = g.color;
				return e => g.color = LerpColor(from, endValue, e);
			});

		static Color LerpColor(Color a, Color b, float e) =>
			new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
	}
}
