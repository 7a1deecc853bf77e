/*
 * At Start, sets the object's opacity to zero if it has a SpriteRenderer or UI Image; otherwise it
 * only logs a message.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoTransparent : MonoBehaviour {
	// Use this for initialization
	void Start () {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null) {
			Utils.setOpacity(gameObject, 0);
		} else {
			Image img = GetComponent<Image>();

			if (img != null) {
				Utils.setOpacity(gameObject, 0);
			} else {
				Utils.log ("cannot find sprite or image component...");
			}
		}
	}
}
