using UnityEngine;

/// <summary>
/// Keeps the object turned the way the main camera looks, so a label stays readable when its
/// parent is mirrored by rotation. reverseFace false turns it the other way round.
/// </summary>
public class CameraFacingBillboard : MonoBehaviour {
	public bool reverseFace = true;

	void LateUpdate() {
		Camera cam = Camera.main;
		if (cam != null) {
			transform.rotation = reverseFace ? cam.transform.rotation : cam.transform.rotation * Quaternion.Euler(0, 180, 0);
		}
	}
}//End of - class
