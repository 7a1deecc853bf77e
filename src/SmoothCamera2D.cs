using UnityEngine;

/// <summary>
/// Moves the camera smoothly to the target, or to targetPosition when there is no target. The
/// camera keeps its own z.
/// </summary>
public class SmoothCamera2D : MonoBehaviour {
	public float dampTime = 0.15f;
	public Transform target;
	public Vector3 targetPosition;

	void Awake() {
		targetPosition = transform.position;
	}

	void LateUpdate() {
		if (target != null) {
			targetPosition = target.position;
		}
		Vector3 pos = transform.position;
		Vector3 dest = new Vector3(targetPosition.x, targetPosition.y, pos.z);
		transform.position = Vector3.Lerp(pos, dest, Time.deltaTime / dampTime);
	}
}//End of - class
