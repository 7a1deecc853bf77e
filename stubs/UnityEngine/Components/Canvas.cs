// Stand-in for UnityEngine.Canvas (UI root; only its sorting is kept).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
	}
}
