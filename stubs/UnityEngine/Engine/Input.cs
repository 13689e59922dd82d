// Stand-in for the Unity engine's Input: mouse, touches, keys and buttons as the host sets them.
// The host's setters take effect from the next frame; the per-frame Down/Up flags clear after each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 s_MousePos, s_PrevMousePos;
		static readonly bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		static string s_InputString = "";

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static bool touchSupported => true;
		public static bool mousePresent => false;
		public static bool anyKey => s_Keys.Count > 0 || s_Mouse[0] || s_Mouse[1] || s_Mouse[2];
		public static bool anyKeyDown => s_KeysDown.Count > 0 || s_MouseDown[0] || s_MouseDown[1] || s_MouseDown[2];
		public static string inputString => s_InputString;
		public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
		public static Vector2 mouseScrollDelta { get; set; }

		public static Vector3 mousePosition => s_MousePos;
		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_Mouse[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_MouseDown[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_MouseUp[button];

		public static int touchCount => s_Touches.Count;
		public static Touch[] touches => s_Touches.ToArray();
		public static Touch GetTouch(int index) => index >= 0 && index < s_Touches.Count ? s_Touches[index] : default;

		public static bool GetKey(KeyCode key) => s_Keys.Contains(key) || MouseKey(key, s_Mouse);
		public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key) || MouseKey(key, s_MouseDown);
		public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key) || MouseKey(key, s_MouseUp);
		public static bool GetKey(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
		public static bool GetKeyDown(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
		public static bool GetKeyUp(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
		static bool MouseKey(KeyCode key, bool[] state) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 && state[key - KeyCode.Mouse0];

		// Virtual buttons of the default input settings.
		public static bool GetButton(string name) => Button(name, s_Mouse, s_Keys);
		public static bool GetButtonDown(string name) => Button(name, s_MouseDown, s_KeysDown);
		public static bool GetButtonUp(string name) => Button(name, s_MouseUp, s_KeysUp);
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
		public static float GetAxis(string name)
		{
			switch (name)
			{
				case "Horizontal": return (s_Keys.Contains(KeyCode.RightArrow) ? 1f : 0f) - (s_Keys.Contains(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (s_Keys.Contains(KeyCode.UpArrow) ? 1f : 0f) - (s_Keys.Contains(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse X": return (s_MousePos.x - s_PrevMousePos.x) * 0.1f;
				case "Mouse Y": return (s_MousePos.y - s_PrevMousePos.y) * 0.1f;
				case "Mouse ScrollWheel": return mouseScrollDelta.y;
				default: return 0f;
			}
		}
		public static float GetAxisRaw(string name) => GetAxis(name);
		public static void ResetInputAxes() { s_Keys.Clear(); for (int i = 0; i < 3; i++) s_Mouse[i] = false; }

		// ---- Host side: set the input that the next frame sees. ----
		public static void SetMousePosition(Vector3 position) { s_MousePos = position; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_Mouse[button] == pressed) return;
			s_Mouse[button] = pressed;
			if (pressed) s_MouseDown[button] = true; else s_MouseUp[button] = true;
		}
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) { if (s_Keys.Add(key)) s_KeysDown.Add(key); }
			else if (s_Keys.Remove(key)) s_KeysUp.Add(key);
		}
		/// A key pressed and released within the next frame (GetKeyDown and GetKeyUp both true in it).
		public static void PressKey(KeyCode key) { s_KeysDown.Add(key); s_KeysUp.Add(key); }
		public static void SetInputString(string s) { s_InputString = s ?? ""; }

		/// A finger touches the screen (phase Began in the next frame); with simulateMouseWithTouches the first
		/// finger also drives the mouse position and mouse button 0, as on a phone.
		public static void BeginTouch(int fingerId, Vector2 position)
		{
			EndTouchNow(fingerId);
			s_Touches.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.deltaTime });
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
			for (int i = 0; i < 3; i++) { s_MouseDown[i] = false; s_MouseUp[i] = false; }
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_InputString = "";
			s_PrevMousePos = s_MousePos;
			mouseScrollDelta = Vector2.zero;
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
			s_MousePos = s_PrevMousePos = Vector3.zero;
			EndFrame();
		}
	}
}
