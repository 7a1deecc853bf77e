using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fades an object and its children (SpriteRenderers, TextMeshes and UI Graphics) in or out over
/// time. The fades run on one hidden runner, so an inactive object can be faded too. A new fade or
/// Set on the same object stops the one running on it.
/// </summary>
public class Fade : MonoBehaviour {
	private static Fade runner = null;
	private static Dictionary<GameObject, Coroutine> fadingDic = new Dictionary<GameObject, Coroutine>();

	public static void In(GameObject go, float duration = 0.5f) {
		fadeTo(go, 1f, duration, null);
	}

	public static void Out(GameObject go, float duration = 0.5f, Utils.MyCallback callback = null) {
		fadeTo(go, 0f, duration, callback);
	}

	public static void OutAndDestroy(GameObject go, float duration = 0.5f) {
		fadeTo(go, 0f, duration, delegate() {
			Destroy(go);
		});
	}

	public static void Set(GameObject go, float alpha) {
		stop(go);
		setAlpha(go, alpha);
	}

	private static void fadeTo(GameObject go, float alpha, float duration, Utils.MyCallback callback) {
		if (runner == null) {
			GameObject obj = new GameObject("Fade");
			DontDestroyOnLoad(obj);
			runner = obj.AddComponent<Fade>();
			fadingDic.Clear();
		}
		stop(go);
		fadingDic[go] = runner.StartCoroutine(processFade(go, alpha, duration, callback));
	}

	private static void stop(GameObject go) {
		Coroutine c;
		if (fadingDic.TryGetValue(go, out c)) {
			fadingDic.Remove(go);
			if (runner != null) {
				runner.StopCoroutine(c);
			}
		}
	}

	private static IEnumerator processFade(GameObject go, float alpha, float duration, Utils.MyCallback callback) {
		float from = findAlpha(go) ?? 1f;
		float time = 0f;
		while (time < duration) {
			yield return null;
			if (go == null) {
				fadingDic.Remove(go);
				yield break;
			}
			time += Time.deltaTime;
			setAlpha(go, Mathf.Lerp(from, alpha, time / duration));
		}
		fadingDic.Remove(go);
		setAlpha(go, alpha);
		if (callback != null) {
			callback();
		}
	}

	// the alpha of the first renderer found (the object first, then its children); null if none
	private static float? findAlpha(GameObject go) {
		foreach (SpriteRenderer sr in go.GetComponents<SpriteRenderer>()) return sr.color.a;
		foreach (TextMesh tm in go.GetComponents<TextMesh>()) return tm.color.a;
		foreach (Graphic g in go.GetComponents<Graphic>()) return g.color.a;
		foreach (Transform child in go.transform) {
			float? a = findAlpha(child.gameObject);
			if (a != null) return a;
		}
		return null;
	}

	private static void setAlpha(GameObject go, float alpha) {
		foreach (SpriteRenderer sr in go.GetComponents<SpriteRenderer>()) {
			Color c = sr.color; c.a = alpha; sr.color = c;
		}
		foreach (TextMesh tm in go.GetComponents<TextMesh>()) {
			Color c = tm.color; c.a = alpha; tm.color = c;
		}
		foreach (Graphic g in go.GetComponents<Graphic>()) {
			Color c = g.color; c.a = alpha; g.color = c;
		}
		foreach (Transform child in go.transform) {
			setAlpha(child.gameObject, alpha);
		}
	}
}//End of - class
