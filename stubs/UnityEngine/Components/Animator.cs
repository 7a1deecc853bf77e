// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController, AnimatorOverrideController
// and AnimationClip. Nothing is animated: the current state is a 1 s clip whose normalizedTime runs from when the
// controller was set or the animator enabled.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController() { }
		public RuntimeAnimatorController(string name) { this.name = name; }
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController;

		public AnimationClip this[string name]
		{
			get { overrides.TryGetValue(name, out AnimationClip c); return c; }
			set { overrides[name] = value; }
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1f;

		public AnimationClip() { }
		public AnimationClip(string name) { this.name = name; }
	}

	public struct AnimatorStateInfo
	{
		public float length;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController controller;
		float startTime = -1f;
		bool bWasEnabled = true;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => controller;
			set { controller = value; startTime = Time.time; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// (re)start the clock on first use and after being switched back on
			if (startTime < 0f || (enabled && !bWasEnabled)) startTime = Time.time;
			bWasEnabled = enabled;
			const float length = 1f;
			return new AnimatorStateInfo { length = length, normalizedTime = (Time.time - startTime) / length };
		}
	}
}
