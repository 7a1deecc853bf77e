using UnityEngine;
using DG.Tweening;

/// <summary>
/// A sprite shown by MyScene.showFlyingSprite: it floats up (unless bFlying is off), fades out and
/// destroys itself.
/// </summary>
public class FlyingSprite : MonoBehaviour {
	public bool bFlying = true;
	public float duration = 1.0f;
	public float distance = 0.5f;

	void Start() {
		if (bFlying) {
			Vector3 pos = transform.position;
			pos.y += distance;
			transform.DOMove(pos, duration);
		}
		Fade.OutAndDestroy(gameObject, duration);
	}
}
