// Stand-in for UnityEngine.UI.Selectable, Button, Slider, InputField and ScrollRect (state only; input comes from the host).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable { }

	public class Slider : Selectable
	{
		public float minValue;
		public float maxValue = 1f;
		public bool wholeNumbers;
		float _value;

		public float value
		{
			get => _value;
			set { float v = Mathf.Clamp(value, minValue, maxValue); _value = wholeNumbers ? Mathf.Round(v) : v; }
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 normalizedPosition;

		public virtual void OnBeginDrag(PointerEventData eventData) { }
	}
}

namespace UnityEngine.EventSystems
{
	// Stand-in for UnityEngine.EventSystems.PointerEventData (pointer state handed to drag handlers).
	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 delta;

		public PointerEventData(EventSystem eventSystem) { }
	}
}
