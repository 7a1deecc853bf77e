using UnityEngine;

/// <summary>
/// A tile that something can be dropped on: changeColor highlights it, restoreColor gives back the
/// colour it had when it was made.
/// </summary>
public class Droppable : MonoBehaviour {
	public Color highlightColor = Color.green;

	protected Color orgColor = Color.white;

	protected virtual void Awake() {
		// Taken here, as the owner sets the first colour right after Instantiate.
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null) {
			orgColor = sr.color;
		}
	}

	public void changeColor() {
		Utils.setColor(gameObject, highlightColor);
	}

	public void restoreColor() {
		Utils.setColor(gameObject, orgColor);
	}
}//End of - class
