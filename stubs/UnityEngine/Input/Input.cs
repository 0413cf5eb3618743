// Stand-in for the game engine's Input: there is no device here, so there is no input unless the start
// program or a test gives some through the Set* calls below. A button or key pressed (or released)
// through them reads as "down" (or "up") during the first frame that asks about it
// (Time.frameCount), and not in later frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		const int PENDING = int.MinValue;
		const int NONE = -1;

		static readonly List<Touch> s_touches = new List<Touch>();
		static readonly bool[] s_mouse_held = new bool[3];
		static readonly int[] s_mouse_down_frame = { NONE, NONE, NONE };
		static readonly int[] s_mouse_up_frame = { NONE, NONE, NONE };
		static readonly HashSet<KeyCode> s_keys_held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_key_down_frame = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> s_key_up_frame = new Dictionary<KeyCode, int>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_mouse_held[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && is_this_frame(ref s_mouse_down_frame[button]); }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && is_this_frame(ref s_mouse_up_frame[button]); }

		public static bool GetKeyDown(KeyCode key) { return is_this_frame(s_key_down_frame, key); }
		public static bool GetKeyUp(KeyCode key) { return is_this_frame(s_key_up_frame, key); }

		// A pending event belongs to the frame that first asks about it.
		static bool is_this_frame(ref int frame)
		{
			if (frame == PENDING) frame = Time.frameCount;
			return frame == Time.frameCount;
		}

		static bool is_this_frame(Dictionary<KeyCode, int> frames, KeyCode key)
		{
			int frame;
			if (!frames.TryGetValue(key, out frame)) return false;
			bool result = is_this_frame(ref frame);
			frames[key] = frame;
			return result;
		}

		// Setters for the start program and tests.
		public static void SetTouches(params Touch[] touches)
		{
			s_touches.Clear();
			if (touches != null) s_touches.AddRange(touches);
		}

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		public static void SetMouseButton(int button, bool held)
		{
			if (s_mouse_held[button] == held) return;
			s_mouse_held[button] = held;
			if (held) s_mouse_down_frame[button] = PENDING;
			else s_mouse_up_frame[button] = PENDING;
		}

		public static void SetKey(KeyCode key, bool held)
		{
			if (held == s_keys_held.Contains(key)) return;
			if (held)
			{
				s_keys_held.Add(key);
				s_key_down_frame[key] = PENDING;
			}
			else
			{
				s_keys_held.Remove(key);
				s_key_up_frame[key] = PENDING;
			}
		}

		// Lets go of every touch, button and key.
	}
}
