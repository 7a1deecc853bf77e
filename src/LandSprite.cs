/*
 * Map tile for one land: it starts invisible under two fog layers, turns taps into
 * MapScene.didTouchLand calls and hides its fog when unlocked.
 */
using UnityEngine;
using System.Collections;

public class LandSprite : MonoBehaviour {

	const float FOG_SCALE = 1.4f;

	MapScene mapScene;

	public int index;

	public Land dataobj;

	IEnumerator tmpCoroutine;

	public override string ToString () {
		return dataobj.ToString();
	}

	public LandSprite copy () {
		LandSprite newLand = Instantiate(this);
		return newLand;
	}

	/// <summary>
	/// Requires children named text, fog and fog 2; each lookup is dereferenced directly.
	/// </summary>
	void Awake () {
		Utils.setOpacity(gameObject, 0f);
		
		var textObj = transform.FindChild("text");
		textObj.gameObject.SetActive(false);
		
		var fogObj = transform.FindChild("fog");
		float scale = FOG_SCALE;
		fogObj.transform.localScale = new Vector2(scale, scale);
		Utils.setOpacity(fogObj.gameObject, 0.9f);
		fogObj.gameObject.SetActive(true);
		
		var fogObj2 = transform.FindChild("fog 2");
		fogObj2.transform.localScale = new Vector2(scale, scale);
		Utils.setOpacity(fogObj2.gameObject, 0.9f);
		fogObj2.gameObject.SetActive(true);
	}

	void Start () {
		mapScene = MapScene.instance;
	}

	/// <summary>
	/// Waits 0.1 s before checking GUI clicks and popups, and restarts the coroutine so only the
	/// latest tap stays pending.
	/// </summary>
	void OnMouseDown () {
		Utils.delayProcess(0.1f, () => {
			bool isPopupDialogShowing = mapScene.isShowingPopupDlg();

			if (!Utils.isClickingGUI() && !isPopupDialogShowing) {

				if (dataobj != null) {
					if (tmpCoroutine != null) {
						StopCoroutine(tmpCoroutine);
					}
					tmpCoroutine = processMouseDown();
					StartCoroutine(tmpCoroutine);
				} else {
					Utils.logError("there is no dataobj!");
				}
			}
		});
	}

	/// <summary>
	/// The extra 0.03 s lets a drag begin before the check, so drags are not treated as taps;
	/// locked lands ignore taps.
	/// </summary>
	IEnumerator processMouseDown () {
		yield return new WaitForSeconds(0.03f);

		if (!mapScene.isDraggingMap()) {
			if (dataobj.bLocked) {
				yield break;
			}

			if (!mapScene.isDraggingMap()) {
				mapScene.didTouchLand(this);
            }
        }
    }

	public void unlock () {
		dataobj.bLocked = false;
		var fogObj = transform.FindChild("fog");
		fogObj.gameObject.SetActive(false);
		var fogObj2 = transform.FindChild("fog 2");
		fogObj2.gameObject.SetActive(false);
	}
}
