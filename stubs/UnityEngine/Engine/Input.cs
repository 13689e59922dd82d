// Stand-in for the Unity engine's Input: mouse, touches, keys and buttons as the host sets them.
// The host's setters take effect from the next frame; the per-frame Down flags clear after each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 s_MousePos;
		static readonly bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();

		public static bool simulateMouseWithTouches { get; set; } = true;

		public static Vector3 mousePosition => s_MousePos;

		public static int touchCount => s_Touches.Count;
		public static Touch GetTouch(int index) => index >= 0 && index < s_Touches.Count ? s_Touches[index] : default;

		public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key) || MouseKey(key, s_MouseDown);
		static bool MouseKey(KeyCode key, bool[] state) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 && state[key - KeyCode.Mouse0];

		// Virtual buttons of the default input settings.
		public static bool GetButton(string name) => Button(name, s_Mouse, s_Keys);
		static bool Button(string name, bool[] mouse, HashSet<KeyCode> keys)
		{
			switch (name)
			{
				case "Fire1": return mouse[0] || keys.Contains(KeyCode.LeftControl);
				case "Fire2": return mouse[1] || keys.Contains(KeyCode.LeftAlt);
				case "Fire3": return mouse[2] || keys.Contains(KeyCode.LeftShift);
				case "Jump": return keys.Contains(KeyCode.Space);
				case "Submit": return keys.Contains(KeyCode.Return);
				case "Cancel": return keys.Contains(KeyCode.Escape);
				default: return false;
			}
		}

		// ---- Host side: set the input that the next frame sees. ----
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_Mouse[button] == pressed) return;
			s_Mouse[button] = pressed;
			if (pressed) s_MouseDown[button] = true;
		}
		/// A key pressed and released within the next frame (GetKeyDown true in it).
		public static void PressKey(KeyCode key) { s_KeysDown.Add(key); }

		/// A finger touches the screen (phase Began in the next frame); with simulateMouseWithTouches the first
		/// finger also drives the mouse position and mouse button 0, as on a phone.
		public static void BeginTouch(int fingerId, Vector2 position)
		{
			EndTouchNow(fingerId);
			s_Touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
			SyncMouse();
		}
		public static void MoveTouch(int fingerId, Vector2 position)
		{
			int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
			if (i < 0) { BeginTouch(fingerId, position); return; }
			Touch t = s_Touches[i];
			t.deltaPosition = position - t.position;
			t.position = position;
			if (t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
			s_Touches[i] = t;
			SyncMouse();
		}
		public static void EndTouch(int fingerId)
		{
			int i = s_Touches.FindIndex(t => t.fingerId == fingerId);
			if (i < 0) return;
			Touch t = s_Touches[i];
			t.phase = TouchPhase.Ended;
			t.deltaPosition = Vector2.zero;
			s_Touches[i] = t;
			SyncMouse();
		}
		static void EndTouchNow(int fingerId) => s_Touches.RemoveAll(t => t.fingerId == fingerId);

		static void SyncMouse()
		{
			if (!simulateMouseWithTouches || s_Touches.Count == 0) return;
			Touch first = s_Touches[0];
			s_MousePos = new Vector3(first.position.x, first.position.y, 0f);
			bool anyDown = s_Touches.Exists(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
			SetMouseButton(0, anyDown);
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) { s_MouseDown[i] = false; }
			s_KeysDown.Clear();
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++)
			{
				Touch t = s_Touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				s_Touches[i] = t;
			}
		}

		internal static void Reset()
		{
			for (int i = 0; i < 3; i++) s_Mouse[i] = false;
			s_Keys.Clear();
			s_Touches.Clear();
			s_MousePos = Vector3.zero;
			EndFrame();
		}
	}
}
