using UnityEngine;

public class AutoDestroyer : MonoBehaviour {
	public float delay = 3.0F;

	// Use this for initialization
	void Start () {
		// Destroys the object delay seconds after Start, 3 by default.
		Destroy(gameObject, delay);
	}
}
