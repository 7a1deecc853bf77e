// Stand-in for UnityEngine.Transform and RectTransform: a real tree of ordered children with local position,
// rotation and scale, world values through the parent chain, and the RectTransform anchor/offset arithmetic.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		Transform parentTf;
		internal Transform parentLink { set => parentTf = value; }
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get => parentTf; set => SetParent(value); }

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			AttachTo(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				ls = (object)p == null ? ws : Div(ws, p.lossyScale);
			}
			if (!wasActive && gameObject.activeInHierarchy) StandIn.AwakeTree(gameObject);
			else if (wasActive && !gameObject.activeInHierarchy) StandIn.StopInactiveCoroutines();
		}

		// Moves this node under p (or to the root) without touching the local values.
		internal void AttachTo(Transform p)
		{
			parentTf?.children.Remove(this);
			parentTf = p;
			p?.children.Add(this);
		}

		internal virtual void CopyLocalTo(Transform t) { t.lp = lp; t.lr = lr; t.ls = ls; }

		// A zero scale component inverts to zero (not infinity), so nothing becomes NaN.
		static Vector3 Div(Vector3 a, Vector3 b) =>
			new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return (object)parentTf == null ? v : parentTf.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 w)
		{
			if ((object)parentTf != null) w = parentTf.InverseTransformPoint(w);
			return Div(Quaternion.Inverse(lr) * (w - lp), ls);
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 position
		{
			get => (object)parentTf == null ? lp : parentTf.TransformPoint(lp);
			set => lp = (object)parentTf == null ? value : parentTf.InverseTransformPoint(value);
		}

		public Quaternion localRotation { get => lr; set => lr = value; }
		public Quaternion rotation
		{
			get => (object)parentTf == null ? lr : parentTf.rotation * lr;
			set => lr = (object)parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value;
		}
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => (object)parentTf == null ? ls : Vector3.Scale(parentTf.lossyScale, ls);

		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// Direct children by exact name (inactive ones too); "a/b" walks down. On a placeholder a missing child is
		// made as a blank placeholder.
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children) if (c.gameObject.name == part) { next = c; break; }
				// An asset-named child ("icon_thief", "anim_comprehend") is one the game makes itself when Find finds none.
				if ((object)next == null && cur.gameObject.placeholder && !part.Contains('_'))
					next = StandIn.NewPlaceholder(part, cur, cur.gameObject.placeholderDepth).transform;
				if ((object)next == null) return null;
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string n) => Find(n);

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public int GetSiblingIndex() => (object)parentTf == null ? 0 : parentTf.children.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			if ((object)parentTf == null) return;
			List<Transform> list = parentTf.children;
			list.Remove(this);
			list.Insert(System.Math.Clamp(index, 0, list.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// Like Unity's enumerator: walks the live child list by index.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
		Vector2 size = new Vector2(100f, 100f);

		public Vector2 anchorMin { get => aMin; set => aMin = value; }
		public Vector2 anchorMax { get => aMax; set => aMax = value; }
		public Vector2 pivot { get => piv; set => piv = value; }
		public Vector2 sizeDelta { get => size; set => size = value; }

		static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

		// The rectangle in local space, relative to the pivot.
		public Rect rect
		{
			get
			{
				Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
				Vector2 s = Mul(parentSize, aMax - aMin) + size;
				return new Rect(-s.x * piv.x, -s.y * piv.y, s.x, s.y);
			}
		}

		// Where the anchors put the pivot, in the parent's local space.
		Vector2 AnchorReference()
		{
			if (!(parent is RectTransform p)) return Vector2.zero;
			Rect r = p.rect;
			Vector2 a = new Vector2(aMin.x + (aMax.x - aMin.x) * piv.x, aMin.y + (aMax.y - aMin.y) * piv.y);
			return r.position + Mul(r.size, a);
		}

		public Vector2 anchoredPosition
		{
			get => (Vector2)lp - AnchorReference();
			set { Vector2 v = AnchorReference() + value; lp = new Vector3(v.x, v.y, lp.z); }
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Mul(size, piv);
			set
			{
				Vector2 d = value - offsetMin;
				size -= d;
				anchoredPosition += Mul(d, Vector2.one - piv);
			}
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + Mul(size, Vector2.one - piv);
			set
			{
				Vector2 d = value - offsetMax;
				size += d;
				anchoredPosition += Mul(d, piv);
			}
		}

		internal override void CopyLocalTo(Transform t)
		{
			base.CopyLocalTo(t);
			if (t is RectTransform r) { r.aMin = aMin; r.aMax = aMax; r.piv = piv; r.size = size; }
		}
	}
}
