// Stand-in for UnityEngine.TextMesh, TextAlignment and TextAnchor (3-D text; measured, not drawn).
namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAlignment alignment = TextAlignment.Left;
		public TextAnchor anchor = TextAnchor.UpperLeft;

		// Each glyph is 0.6 of a line high wide; a line is fontSize * characterSize * 0.1 units (font size 0 = 13).
		internal Bounds GetBounds()
		{
			string[] lines = (text ?? "").Replace("\r", "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			float lineH = (fontSize > 0 ? fontSize : 13) * characterSize * 0.1f;
			Vector3 scale = Renderer.AbsLossyScale(transform);
			float w = longest * lineH * 0.6f * scale.x;
			float h = lines.Length * lineH * lineSpacing * scale.y;
			int a = (int)anchor;
			Vector3 c = transform.position;
			c.x += (a % 3 == 0) ? w / 2f : (a % 3 == 2) ? -w / 2f : 0f;
			c.y += (a / 3 == 0) ? -h / 2f : (a / 3 == 2) ? h / 2f : 0f;
			return new Bounds(c, new Vector3(w, h, 0f));
		}
	}
}
