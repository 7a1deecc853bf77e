// Stand-in for UnityEngine.Sprite (an image asset; here a blank placeholder of a given pixel size).
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// A blank placeholder sprite: 64x64 px at 100 pixels per unit unless told otherwise.
		public Sprite(string name, float width = 64f, float height = 64f, float pixelsPerUnit = 100f)
		{
			this.name = name;
			rect = new Rect(0f, 0f, width, height);
			this.pixelsPerUnit = pixelsPerUnit;
		}

		// Local bounds, centred on the pivot, in world units.
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}
}
