// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, Text and Shadow (UI visuals; kept, not drawn).
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
		public bool preserveAspect;
		public float fillAmount = 1f;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;

		// Rough measure: each glyph 0.6 of the font size wide, each line 1.15 of it high.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string l in (text ?? "").Split('\n')) longest = Mathf.Max(longest, l.Length);
				return longest * fontSize * 0.6f;
			}
		}

		public float preferredHeight => (text ?? "").Split('\n').Length * fontSize * 1.15f;
	}

	public class Shadow : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
	}
}
