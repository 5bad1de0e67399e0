// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	// No device: no keys, buttons or touches until a test sets them.
	public static class Input
	{
		static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static HashSet<int> s_mouseButtons = new HashSet<int>();
		static HashSet<int> s_mouseDown = new HashSet<int>();
		static HashSet<int> s_mouseUp = new HashSet<int>();
		static Dictionary<string, float> s_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; }
		public static bool multiTouchEnabled { get; set; }

		static Input()
		{
			ResetState();
		}

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static bool anyKeyDown
		{
			get { return s_down.Count > 0; }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_up.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return s_mouseButtons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_mouseDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_mouseUp.Contains(button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis that was never set gives 0 here, unlike Unity, which throws an
			// ArgumentException for an axis not set up in the Input Manager.
			return s_axes.TryGetValue(axisName, out value) ? value : 0.0f;
		}

		public static string[] GetJoystickNames()
		{
			// This is always empty here, where Unity lists the names of the connected joysticks.
			return new string[0];
		}

		// For tests: press (true) or release (false) a key; GetKeyDown/GetKeyUp answer for the next frame.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && s_held.Add(key))
				s_down.Add(key);
			else if (!held && s_held.Remove(key))
				s_up.Add(key);
		}

		public static void SetMouseButton(int button, bool held)
		{
			if (held && s_mouseButtons.Add(button))
				s_mouseDown.Add(button);
			else if (!held && s_mouseButtons.Remove(button))
				s_mouseUp.Add(button);
		}

		public static void SetAxis(string axisName, float value)
		{
			s_axes[axisName] = value;
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			s_mouseDown.Clear();
			s_mouseUp.Clear();
		}

		internal static void ResetState()
		{
			s_held.Clear();
			s_down.Clear();
			s_up.Clear();
			s_mouseButtons.Clear();
			s_mouseDown.Clear();
			s_mouseUp.Clear();
			s_axes.Clear();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			multiTouchEnabled = false;
		}
	}
}
