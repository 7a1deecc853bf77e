// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase. The state is set by StandIn's scripted input
// (Click, Drag, HoldKey); "Fire1" is the left mouse button; the arrow keys (and WASD) drive the two axes.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseDown, mouseUp;

		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// No touch is ever reported, and GetTouch returns an empty Touch for any index, where
		/// Unity throws for an index out of range.
		/// </summary>
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => default;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		public static bool GetButton(string buttonName) => buttonName == "Fire1" && mouseHeld;
		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && mouseDown;
		public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && mouseUp;

		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			return 0f;
		}
		/// <summary>
		/// No smoothing: GetAxis jumps straight to -1, 0 or 1 like GetAxisRaw, and an unknown axis
		/// gives 0 where Unity throws.
		/// </summary>
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);

		static float Axis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mouseDown = mouseUp = false;
		}

		internal static void Reset()
		{
			EndFrame();
			held.Clear();
			mouseHeld = false;
			mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323,
	}
}
