// Stand-in for UnityEngine.GameObject: a named node with a transform, an active flag and a list of components.
// Placeholders (blank stand-ins for scene and prefab objects, see StandIn) add a requested component when missing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform tf;
		internal bool activeSelfFlag = true;
		internal bool inScene;            // false for prefab assets loaded from Resources
		internal bool placeholder;
		internal bool fromPrefab;         // a Resources prefab, or made from one
		internal int placeholderDepth;
		internal bool dontDestroy;
		internal bool colliderRemoved;
		internal string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, true) { }

		internal GameObject(string name, bool rect, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			tf = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
			if (inScene) StandIn.Register(this);
		}

		public Transform transform => tf;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => activeSelfFlag && ((object)tf.parent == null || tf.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag) return;
			activeSelfFlag = value;
			if (value) StandIn.AwakeTree(this);
			else StandIn.StopInactiveCoroutines();
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return placeholder ? StandIn.AddPlaceholderComponent(this, type) : null;
		}

		public T AddComponent<T>() where T : Component
		{
			int first = components.Count;
			Component c = CreateComponent(typeof(T));
			foreach (Component x in components.GetRange(first, components.Count - first)) StandIn.Awaken(x);
			return (T)c;
		}

		// Makes and attaches a component without running any message.
		internal Component CreateComponent(Type type, bool addRequired = true)
		{
			if (typeof(UI.Graphic).IsAssignableFrom(type) && !(tf is RectTransform)) PromoteToRect();
			if (addRequired)
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (!components.Exists(x => r.m_Type0.IsInstanceOfType(x))) CreateComponent(r.m_Type0);
			GameObject prev = StandIn.constructing;
			StandIn.constructing = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { StandIn.constructing = prev; }
			c.owner = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour mb) StandIn.RegisterBehaviour(mb);
			return c;
		}

		// As in Unity, a UI Graphic needs a RectTransform: a plain Transform is swapped for one in place.
		void PromoteToRect()
		{
			Transform old = tf;
			tf = new RectTransform { owner = this };
			old.CopyLocalTo(tf);
			int index = (object)old.parent == null ? -1 : old.parent.children.IndexOf(old);
			if (index >= 0) { old.parent.children[index] = tf; tf.parentLink = old.parent; }
			foreach (Transform c in old.children.ToArray()) c.AttachTo(tf);
			components[components.IndexOf(old)] = tf;
		}

		public static GameObject Find(string name) => StandIn.FindActive(name);
	}
}
