// Stand-in for UnityEngine (Unity is not rebuilt here): input that the host feeds before each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, RightControl, LeftAlt,
		UpArrow, DownArrow, LeftArrow, RightArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> fedAxes = new Dictionary<string, float>();
		static readonly List<KeyValuePair<string, KeyValuePair<KeyCode, KeyCode>>> keyAxes = new List<KeyValuePair<string, KeyValuePair<KeyCode, KeyCode>>>();
		static readonly Dictionary<int, float> fedJoystickAxes = new Dictionary<int, float>();
		static readonly List<KeyValuePair<string, int>> joystickAxes = new List<KeyValuePair<string, int>>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>(), axesBefore = new Dictionary<string, float>();
		static string[] joysticks = new string[0];

		// ---- what the host feeds; it takes effect at the next frame ----
		public static void SetKey(KeyCode key, bool down) { if (down) fedKeys.Add(key); else fedKeys.Remove(key); }
		public static void SetAxis(string axisName, float value) { fedAxes[axisName] = value; }
		/// <summary>An axis that two keys drive, as the project's input settings bind them (negative key -1, positive +1);
		/// an axis bound more than once takes the strongest binding.</summary>
		public static void BindAxis(string axisName, KeyCode negative, KeyCode positive) { keyAxes.Add(new KeyValuePair<string, KeyValuePair<KeyCode, KeyCode>>(axisName, new KeyValuePair<KeyCode, KeyCode>(negative, positive))); }
		/// <summary>A joystick axis (1 the X axis, 2 the Y axis, 3 the 3rd axis ...), up and right positive.</summary>
		public static void SetJoystickAxis(int axis, float value) { fedJoystickAxes[axis] = value; }
		/// <summary>An axis that a joystick axis drives, as the project's input settings bind it; it takes the strongest binding too.</summary>
		public static void BindAxis(string axisName, int joystickAxis) { joystickAxes.Add(new KeyValuePair<string, int>(axisName, joystickAxis)); }
		public static void SetJoystickNames(params string[] names) { joysticks = names; }
		public static void ReleaseAll() { fedKeys.Clear(); fedAxes.Clear(); fedJoystickAxes.Clear(); }

		internal static void NewFrame()
		{
			heldBefore = held;
			held = new HashSet<KeyCode>(fedKeys);
			axesBefore = axes;
			axes = new Dictionary<string, float>(fedAxes);
			foreach (var bound in keyAxes)
				Bind(bound.Key, (held.Contains(bound.Value.Value) ? 1f : 0f) - (held.Contains(bound.Value.Key) ? 1f : 0f));
			foreach (var bound in joystickAxes)
				Bind(bound.Key, fedJoystickAxes.TryGetValue(bound.Value, out float fed) ? fed : 0f);
		}

		// An axis bound more than once takes the strongest binding.
		static void Bind(string axisName, float v)
		{
			if (!axes.TryGetValue(axisName, out float before) || Mathf.Abs(v) > Mathf.Abs(before)) axes[axisName] = v;
		}

		internal static void Reset() { ReleaseAll(); keyAxes.Clear(); joystickAxes.Clear(); held.Clear(); heldBefore.Clear(); axes.Clear(); joysticks = new string[0]; mousePosition = Vector3.zero; }

		// ---- what scripts read ----
		public static Vector3 mousePosition { get; set; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
		public static bool GetButtonDown(string buttonName) { return GetButton(buttonName) && !(axesBefore.TryGetValue(buttonName, out float v) && v != 0f); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return held.Any(k => !heldBefore.Contains(k)); } }
		public static string[] GetJoystickNames() { return joysticks; }
	}
}
