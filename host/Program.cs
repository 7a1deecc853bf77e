// The start: plays the engine's part. Boots the engine stand-in, loads LoadingScene (which goes on to
// MainScene by itself), then reads commands from standard input, one a line, until `quit` or the end of input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		Commands.Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Console.Write(Commands.Run(line));
		}
	}
}

public static class Commands
{
	public static void Boot()
	{
		// The redeem server is not rebuilt: the game's requests go to this machine, never to the address it names.
		if (Environment.GetEnvironmentVariable("SERVER_SITE_URL") == null)
			Environment.SetEnvironmentVariable("SERVER_SITE_URL", "http://127.0.0.1:9/");
		StandIn.LoadScene("LoadingScene");
	}

	// Runs one command line and returns what it prints.
	public static string Run(string line)
	{
		// Words are split on spaces; a word in double quotes may hold spaces ("GameScene/dlg/Item Block").
		string[] w = System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
		if (w.Length == 0) return "";
		try
		{
			switch (w[0])
			{
				case "wait":
					StandIn.RunSeconds(float.Parse(w[1], CultureInfo.InvariantCulture));
					return "";
				case "tree":
					var sb = new StringBuilder();
					IEnumerable<GameObject> tops = w.Length > 1 ? new[] { Find(w[1]) } : StandIn.Roots;
					foreach (GameObject go in tops) Dump(go.transform, 0, sb);
					return sb.ToString();
				case "call":
					return Call(Find(w[1]), w[2], w.Skip(3).ToArray());
				case "click":
					StandIn.Click(Find(w[1]));
					return "";
				case "drag":
					StandIn.Drag(Find(w[1]), new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)));
					return "";
				case "key":
					StandIn.HoldKey(Enum.Parse<KeyCode>(w[1], true), w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : StandIn.FrameTime);
					return "";
				default:
					return "unknown command: " + w[0] + "\n";
			}
		}
		catch (Exception e)
		{
			return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e) + "\n";
		}
	}

	// A path is names joined by '/' from a root object; inactive objects count, objects being destroyed don't.
	// "name#N" is the N-th (from 0) child of that name, e.g. "GameScene/itemListDlg/content/Item Block#1".
	public static GameObject Find(string path)
	{
		string[] names = path.Split('/');
		GameObject go = StandIn.Roots.FirstOrDefault(r => r.name == names[0]);
		for (int i = 1; go != null && i < names.Length; i++)
		{
			string[] part = names[i].Split('#');
			int index = part.Length > 1 ? int.Parse(part[1]) : 0;
			go = go.transform.Cast<Transform>().Select(c => c.gameObject)
				.Where(c => c.name == part[0] && !StandIn.IsDestroying(c)).Skip(index).FirstOrDefault();
		}
		if (go == null) throw new ArgumentException("no object at " + path);
		return go;
	}

	// What a wired button does: selects the object, then calls the method on the first component that has it,
	// on the object or, for a block inside a dialog, on the nearest parent that has it.
	static string Call(GameObject go, string method, string[] args)
	{
		StandIn.Select(go);
		for (Transform t = go.transform; t != null; t = t.parent)
		foreach (Component c in t.gameObject.GetComponents<Component>())
		{
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != method || ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) continue;
				object[] values = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
				object result = m.Invoke(c, values);
				return m.ReturnType == typeof(void) ? "" : "=> " + result + "\n";
			}
		}
		throw new ArgumentException("no component of " + go.name + " has " + method + " for " + args.Length + " argument(s)");
	}

	static object Convert(string s, Type t)
	{
		if (t.IsEnum) return int.TryParse(s, out int n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
		if (t == typeof(string)) return s;
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static void Dump(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf) return;
		sb.Append(new string(' ', depth * 2)).Append(t.name);
		var comps = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
		if (comps.Count > 0) sb.Append(" [").Append(string.Join(", ", comps)).Append(']');
		Text text = t.gameObject.GetComponents<Component>().OfType<Text>().FirstOrDefault();
		TextMesh mesh = t.gameObject.GetComponents<Component>().OfType<TextMesh>().FirstOrDefault();
		string s = text != null ? text.text : mesh != null ? mesh.text : null;
		if (!string.IsNullOrEmpty(s)) sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
		sb.Append('\n');
		foreach (Transform c in t) Dump(c, depth + 1, sb);
	}
}
