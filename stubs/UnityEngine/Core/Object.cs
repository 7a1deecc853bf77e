// Stand-in for UnityEngine.Object: names, Unity's "fake null" (a destroyed object compares equal to null),
// deferred Destroy, Instantiate (deep clone of an object tree) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get => objName; set => objName = value; }

		static bool IsNull(Object o) => (object)o == null || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public override string ToString() => name + " (" + GetType().FullName + ")";

		// The object goes at the end of the current frame (or after t seconds).
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null) StandIn.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)go == null) return;
			Transform t = go.transform;
			while ((object)t.parent != null) t = t.parent;
			t.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);
		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

		// Deep clone of the original's object tree: names, active flags, local TRS, components and their serialized
		// fields; references into the cloned tree point at the clone. The clone is unparented, at the original's world
		// pose (or the given one), and Awake runs on it at once.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)src == null) return original;
			var map = new Dictionary<Object, Object>();
			var comps = new List<Component>();
			GameObject copy = CloneTree(src, null, map, comps);
			foreach (Component c in comps) CopyFields((Component)map[c], c, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = rotation ?? src.transform.rotation;
			StandIn.AwakeTree(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> comps)
		{
			GameObject go = new GameObject(src.name, src.transform is RectTransform, true);
			go.activeSelfFlag = src.activeSelfFlag;
			go.placeholder = src.placeholder;
			go.fromPrefab = src.fromPrefab;
			go.placeholderDepth = src.placeholderDepth;
			go.tag = src.tag;
			go.colliderRemoved = src.colliderRemoved;
			map[src] = go;
			src.transform.CopyLocalTo(go.transform);
			map[src.transform] = go.transform;
			if ((object)parent != null) go.transform.AttachTo(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = go.CreateComponent(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
				map[c] = n;
				comps.Add(c);
			}
			foreach (Transform child in src.transform.children.ToArray())
				if (!child.gameObject.destroyed) CloneTree(child.gameObject, go.transform, map, comps);
			return go;
		}

		// Engine components (this assembly) copy their whole state; game scripts copy their public fields, as Unity
		// serializes them. The engine's own bookkeeping in Object/Component/Behaviour/MonoBehaviour is not copied.
		static void CopyFields(Component dst, Component src, Dictionary<Object, Object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(engine || (f.IsPublic && Serialized(f.FieldType)))) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		// The field types Unity serializes: plain values, engine value types, Object references, [Serializable]
		// classes, and arrays or lists of those. Delegates, interfaces and other plain classes are not copied.
		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	// AddComponent of a type carrying it adds the required component first when the object has none.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
