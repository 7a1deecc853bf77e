using UnityEngine;

/// <summary>
/// Size and position helpers for UI rects. The GameObject and Component forms work on the object's
/// RectTransform. A new size keeps the pivot where it is.
/// </summary>
public static class RectTransformExtensions {

	public static Vector2 GetSize(this RectTransform rt) {
		return rt.rect.size;
	}

	public static float GetWidth(this RectTransform rt) {
		return rt.rect.width;
	}

	public static float GetHeight(this RectTransform rt) {
		return rt.rect.height;
	}

	public static void SetSize(this RectTransform rt, Vector2 newSize) {
		// The stretch part of the size (from the anchors) stays; sizeDelta takes the difference.
		rt.sizeDelta += newSize - rt.rect.size;
	}

	public static void SetWidth(this RectTransform rt, float width) {
		rt.SetSize(new Vector2(width, rt.rect.height));
	}

	public static void SetHeight(this RectTransform rt, float height) {
		rt.SetSize(new Vector2(rt.rect.width, height));
	}

	/// Moves the rect so that its left-top corner is at pos (in the parent's local space).
	public static void SetLeftTopPosition(this RectTransform rt, Vector2 pos) {
		Rect r = rt.rect;
		rt.localPosition = new Vector3(pos.x + rt.pivot.x * r.width, pos.y - (1f - rt.pivot.y) * r.height, rt.localPosition.z);
	}

	// GameObject forms
	public static Vector2 GetSize(this GameObject go) { return go.GetComponent<RectTransform>().GetSize(); }
	public static float GetWidth(this GameObject go) { return go.GetComponent<RectTransform>().GetWidth(); }
	public static float GetHeight(this GameObject go) { return go.GetComponent<RectTransform>().GetHeight(); }
	public static void SetSize(this GameObject go, Vector2 size) { go.GetComponent<RectTransform>().SetSize(size); }
	public static void SetWidth(this GameObject go, float width) { go.GetComponent<RectTransform>().SetWidth(width); }
	public static void SetHeight(this GameObject go, float height) { go.GetComponent<RectTransform>().SetHeight(height); }

	// Component forms (a Transform or a script on the object)
	public static Vector2 GetSize(this Component c) { return c.gameObject.GetSize(); }
	public static float GetWidth(this Component c) { return c.gameObject.GetWidth(); }
	public static float GetHeight(this Component c) { return c.gameObject.GetHeight(); }
	public static void SetSize(this Component c, Vector2 size) { c.gameObject.SetSize(size); }
	public static void SetWidth(this Component c, float width) { c.gameObject.SetWidth(width); }
	public static void SetHeight(this Component c, float height) { c.gameObject.SetHeight(height); }
}//End of - class
