using UnityEngine;

/// <summary>
/// Lets a world sprite be dragged with the mouse or a finger: onDragCB when it is picked up, the
/// object follows the pointer (onDraggingCB with its new position), onDropCB when it is let go.
/// </summary>
public class Draggable : MonoBehaviour {
	public delegate void OnDragDelegate();
	public delegate void OnDraggingDelegate(Vector2 pos);

	public OnDragDelegate onDragCB = null;
	public OnDragDelegate onDropCB = null;
	public OnDraggingDelegate onDraggingCB = null;

	private Vector3 offset = Vector3.zero;

	private Vector3 getPointerPosition() {
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = transform.position.z;
		return pos;
	}

	void OnMouseDown() {
		// keeps the point where the object was grabbed under the pointer
		offset = transform.position - getPointerPosition();
		if (onDragCB != null) {
			onDragCB();
		}
	}

	void OnMouseDrag() {
		transform.position = getPointerPosition() + offset;
		if (onDraggingCB != null) {
			onDraggingCB(transform.position);
		}
	}

	void OnMouseUp() {
		if (onDropCB != null) {
			onDropCB();
		}
	}
}//End of - class
