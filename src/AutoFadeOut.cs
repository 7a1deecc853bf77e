/*
 * Waits delay seconds, fades the object out over duration, then destroys it.
 */
using UnityEngine;

public class AutoFadeOut : MonoBehaviour {
	public float delay = 3.0f;
	public float duration = 1.0f;

	private void Start() {
		Utils.delayProcess(delay, delegate() {
			Fade.Out(gameObject, duration, delegate(){
				Destroy(gameObject);
			});
		});
	}
}
