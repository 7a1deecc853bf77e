// Stand-in for UnityEngine.EventSystems.EventSystem: the selected UI object (a simulated button press selects
// the button first). There is always a current one.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		internal static EventSystem currentSystem;
		GameObject selected;

		public static EventSystem current
		{
			get
			{
				if (currentSystem == null) currentSystem = (EventSystem)StandIn.FindInScene(typeof(EventSystem), null);
				if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
				return currentSystem;
			}
		}

		public GameObject currentSelectedGameObject => selected;
		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
	}
}
