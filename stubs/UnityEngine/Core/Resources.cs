// Stand-in for UnityEngine.Resources and TextAsset. Paths ignore case. Prefabs and art are blank placeholders
// (the same object each time for the same path); a TextAsset is the file Resources/<path>.json or .txt beside the
// running assembly, or null when there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, GuessType(path));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(TextAsset)) return ReadText(path);
			string key = type.FullName + "|" + path.ToLowerInvariant();
			if (cache.TryGetValue(key, out Object o)) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			o = type == typeof(GameObject) || type == typeof(Object)
				? new GameObject(name, true, false) { placeholder = true, fromPrefab = true }
				: BlankAsset(type, name);
			if (o is GameObject prefab) StandIn.ApplyLayout(prefab, path);
			if ((object)o != null) cache[key] = o;
			return o;
		}

		static Type GuessType(string path)
		{
			string p = path.ToLowerInvariant();
			if (p.StartsWith("sounds/") || p.StartsWith("bgms/")) return typeof(AudioClip);
			if (p.StartsWith("animations/animcontroller/")) return typeof(RuntimeAnimatorController);
			if (p.StartsWith("animations/")) return typeof(AnimationClip);
			if (!p.StartsWith("prefabs/") && FindFile(path) != null) return typeof(TextAsset);
			return typeof(GameObject);
		}

		// A blank asset of the given type named after the field or path (null for a type that cannot be made).
		internal static Object BlankAsset(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.OrderBy(c => c.GetParameters().Length)
				.FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue) || (c.GetParameters()[0].ParameterType == typeof(string) && c.GetParameters().Skip(1).All(p => p.HasDefaultValue)));
			if (ctor == null) return null;
			object[] args = ctor.GetParameters().Select((p, i) => i == 0 && p.ParameterType == typeof(string) ? name : p.DefaultValue).ToArray();
			var o = (Object)ctor.Invoke(args);
			o.name = name;
			return o;
		}

		static TextAsset ReadText(string path)
		{
			string file = FindFile(path);
			return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}

		// Resources/<path>.json or .txt beside the running assembly, matched ignoring case.
		static string FindFile(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				if (i < parts.Length - 1)
					dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				else
					return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase)
						&& (f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)));
				if (dir == null) return null;
			}
			return null;
		}

		internal static void Clear() => cache.Clear();
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text => content;
	}
}
