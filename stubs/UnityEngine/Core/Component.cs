// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines live in StandIn).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;

		public Component() { owner = StandIn.constructing; }

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();

		// Own components first, then active children depth-first; a placeholder invents nothing here.
		public T GetComponentInChildren<T>()
		{
			T[] own = owner.GetComponents<T>();
			if (own.Length > 0) return own[0];
			foreach (Transform child in transform.children)
			{
				if (!child.gameObject.activeSelf) continue;
				T found = child.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled { get => enabledFlag; set => enabledFlag = value; }
		public bool isActiveAndEnabled => enabledFlag && owner.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => StandIn.StopCoroutines(this, routine, null);
		public void StopCoroutine(Coroutine routine) { if (routine != null) StandIn.StopCoroutines(this, null, routine); }
		public void StopAllCoroutines() => StandIn.StopCoroutines(this, null, null);

		public static void print(object message) => Console.WriteLine(message);
	}

	// A running coroutine (the handle StartCoroutine returns).
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float waitUntil;
		internal object waitFor;
	}

	public class YieldInstruction { }

	// Resumes the coroutine once this many seconds of game time have passed.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
