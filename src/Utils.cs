using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Shared helpers: localisation, logging, random numbers, time, files, sprites, colours, sorting,
/// sizes, object creation, small effects and screen maths. The GameObject/Component methods are
/// extension methods, so they are called both as Utils.x(obj, ...) and as obj.x(...).
/// </summary>
public static class Utils
{
	public delegate void MyCallback();

	/// <summary>
	/// Runs Utils' coroutines: one hidden object of its own for delayProcess, and one on each
	/// object that gets an effect (so stopAllCoroutines(obj) and the object's end stop them).
	/// </summary>
	public class Runner : MonoBehaviour
	{
		internal bool bScaleSaved;
		internal Vector3 savedScale;
		internal Coroutine shineCoroutine;
		internal Coroutine blinkCoroutine;
	}

	private static System.Random rand = new System.Random();
	private static Runner runner;
	// effect objects made here (particles, animations); clearAllTempObjects destroys them.
	private static List<GameObject> tempObjects = new List<GameObject>();

	//
	// localisation
	//
	public static void initLocale(string lang) {
		Mgl.I18n.SetLocale(lang);
	}

	public static string getString(string key, params object[] args) {
		return Mgl.I18n.Instance.__(key, args);
	}

	//
	// log
	//
	public static void log(string str) {
		Debug.Log(str);
	}

	public static void logWarning(string str) {
		Debug.LogWarning(str);
	}

	public static void logError(string str) {
		Debug.LogError(str);
	}

	public static void logFormat(string format, params object[] args) {
		Debug.Log(string.Format(format, args));
	}

	//
	// random
	//
	// 0 .. n-1
	public static int randomInt(int n) {
		return rand.Next(n);
	}

	// min .. max, both included
	public static int randomIntWithin(int min, int max) {
		return rand.Next(min, max + 1);
	}

	// [0, max)
	public static float random(float max) {
		return (float)(rand.NextDouble() * max);
	}

	// [min, max)
	public static float randomWithin(float min, float max) {
		return min + random(max - min);
	}

	// true in percent of 100 calls
	public static bool chance(int percent) {
		return rand.Next(100) < percent;
	}

	// picks an index in 0 .. count-1, earlier ones more often: index i weighs count - i
	// (for 3: 3/6, 2/6, 1/6).
	public static int decideIndex(int count) {
		int total = count * (count + 1) / 2;
		int r = rand.Next(total);
		for (int i = 0; i < count; i++) {
			r -= count - i;
			if (r < 0) {
				return i;
			}
		}
		return count - 1;
	}

	// shuffles the list in place
	public static void shuffle<T>(List<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = rand.Next(i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	//
	// time
	//
	public static DateTime getNowDate() {
		return DateTime.Now;
	}

	public static string getTimestamp(DateTime date) {
		return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}

	public static DateTime parseTimestamp(string str, string format) {
		return DateTime.ParseExact(str, format, CultureInfo.InvariantCulture);
	}

	// seconds from t until now, positive when t is past
	public static int getElapsedSeconds(DateTime t) {
		return (int)(DateTime.Now - t).TotalSeconds;
	}

	// seconds from "from" to "to"
	public static int getDiffSeconds(DateTime from, DateTime to) {
		return (int)(to - from).TotalSeconds;
	}

	// "hh:mm:ss", or "mm:ss" without bShowHours (minutes then count the hours too)
	public static string getTimeString(int seconds, bool bShowHours) {
		if (seconds < 0) {
			seconds = 0;
		}
		int h = seconds / 3600;
		int m = (seconds % 3600) / 60;
		int s = seconds % 60;
		if (bShowHours) {
			return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
		}
		return string.Format("{0:00}:{1:00}", seconds / 60, s);
	}

	// "hh:mm:ss" while an hour or more is left, else "mm:ss"
	public static string getTimeStringShort(int seconds) {
		return getTimeString(seconds, seconds >= 3600);
	}

	//
	// files
	//
	public static string readFile(string path) {
		return File.ReadAllText(path);
	}

	public static void writeFile(string path, string text) {
		string dir = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dir)) {
			Directory.CreateDirectory(dir);
		}
		File.WriteAllText(path, text);
	}

	public static long getFileSize(string path) {
		return new FileInfo(path).Length;
	}

	//
	// enums and collections
	//
	public static int enum2Int(object enumValue) {
		return Convert.ToInt32(enumValue);
	}

	public static T getEnumFromInt<T>(int value) {
		return (T)Enum.ToObject(typeof(T), value);
	}

	public static T getEnumFromIntString<T>(string str) {
		return getEnumFromInt<T>(int.Parse(str));
	}

	public static List<K> getKeyList<K, V>(Dictionary<K, V> dict) {
		return new List<K>(dict.Keys);
	}

	//
	// sprites, images, texts
	//
	public static Sprite getSpriteFromSheet(string name, string atlas = null) {
		return Resources.Load<Sprite>((atlas ?? Const.DEFAULT_SPRITE_SHEET_NAME) + "/" + name);
	}

	public static GameObject getPrefab(string name) {
		return Resources.Load("Prefabs/" + name) as GameObject;
	}

	public static void changeSprite(this GameObject go, Sprite sprite) {
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) {
			sr.sprite = sprite;
		} else {
			logWarning("there is no SpriteRenderer on " + go.name);
		}
	}

	public static void changeSprite(this Component c, Sprite sprite) {
		changeSprite(c.gameObject, sprite);
	}

	public static void changeImage(this GameObject go, Sprite sprite) {
		Image img = go.GetComponent<Image>();
		if (img != null) {
			img.sprite = sprite;
		} else {
			logWarning("there is no Image on " + go.name);
		}
	}

	public static void changeImage(this Component c, Sprite sprite) {
		changeImage(c.gameObject, sprite);
	}

	// UI Text, or TextMesh when the object has no Text
	public static void changeText(this GameObject go, string text) {
		TextMesh tm = getExisting<TextMesh>(go);
		if (tm != null) {
			tm.text = text;
			return;
		}
		Text t = go.GetComponent<Text>();
		if (t != null) {
			t.text = text;
		} else {
			logWarning("there is no Text or TextMesh on " + go.name);
		}
	}

	public static void changeText(this Component c, string text) {
		changeText(c.gameObject, text);
	}

	public static void changeButtonText(this GameObject btn, string text) {
		changeText(btn.transform.Find("Text"), text);
	}

	public static void changeAnimator(this GameObject go, string controllerName) {
		Animator anim = go.GetComponent<Animator>();
		if (anim == null) {
			anim = go.AddComponent<Animator>();
		}
		anim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/AnimController/" + controllerName);
	}

	//
	// materials: colour-based (no shaders here); alpha is kept
	//
	// only the default material exists, so any name restores it
	public static void changeMaterial(this GameObject go, string materialName = null) {
		resetMaterial(go);
	}

	public static void grayscale(this GameObject go) {
		setRGB(go, Color.gray);
	}

	// a black silhouette
	public static void fillColor(this GameObject go) {
		setRGB(go, Color.black);
	}

	public static void resetMaterial(this GameObject go) {
		setRGB(go, Color.white);
	}

	//
	// colours
	//
	// SpriteRenderer, TextMesh or UI Graphic, whichever the object has
	public static void setColor(this GameObject go, Color color) {
		SpriteRenderer sr = getExisting<SpriteRenderer>(go);
		TextMesh tm = getExisting<TextMesh>(go);
		if (sr != null) {
			sr.color = color;
		} else if (tm != null) {
			tm.color = color;
		} else {
			Graphic g = go.GetComponent<Graphic>();
			if (g != null) {
				g.color = color;
			}
		}
	}

	public static void setColor(this Component c, Color color) {
		setColor(c.gameObject, color);
	}

	private static Color getColor(GameObject go) {
		SpriteRenderer sr = getExisting<SpriteRenderer>(go);
		TextMesh tm = getExisting<TextMesh>(go);
		Graphic g = getExisting<Graphic>(go);
		if (sr != null) {
			return sr.color;
		}
		if (tm != null) {
			return tm.color;
		}
		return (g != null) ? g.color : Color.white;
	}

	// sets r, g, b and keeps the alpha
	private static void setRGB(GameObject go, Color color) {
		color.a = getColor(go).a;
		setColor(go, color);
	}

	// alpha 0 (transparent) to 1 (opaque)
	public static void setOpacity(this GameObject go, float alpha) {
		Color c = getColor(go);
		c.a = alpha;
		setColor(go, c);
	}

	public static void setOpacity(this Component c, float alpha) {
		setOpacity(c.gameObject, alpha);
	}

	//
	// sorting order: the object's own renderer (or canvas); children are set by the callers
	//
	public static void setSortingOrder(this GameObject go, int order) {
		Canvas canvas = getExisting<Canvas>(go);
		if (canvas != null && getExisting<Renderer>(go) == null) {
			canvas.sortingOrder = order;
		} else {
			Renderer r = go.GetComponent<Renderer>();
			if (r != null) {
				r.sortingOrder = order;
			}
		}
	}

	public static void setSortingOrder(this Component c, int order) {
		setSortingOrder(c.gameObject, order);
	}

	public static int getSortingOrder(this GameObject go) {
		Renderer r = getExisting<Renderer>(go);
		Canvas canvas = getExisting<Canvas>(go);
		if (r != null) {
			return r.sortingOrder;
		}
		return (canvas != null) ? canvas.sortingOrder : 0;
	}

	public static int getSortingOrder(this Component c) {
		return getSortingOrder(c.gameObject);
	}

	//
	// sizes and positions
	//
	// the component of that type the object already has, or null. Reads use this; it never adds
	// a component (GetComponent does on the stand-in's blank placeholders).
	private static T getExisting<T>(GameObject go) where T : Component {
		T[] found = go.GetComponents<T>();
		return (found.Length > 0) ? found[0] : null;
	}

	// the renderer to measure: the object's own, or for a blank stand-in object of a scene or prefab (which
	// stands for art not here) the one its GetComponent makes; null for an object without one
	private static Renderer getMeasuredRenderer(GameObject go) {
		Renderer r = getExisting<Renderer>(go);
		return (r == null && getExisting<Graphic>(go) == null) ? go.GetComponent<SpriteRenderer>() : r;
	}

	// world size of the renderer bounds; a UI element (a Graphic on a RectTransform) gives its rect
	// size; zero when there is neither
	public static Vector2 getBoundarySize(this GameObject go) {
		Renderer r = getMeasuredRenderer(go);
		RectTransform rt = go.transform as RectTransform;
		if (r != null) {
			return r.bounds.size;
		}
		if (rt != null && getExisting<Graphic>(go) != null) {
			return rt.sizeDelta;
		}
		return Vector2.zero;
	}

	public static Vector2 getBoundarySize(this Component c) {
		return getBoundarySize(c.gameObject);
	}

	// world centre of the renderer bounds (the position when there is no renderer)
	private static Vector2 getBoundaryCenter(GameObject go) {
		Renderer r = getMeasuredRenderer(go);
		return (r != null) ? (Vector2)r.bounds.center : (Vector2)go.transform.position;
	}

	// the sprite's own size, unscaled: pixels for a UI Image, world units for a SpriteRenderer
	public static Vector2 getSpriteActualSize(this GameObject go) {
		Image img = getExisting<Image>(go);
		if (img != null) {
			return (img.sprite != null) ? new Vector2(img.sprite.rect.width, img.sprite.rect.height) : Vector2.zero;
		}
		SpriteRenderer sr = getMeasuredRenderer(go) as SpriteRenderer;
		if (sr != null && sr.sprite != null) {
			return sr.sprite.bounds.size;
		}
		return Vector2.zero;
	}

	public static Vector2 getSpriteActualSize(this Component c) {
		return getSpriteActualSize(c.gameObject);
	}

	// world centre of the collider
	public static Vector2 getColliderPosition(this GameObject go) {
		Vector2 pos = go.transform.position;
		Collider2D coll = go.GetComponent<Collider2D>();
		if (coll != null) {
			Vector3 scale = go.transform.lossyScale;
			pos.x += coll.offset.x * scale.x;
			pos.y += coll.offset.y * scale.y;
		}
		return pos;
	}

	public static Vector2 getColliderPosition(this Component c) {
		return getColliderPosition(c.gameObject);
	}

	// world size of the box collider
	public static Vector2 getColliderSize(this GameObject go) {
		BoxCollider2D coll = go.GetComponent<BoxCollider2D>();
		if (coll == null) {
			return Vector2.zero;
		}
		Vector3 scale = go.transform.lossyScale;
		return new Vector2(Mathf.Abs(coll.size.x * scale.x), Mathf.Abs(coll.size.y * scale.y));
	}

	public static Vector2 getColliderSize(this Component c) {
		return getColliderSize(c.gameObject);
	}

	// whether the two box colliders overlap (touching edges count)
	public static bool isCollidersIntersected(GameObject a, GameObject b) {
		Vector2 pa = getColliderPosition(a);
		Vector2 sa = getColliderSize(a);
		Vector2 pb = getColliderPosition(b);
		Vector2 sb = getColliderSize(b);
		return Mathf.Abs(pa.x - pb.x) <= (sa.x + sb.x) / 2 && Mathf.Abs(pa.y - pb.y) <= (sa.y + sb.y) / 2;
	}

	// whether pos lies in the area's bounds, border included
	public static bool isPosInsideArea(Vector2 pos, GameObject area) {
		Vector2 center = getBoundaryCenter(area);
		Vector2 size = getBoundarySize(area);
		return Mathf.Abs(pos.x - center.x) <= size.x / 2 && Mathf.Abs(pos.y - center.y) <= size.y / 2;
	}

	// a random point in the area's bounds
	public static Vector2 getRandomPosWithin(GameObject area) {
		Vector2 center = getBoundaryCenter(area);
		Vector2 size = getBoundarySize(area);
		return new Vector2(center.x + randomWithin(-size.x / 2, size.x / 2), center.y + randomWithin(-size.y / 2, size.y / 2));
	}

	// rendered width of the text
	public static float getActualWidth(this GameObject go) {
		Text t = getExisting<Text>(go);
		Renderer r = getExisting<Renderer>(go);
		if (t != null) {
			return t.preferredWidth;
		}
		return (r != null) ? r.bounds.size.x : 0f;
	}

	// rendered height of the text
	public static float getActualHeight(this GameObject go) {
		Text t = getExisting<Text>(go);
		Renderer r = getExisting<Renderer>(go);
		if (t != null) {
			return t.preferredHeight;
		}
		return (r != null) ? r.bounds.size.y : 0f;
	}

	// the "Top" inset of a stretched rect
	public static float getRTTop(GameObject go) {
		return -go.GetComponent<RectTransform>().offsetMax.y;
	}

	// the "Bottom" inset of a stretched rect
	public static float getRTBottom(GameObject go) {
		return go.GetComponent<RectTransform>().offsetMin.y;
	}

	public static void setRTLeftRightBottomTop(GameObject go, float left, float right, float bottom, float top) {
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.offsetMin = new Vector2(left, bottom);
		rt.offsetMax = new Vector2(-right, -top);
	}

	//
	// children
	//
	public static void removeAllChildren(this GameObject go) {
		foreach (Transform child in go.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	public static void removeAllChildren(this Component c) {
		removeAllChildren(c.gameObject);
	}

	public static void hideAllChildren(this GameObject go) {
		foreach (Transform child in go.transform) {
			child.gameObject.SetActive(false);
		}
	}

	// destroys the first child of that name; false when there is none
	public static bool removeChild(GameObject parent, string childName) {
		GameObject child = getChild(parent, childName);
		if (child != null) {
			UnityEngine.Object.Destroy(child);
			return true;
		}
		return false;
	}

	// the direct child of that name, or null
	public static GameObject getChild(GameObject parent, string childName) {
		foreach (Transform child in parent.transform) {
			if (child.name == childName) {
				return child.gameObject;
			}
		}
		return null;
	}

	//
	// creating objects
	//
	public static GameObject createSpriteGameObject(Sprite sprite) {
		GameObject go = new GameObject("Sprite");
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = sprite;
		return go;
	}

	public static GameObject createSpriteGameObject(string spriteName, string atlas = null) {
		return createSpriteGameObject(getSpriteFromSheet(spriteName, atlas));
	}

	// a UI Image at the sprite's native size
	public static GameObject createImageGameObject(Sprite sprite) {
		GameObject go = new GameObject("Image");
		Image img = go.AddComponent<Image>();
		img.sprite = sprite;
		if (sprite != null) {
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
		return go;
	}

	public static GameObject createImageGameObject(string spriteName) {
		return createImageGameObject(getSpriteFromSheet(spriteName));
	}

	// a sprite played by the controller "Animations/AnimController/<animName>"
	public static GameObject createAnimationGameObject(string spriteName, string animName, string atlas = null) {
		GameObject go = createSpriteGameObject(spriteName, atlas);
		changeAnimator(go, animName);
		addTempObject(go);
		return go;
	}

	// an instance of the prefab "Prefabs/<name>" at the world position pos under parent
	public static GameObject createParticleEffectGameObject(string name, Vector2 pos, Transform parent) {
		GameObject prefab = getPrefab(name);
		if (prefab == null) {
			logWarning("cannot find the particle prefab: " + name);
			return null;
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.transform.SetParent(parent);
		go.transform.position = pos;
		addTempObject(go);
		return go;
	}

	public static GameObject createTextMeshGameObject(string text, Vector2 pos, Color color, int fontSize) {
		GameObject go = new GameObject("Text");
		go.AddComponent<MeshRenderer>();
		TextMesh tm = go.AddComponent<TextMesh>();
		tm.text = text;
		tm.color = color;
		tm.fontSize = fontSize;
		tm.characterSize = 0.1f;
		tm.anchor = TextAnchor.MiddleCenter;
		go.transform.position = pos;
		return go;
	}

	// an empty UI panel filled with the colour
	public static GameObject createUIPanel(Color color) {
		GameObject go = new GameObject("Panel");
		Image img = go.AddComponent<Image>();
		img.color = color;
		return go;
	}

	// a UI row: a square "Image" of side height, then a "Text" to its right
	public static GameObject createImageTextPanel(string name, float height, Sprite sprite, string text) {
		GameObject panel = createUIPanel(new Color(0, 0, 0, 0));
		panel.name = name;

		GameObject imgObj = createImageGameObject(sprite);
		imgObj.transform.SetParent(panel.transform);
		imgObj.GetComponent<RectTransform>().sizeDelta = new Vector2(height, height);
		imgObj.transform.localPosition = new Vector2(height / 2, -height / 2);

		GameObject txtObj = new GameObject("Text");
		Text t = txtObj.AddComponent<Text>();
		t.text = text;
		t.fontSize = (int)(height / 2);
		t.color = Color.white;
		txtObj.transform.SetParent(panel.transform);
		RectTransform rt = txtObj.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(t.preferredWidth, height);
		txtObj.transform.localPosition = new Vector2(height + 5 + t.preferredWidth / 2, -height / 2);

		panel.GetComponent<RectTransform>().sizeDelta = new Vector2(height + 5 + t.preferredWidth, height);
		return panel;
	}

	private static void addTempObject(GameObject go) {
		tempObjects.RemoveAll(x => x == null);
		tempObjects.Add(go);
	}

	public static void clearAllTempObjects() {
		foreach (GameObject go in tempObjects) {
			if (go != null) {
				UnityEngine.Object.Destroy(go);
			}
		}
		tempObjects.Clear();
	}

	//
	// coroutines and effects
	//
	private static Runner getRunner() {
		if (runner == null) {
			GameObject go = new GameObject("Utils Runner");
			runner = go.AddComponent<Runner>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		return runner;
	}

	private static Runner getRunner(GameObject go) {
		Runner r = getExisting<Runner>(go);
		if (r == null) {
			r = go.AddComponent<Runner>();
		}
		return r;
	}

	// calls cb after the delay, on host (stopped with it), or on Utils' own runner when no host is given
	public static Coroutine delayProcess(float seconds, MyCallback cb, MonoBehaviour host = null) {
		if ((object)host == null) {
			host = getRunner();
		}
		return host.StartCoroutine(processDelay(seconds, cb));
	}

	private static IEnumerator processDelay(float seconds, MyCallback cb) {
		yield return new WaitForSeconds(seconds);
		if (cb != null) {
			cb();
		}
	}

	// stops the effects that Utils runs on the object
	public static void stopAllCoroutines(GameObject go) {
		Runner r = getExisting<Runner>(go);
		if (r != null) {
			r.StopAllCoroutines();
		}
	}

	// a short pop of the label: 1.2 times its size for 0.15 s
	public static void animateText(GameObject go) {
		Runner r = getRunner(go);
		if (!r.bScaleSaved) {
			r.savedScale = go.transform.localScale;
			r.bScaleSaved = true;
		}
		r.StartCoroutine(processAnimateText(go.transform, r.savedScale));
	}

	private static IEnumerator processAnimateText(Transform t, Vector3 scale) {
		t.localScale = scale * 1.2f;
		yield return new WaitForSeconds(0.15f);
		t.localScale = scale;
	}

	// a light that sweeps over the object every duration seconds, stepped every speed seconds,
	// until stopAllCoroutines(go)
	public static void shineObject(GameObject go, float speed = 0.05f, float duration = 1.0f) {
		Runner r = getRunner(go);
		if (r.shineCoroutine != null) {
			r.StopCoroutine(r.shineCoroutine);
		}
		r.shineCoroutine = r.StartCoroutine(processShine(go, speed, duration));
	}

	private static IEnumerator processShine(GameObject go, float speed, float duration) {
		float t = 0;
		while (true) {
			// brightness dips from 1 to 0.6 and back over one sweep
			float v = 0.8f + 0.2f * Mathf.Cos(t / duration * 2 * Mathf.PI);
			setRGB(go, new Color(v, v, v));
			yield return new WaitForSeconds(speed);
			t += speed;
			if (t >= duration) {
				t = 0;
			}
		}
	}

	// blinks the object "times" times while it fades out over duration seconds; then destroys it
	// (bDestroy) and calls onDone
	public static void blinkFadeOut(GameObject go, float duration, int times, bool bDestroy = true, MyCallback onDone = null) {
		Runner r = getRunner(go);
		if (r.blinkCoroutine != null) {
			r.StopCoroutine(r.blinkCoroutine);
		}
		r.blinkCoroutine = r.StartCoroutine(processBlinkFadeOut(go, duration, times, bDestroy, onDone));
	}

	private static IEnumerator processBlinkFadeOut(GameObject go, float duration, int times, bool bDestroy, MyCallback onDone) {
		float interval = duration / (times * 2);
		for (int i = 0; i < times; i++) {
			setOpacity(go, 1f - (float)i / times);
			yield return new WaitForSeconds(interval);
			setOpacity(go, 0f);
			yield return new WaitForSeconds(interval);
		}
		if (bDestroy) {
			UnityEngine.Object.Destroy(go);
		}
		if (onDone != null) {
			onDone();
		}
	}

	public static void enableButton(GameObject btn) {
		Button b = btn.GetComponent<Button>();
		if (b != null) {
			b.interactable = true;
		}
		setRGB(btn, Color.white);
	}

	// greys the button out and stops its shine
	public static void disableButton(GameObject btn) {
		stopAllCoroutines(btn);
		Button b = btn.GetComponent<Button>();
		if (b != null) {
			b.interactable = false;
		}
		setRGB(btn, Color.gray);
	}

	//
	// input and screen
	//
	// whether the pointer is on a UI element; this build has no UI raycasting, so taps always
	// reach the world objects
	public static bool isClickingGUI() {
		return false;
	}

	public static GameObject getSelectedGUI() {
		return EventSystem.current.currentSelectedGameObject;
	}

	// the world point under the mouse
	public static Vector3 getMousePos() {
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = 0;
		return pos;
	}

	// the world size the main camera sees
	public static Vector2 getWorldSize() {
		Camera cam = Camera.main;
		float h = cam.orthographicSize * 2;
		return new Vector2(h * cam.aspect, h);
	}

	public static Vector2 getScreenSize() {
		return new Vector2(Screen.width, Screen.height);
	}

	// the world area the main camera sees
	public static Bounds getCameraBounds() {
		Vector3 center = Camera.main.transform.position;
		center.z = 0;
		Vector2 size = getWorldSize();
		return new Bounds(center, new Vector3(size.x, size.y, 0));
	}

	// world units per screen pixel
	public static float getPixelRatio() {
		return getWorldSize().y / Screen.height;
	}

	public static float getDistance(Vector2 a, Vector2 b) {
		return Vector2.Distance(a, b);
	}

	// the point dist away from "from" towards "to"
	public static Vector2 getPosBetween2PosByDistance(Vector2 from, Vector2 to, float dist) {
		float d = getDistance(from, to);
		if (d == 0) {
			return from;
		}
		return from + (to - from) * (dist / d);
	}

	public static float angle2Radian(float angle) {
		return angle * Mathf.PI / 180f;
	}

	public static bool isIOS() {
		return false;
	}

	public static bool isAndroid() {
		return false;
	}
}
