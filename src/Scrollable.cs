using UnityEngine;
using System.Collections;

/// <summary>
/// A horizontal pager of the child sprites laid out in a world-space panel: shiftRight shows the
/// next panel-wide page, shiftLeft the previous one, each slid over in a short animation. While
/// disabled (an item is dragged out of it) it does not move.
/// </summary>
public class Scrollable : MonoBehaviour {
	public float duration = 0.3f;

	private bool bEnabled = true;
	private bool bAnimating = false;
	private float contentWidth = 0f;
	/// How far the content is moved to the left.
	private float scrollX = 0f;

	public void enable() {
		bEnabled = true;
	}

	public void disable() {
		bEnabled = false;
	}

	public bool isAnimating() {
		return bAnimating;
	}

	/// The children have just been laid out from the panel's left edge over contentWidth; x is
	/// how far to scroll them at once.
	public void reset(float aContentWidth, float x) {
		StopAllCoroutines();
		bAnimating = false;
		contentWidth = aContentWidth;
		scrollX = x;
		moveChildren(x);
	}

	public void shiftLeft() {
		scrollTo(scrollX - getPageWidth());
	}

	public void shiftRight() {
		scrollTo(scrollX + getPageWidth());
	}

	private float getPageWidth() {
		return Utils.getBoundarySize(gameObject).x;
	}

	private void scrollTo(float x) {
		x = Mathf.Clamp(x, 0f, Mathf.Max(0f, contentWidth - getPageWidth()));
		if (bEnabled && !bAnimating && x != scrollX) {
			StartCoroutine(processScroll(x - scrollX));
		}
	}

	private IEnumerator processScroll(float dx) {
		bAnimating = true;
		scrollX += dx;
		float moved = 0f;
		float time = 0f;
		while (time < duration) {
			yield return null;
			time += Time.deltaTime;
			float target = dx * Mathf.Min(time / duration, 1f);
			moveChildren(target - moved);
			moved = target;
		}
		bAnimating = false;
	}

	private void moveChildren(float dx) {
		foreach (Transform child in transform) {
			child.position -= new Vector3(dx, 0f, 0f);
		}
	}
}//End of - class
