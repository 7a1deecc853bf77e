// Stand-in for the Unity player loop: the scene's objects, Awake/Start/Update/LateUpdate messages, coroutines,
// deferred destroys, scene loading with blank placeholders in place of the scene and prefab objects, and the
// scripted input (clicks, drags, keys) used by the console host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class StandIn
	{
		public const float FrameTime = 1f / 30f;
		const int MaxPlaceholderDepth = 5;

		static readonly List<GameObject> objects = new List<GameObject>();          // scene objects in creation order
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> sceneTypes = new Dictionary<string, Type>();
		static List<Component> awakeQueue = new List<Component>();
		static int fillDepth;
		static int busy;                  // > 0 while a frame or a scene load runs
		static string pendingScene;
		static GameObject mouseTarget;
		static string[] mouseMessages;
		internal static GameObject constructing;
		internal static int frameCount;

		public static IEnumerable<GameObject> Roots => objects.Where(go => (object)go.transform.parent == null).ToArray();

		internal static void Register(GameObject go) => objects.Add(go);

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			pendingStart.Add(mb);
		}

		internal static GameObject FindActive(string name) => objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

		// ---- frames ----

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void RunSeconds(float seconds) => Step((int)Math.Round(seconds / FrameTime));

		static void Frame()
		{
			frameCount++;
			busy++;
			try
			{
				RunStarts();
				if ((object)mouseTarget != null)
				{
					if (mouseTarget.activeInHierarchy)
						foreach (string m in mouseMessages)
							foreach (MonoBehaviour mb in mouseTarget.components.OfType<MonoBehaviour>().ToArray()) Send(mb, m);
					mouseTarget = null;
				}
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
				RunCoroutines();
				try { DG.Tweening.DOTween.Tick(FrameTime); }
				catch (Exception e) { Console.WriteLine("Exception in a tween callback: " + e); }
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
				RunDestroys();
			}
			finally { busy--; }
			Input.EndFrame();
			LoadPendingScene();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed) { pendingStart.Remove(mb); continue; }
					if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					pendingStart.Remove(mb);
					Send(mb, "Start");
					any = true;
				}
				if (!any) break;
			}
		}

		// Calls a message found by name on the runtime type (public or not, inherited too); an exception is printed
		// and the loop goes on.
		internal static void Send(Component c, string message, params object[] args)
		{
			Type type = c.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				messages[(type, message)] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null); }
			catch (Exception e) { Report(e, c, message); }
		}

		static void Report(Exception e, Component c, string where) =>
			Console.WriteLine("Exception in " + c.GetType().Name + "." + where + " (" + c.owner?.name + "): " + e);

		// Awake for the components not yet awoken that are active in the scene.
		internal static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed || !c.owner.inScene || !c.owner.activeInHierarchy) return;
			c.awoken = true;
			if (c is MonoBehaviour) Send(c, "Awake");
		}

		internal static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Console.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e, co.owner, "coroutine"); more = false; }
			if (co.done) return;
			if (!more) { Stop(co); return; }
			object y = co.routine.Current;
			co.resumeFrame = frameCount + 1;
			co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
			co.waitFor = y is Coroutine || (y != null && y.GetType().GetProperty("isDone") != null) ? y : null;
		}

		static bool Ready(Coroutine co)
		{
			if (frameCount < co.resumeFrame || Time.time + 1e-4f < co.waitUntil) return false;
			if (co.waitFor is Coroutine c) return c.done;
			return co.waitFor == null || (bool)co.waitFor.GetType().GetProperty("isDone").GetValue(co.waitFor);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) Stop(co);
				else if (Ready(co)) Advance(co);
			}
		}

		static void Stop(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		// Stops the owner's coroutine by routine or handle, or all of them when both are null.
		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner) && (handle == null ? routine == null || ReferenceEquals(co.routine, routine) : co == handle)) Stop(co);
		}

		internal static void StopInactiveCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.owner.gameObject.activeInHierarchy) Stop(co);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

		// True for an object that this frame's end destroys (it, or a parent of it, was passed to Destroy).
		public static bool IsDestroying(GameObject go)
		{
			for (Transform t = go.transform; (object)t != null; t = t.parent)
				if (destroyQueue.Exists(d => d.due <= Time.time && ReferenceEquals(d.obj, t.gameObject))) return true;
			return false;
		}

		static void RunDestroys()
		{
			foreach (var d in destroyQueue.ToArray())
			{
				if (d.due > Time.time + 1e-4f) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed || ((obj as GameObject) ?? (obj as Component)?.owner)?.inScene == false) return;   // assets stay
			if (obj is GameObject go)
			{
				go.transform.AttachTo(null);
				DestroyTree(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				c.owner.components.Remove(c);
				if (c is Collider2D) c.owner.colliderRemoved = true;
				DestroyComponent(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			c.destroyed = true;
			if (!(c is MonoBehaviour mb)) return;
			if (mb.awoken) Send(mb, "OnDestroy");
			behaviours.Remove(mb);
			pendingStart.Remove(mb);
			StopCoroutines(mb, null, null);
		}

		// ---- scenes ----

		public static void LoadScene(string name)
		{
			if (busy > 0) { pendingScene = name; return; }
			busy++;
			try
			{
				foreach (GameObject go in Roots) if (!go.dontDestroy) DestroyNow(go);
				GameObject cam = NewPlaceholder("MainCamera", null, 0);
				cam.tag = "MainCamera";
				cam.transform.position = new Vector3(0f, 0f, -10f);
				AddPlaceholderComponent(cam, typeof(Camera));
				AddPlaceholderComponent(NewPlaceholder("EventSystem", null, 0), typeof(EventSystem));
				GameObject root = NewPlaceholder(name, null, 0);
				Type type = SceneType(name);
				if (type == null) Console.WriteLine("No scene class named " + name);
				else AddPlaceholderComponent(root, type, true);
			}
			finally { busy--; }
			LoadPendingScene();
		}

		static void LoadPendingScene()
		{
			if (busy > 0 || pendingScene == null) return;
			string name = pendingScene;
			pendingScene = null;
			LoadScene(name);
		}

		static Type SceneType(string name)
		{
			if (sceneTypes.TryGetValue(name, out Type found)) return found;
			// The game's assembly may not be loaded yet: then look in the assemblies beside the running one.
			found = FindType(name, AppDomain.CurrentDomain.GetAssemblies());
			if (found == null)
			{
				var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToHashSet();
				var more = new List<Assembly>();
				foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(dll)))
						try { more.Add(Assembly.LoadFrom(dll)); } catch (Exception) { }
				found = FindType(name, more);
			}
			return sceneTypes[name] = found;
		}

		static Type FindType(string name, IEnumerable<Assembly> assemblies)
		{
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				catch (Exception) { continue; }
				Type found = types.FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
				if (found != null) return found;
			}
			return null;
		}

		// Ends every object (DontDestroyOnLoad ones too) and the stand-in's state; for tests.
		public static void Reset()
		{
			busy = 0;
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && (object)go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			awakeQueue.Clear();
			fillDepth = 0;
			pendingScene = null;
			mouseTarget = null;
			frameCount = 0;
			Input.Reset();
			Resources.Clear();
			EventSystem.currentSystem = null;
			DG.Tweening.DOTween.tweens.Clear();
			ChartboostSDK.Chartboost.Reset();
		}

		// ---- placeholders ----

		// A blank stand-in for a scene or prefab object: active, with a RectTransform, at its parent's origin (or where
		// the layout puts it).
		internal static GameObject NewPlaceholder(string name, Transform parent, int depth)
		{
			bool inScene = (object)parent == null || parent.gameObject.inScene;
			var go = new GameObject(name, true, inScene) { placeholder = true, placeholderDepth = depth, fromPrefab = parent?.gameObject.fromPrefab ?? false };
			if ((object)parent != null) go.transform.AttachTo(parent);
			string path = name;
			for (Transform t = parent; (object)t != null; t = t.parent) path = t.name + "/" + path;
			ApplyLayout(go, path);
			return go;
		}

		static Dictionary<string, float[]> layout;

		// The few places and sizes of the scenes and prefabs that the game measures (Resources/Layout.json: "Scene/path"
		// or "Prefabs/name" -> [x, y, width, height] in world units: a world position and a blank sprite of that size;
		// or [width, height]: a UI panel, a blank Image of that size).
		// A scene object's children listed there are made with it (the game walks them: the map's lands).
		internal static void ApplyLayout(GameObject go, string path)
		{
			if (layout == null)
			{
				TextAsset file = Resources.Load<TextAsset>("Layout");
				layout = new Dictionary<string, float[]>(file == null ? new Dictionary<string, float[]>()
					: System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, float[]>>(file.text), StringComparer.OrdinalIgnoreCase);
			}
			if (!layout.TryGetValue(path, out float[] v)) return;
			if (v.Length == 2)
			{
				go.CreateComponent(typeof(UI.Image));
				((RectTransform)go.transform).sizeDelta = new Vector2(v[0], v[1]);
				return;
			}
			if (go.inScene) go.transform.position = new Vector3(v[0], v[1], 0f);
			((SpriteRenderer)go.CreateComponent(typeof(SpriteRenderer))).sprite = new Sprite(go.name, v[2] * 100f, v[3] * 100f);
			if (go.inScene)
				foreach (string k in layout.Keys.ToArray())
					if (k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) && k.IndexOfAny(new[] { '/', '#' }, path.Length + 1) < 0)
						NewPlaceholder(k.Substring(path.Length + 1), go.transform, go.placeholderDepth + 1);
		}

		// Editor-set numbers of a placeholder's component (Layout.json "Scene/path#Type.field": [value]).
		static void ApplyLayoutFields(Component c)
		{
			string path = c.gameObject.name;
			for (Transform t = c.transform.parent; (object)t != null; t = t.parent) path = t.name + "/" + path;
			string prefix = path + "#" + c.GetType().Name + ".";
			foreach (var e in layout ?? new Dictionary<string, float[]>())
				if (e.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && c.GetType().GetField(e.Key.Substring(prefix.Length)) is FieldInfo f)
					f.SetValue(c, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, (int)e.Value[0]) : Convert.ChangeType(e.Value[0], f.FieldType));
		}

		static readonly Dictionary<string, string> concreteKinds = new Dictionary<string, string>
		{
			["Renderer"] = "UnityEngine.SpriteRenderer", ["Collider2D"] = "UnityEngine.BoxCollider2D",
			["Graphic"] = "UnityEngine.UI.Image", ["MaskableGraphic"] = "UnityEngine.UI.Image",
		};

		static Type Concrete(Type t, string objectName)
		{
			if (t.Assembly == typeof(Object).Assembly && concreteKinds.TryGetValue(t.Name, out string n)) return typeof(Object).Assembly.GetType(n);
			// The game adds and removes a Draggable itself while the shop is arranged: no scene or prefab object has one.
			if (t.Name == "Draggable") return null;
			// A game's abstract class: the prefab carries the subclass its name starts with (e.g. "tree_1" -> Tree).
			if (t.IsAbstract && t.Assembly != typeof(Object).Assembly)
				return t.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && objectName.StartsWith(x.Name, StringComparison.OrdinalIgnoreCase));
			// A game's class wired in the editor to a subclass that the field names (languageDlg -> LanguageDialog).
			if (!t.IsAbstract && t.Assembly != typeof(Object).Assembly && !IsLeaf(t))
				return t.Assembly.GetTypes().FirstOrDefault(x => t.IsAssignableFrom(x) && (string.Equals(x.Name, objectName.Replace("Dlg", "Dialog"), StringComparison.OrdinalIgnoreCase)
					// or a prefab named after what its sprite class shows ("weapon_rack(Clone)" -> RackSprite).
					|| x.Name.EndsWith("Sprite") && objectName.Replace("(Clone)", "").EndsWith(x.Name.Substring(0, x.Name.Length - 6), StringComparison.OrdinalIgnoreCase))) ?? t;
			if (t.IsAbstract || t.IsInterface || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			return t;
		}

		static bool IsSceneType(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Name == "MyScene") return true;
			return false;
		}

		// Adds a component asked for on a placeholder (or a scene's own class), fills its null public reference
		// fields, then runs Awake (the outermost component first, then those made for its fields).
		internal static Component AddPlaceholderComponent(GameObject go, Type type, bool sceneClass = false)
		{
			if (!typeof(Component).IsAssignableFrom(type) || (!sceneClass && IsSceneType(type))) return null;
			// An object carries one class of a game hierarchy: a rack's EquipmentSprite is never also a MonsterSprite.
			if (!sceneClass && go.components.Any(x => GameRoot(x.GetType()) is Type r && r == GameRoot(type))) return null;
			type = Concrete(type, go.name);
			if (type == null) return null;
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform is RectTransform || type == typeof(Transform) ? go.transform : null;
			Component c = go.CreateComponent(type);
			// A blank label holds "0": scene labels that the game reads back as numbers (MapScene's stamina) parse.
			if (c is UI.Text label) label.text = "0";
			// Missing art: a blank sprite, so sizes measured from the placeholder's renderer are not zero.
			if (c is SpriteRenderer sr && sr.sprite == null) sr.sprite = new Sprite(go.name);
			if (go.placeholder) ApplyLayoutFields(c);
			awakeQueue.Add(c);
			fillDepth++;
			try { FillFields(c, go.placeholderDepth); }
			finally { fillDepth--; }
			if (fillDepth == 0)
			{
				Component[] queue = awakeQueue.ToArray();
				awakeQueue.Clear();
				foreach (Component x in queue) Awaken(x);
			}
			return c;
		}

		static void FillFields(Component c, int depth)
		{
			var used = new HashSet<Object> { c };
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector))) continue;
				object cur = f.GetValue(c);
				if (cur != null) { if (cur is Object o) used.Add(o); continue; }
				Type ft = f.FieldType;
				object v = null;
				if (ft.IsArray)
				{
					Type e = ft.GetElementType();
					if (e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e))
					{
						Array a = Array.CreateInstance(e, 3);
						for (int i = 0; i < 3; i++) a.SetValue(MakeFor(e, f.Name + " " + i, c, depth, null), i);
						v = a;
					}
				}
				else v = MakeFor(ft, f.Name, c, depth, used);
				if (v == null) continue;
				f.SetValue(c, v);
				if (v is Object vo) used.Add(vo);
			}
		}

		// A field of a scene class gets the scene's one (never a new one). A field of a game class with no subclasses
		// reuses the one already in the scene (not one this owner holds already). Engine types, game base classes
		// and the rest get a new placeholder child named after the field. On objects cloned from a Resources prefab,
		// fields of game component types stay null: a prefab holds no scene objects, and the game sets them.
		static Object MakeFor(Type ft, string name, Component owner, int depth, HashSet<Object> used)
		{
			if (ft == typeof(GameObject)) return depth < MaxPlaceholderDepth ? NewPlaceholder(name, owner.transform, depth + 1) : null;
			if (typeof(Component).IsAssignableFrom(ft))
			{
				bool game = ft.Assembly != typeof(Object).Assembly;
				if (game && owner.owner.fromPrefab) return null;
				bool scene = IsSceneType(ft);
				if (scene || (used != null && game && IsLeaf(ft)))
				{
					Component existing = FindInScene(ft, used);
					if ((object)existing != null || scene) return existing;
				}
				if (depth >= MaxPlaceholderDepth || Concrete(ft, name) == null) return null;
				return AddPlaceholderComponent(NewPlaceholder(name, owner.transform, depth + 1), ft);
			}
			return typeof(Object).IsAssignableFrom(ft) ? Resources.BlankAsset(ft, name) : null;
		}

		// The outermost game class above a game component type (MyObject for a RackSprite), or null for an engine type.
		static Type GameRoot(Type t)
		{
			if (t.Assembly == typeof(Object).Assembly) return null;
			while (t.BaseType != null && t.BaseType.Assembly == t.Assembly) t = t.BaseType;
			return t;
		}

		static readonly Dictionary<Type, bool> leaves = new Dictionary<Type, bool>();
		static bool IsLeaf(Type t)
		{
			if (!leaves.TryGetValue(t, out bool leaf)) leaves[t] = leaf = !t.Assembly.GetTypes().Any(x => x.BaseType == t);
			return leaf;
		}

		internal static Component FindInScene(Type t, HashSet<Object> exclude)
		{
			foreach (GameObject go in objects)
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (t.IsInstanceOfType(c) && (exclude == null || !exclude.Contains(c))) return c;
			return null;
		}

		// ---- scripted input ----

		static Vector3 ScreenPoint(Vector3 world)
		{
			Camera cam = Camera.main;
			return cam != null ? cam.WorldToScreenPoint(world) : world;
		}

		// Whether Unity would send OnMouse* to it: an enabled 2-D collider, or a blank placeholder that never lost one.
		static bool Clickable(GameObject go)
		{
			Collider2D[] colliders = go.GetComponents<Collider2D>();
			return colliders.Length == 0 ? go.placeholder && !go.colliderRemoved : colliders.Any(x => x.enabled);
		}

		static void MouseFrame(GameObject target, Vector3 screen, bool down, bool up, params string[] msgs)
		{
			Input.mousePosition = screen;
			Input.mouseDown = down;
			Input.mouseUp = up;
			Input.mouseHeld = !up;
			mouseTarget = target;
			mouseMessages = msgs;
			Frame();
		}

		// A tap on a world object: Fire1 down over it for one frame (OnMouseDown), then up (OnMouseUp, OnMouseUpAsButton).
		public static void Click(GameObject go)
		{
			// A hair above the pivot: on the object even where its clickable area starts at the pivot (a creature's feet).
			Vector3 p = ScreenPoint(go.transform.position + new Vector3(0f, 0.01f, 0f));
			GameObject target = Clickable(go) ? go : null;
			MouseFrame(target, p, true, false, "OnMouseDown");
			MouseFrame(target, p, false, true, "OnMouseUp", "OnMouseUpAsButton");
		}

		// Press over go (where Click presses), move to the world point over a few frames (OnMouseDrag each), release there.
		public static void Drag(GameObject go, Vector2 worldTarget)
		{
			const int steps = 6;
			Vector3 from = ScreenPoint(go.transform.position + new Vector3(0f, 0.01f, 0f)), to = ScreenPoint(new Vector3(worldTarget.x, worldTarget.y, go.transform.position.z));
			GameObject target = Clickable(go) ? go : null;
			MouseFrame(target, from, true, false, "OnMouseDown");
			for (int i = 1; i <= steps; i++) MouseFrame(target, Vector3.Lerp(from, to, i / (float)steps), false, false, "OnMouseDrag");
			MouseFrame(target, to, false, true, "OnMouseUp", "OnMouseUpAsButton");
		}

		// Holds the key for the given time (at least one frame), then releases it in one more frame.
		public static void HoldKey(KeyCode key, float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			Input.held.Add(key);
			Input.down.Add(key);
			Step(frames);
			Input.held.Remove(key);
			Input.up.Add(key);
			Frame();
		}

		public static void Select(GameObject go) => EventSystem.current.SetSelectedGameObject(go);
	}
}
