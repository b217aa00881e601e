// Stand-in for the Unity 4 engine: keyboard and mouse input, set by the host (or a test) instead of
// a device, and the GUI event of the current pass.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		/// <summary>Axes the host sets directly (e.g. "Mouse X"); Horizontal and Vertical come from the arrows and WASD.</summary>
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);

		public static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
		public static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0); }
		internal static bool AnyKeyDown { get { return down.Count > 0; } }
		internal static KeyCode FirstKeyDown { get { foreach (KeyCode k in down) return k; return KeyCode.None; } }

		public static KeyCode Parse(string name) {
			switch (name.ToLowerInvariant()) {
			case "up": return KeyCode.UpArrow;
			case "down": return KeyCode.DownArrow;
			case "left": return KeyCode.LeftArrow;
			case "right": return KeyCode.RightArrow;
			case "space": return KeyCode.Space;
			case "escape": return KeyCode.Escape;
			case "return": case "enter": return KeyCode.Return;
			}
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return held.Count > 0; } }

		/// <summary>
		/// An axis that is neither in axes nor Horizontal or Vertical gives 0 here, where Unity
		/// throws for an undefined axis; Horizontal and Vertical jump straight to -1, 0 or 1,
		/// without Unity's smoothing.
		/// </summary>
		public static float GetAxis(string axis) {
			float v;
			if (axes.TryGetValue(axis, out v)) return v;
			if (axis == "Horizontal") return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
			if (axis == "Vertical") return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
			return 0;
		}
	}

	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }
	public class Event {
		/// <summary>
		/// Never null here and a Repaint by default, whereas Unity's Event.current is null outside
		/// OnGUI.
		/// </summary>
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
	}
}
