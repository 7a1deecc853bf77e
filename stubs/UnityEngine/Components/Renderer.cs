// Stand-in for UnityEngine.Renderer, SpriteRenderer and MeshRenderer (sorting, colour and world bounds; nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		// World-space bounds; a plain renderer covers no area.
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// The lossy scale without signs (a negative x-scale flips, it does not shrink).
		internal static Vector3 AbsLossyScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;

		// The sprite's size times the lossy scale, centred at the position.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				return new Bounds(transform.position, Vector3.Scale(sprite.bounds.size, AbsLossyScale(transform)));
			}
		}
	}

	// Draws a TextMesh when one sits on the same object; its bounds then are the text's.
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				return tm != null ? tm.GetBounds() : base.bounds;
			}
		}
	}
}
