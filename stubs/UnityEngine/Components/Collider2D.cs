// Stand-in for UnityEngine.Collider2D and BoxCollider2D (no physics; world bounds for pointer hit tests).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;

		public virtual Bounds bounds => new Bounds(WorldCenter, Vector3.zero);

		internal Vector3 WorldCenter
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		bool bSizeSet;
		Vector2 _size;

		// Until set, the size fits the sprite on the same object (1x1 without one), as Unity does when it is added.
		public Vector2 size
		{
			get
			{
				if (bSizeSet) return _size;
				SpriteRenderer sr = GetComponent<SpriteRenderer>();
				return sr != null && sr.sprite != null ? (Vector2)sr.sprite.bounds.size : Vector2.one;
			}
			set { _size = value; bSizeSet = true; }
		}

		public override Bounds bounds
		{
			get
			{
				Vector2 sz = size;
				return new Bounds(WorldCenter, Vector3.Scale(new Vector3(sz.x, sz.y, 0f), Renderer.AbsLossyScale(transform)));
			}
		}
	}
}
