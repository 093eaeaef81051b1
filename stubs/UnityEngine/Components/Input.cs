// Stand-in for UnityEngine's Input, Touch and KeyCode (engine not in the repository): nothing is
// pressed unless a host says so. Host side: SetKey, PressMouseButton, mousePosition, touches, Clear.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Space = 32, A = 97, Q = 113 }

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly Dictionary<object, int> pressedAt = new Dictionary<object, int>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return DownThisFrame(key); }
		public static bool GetMouseButtonDown(int button) { return DownThisFrame(button); }

		/// <summary>Host side: holds or releases a key. GetKeyDown is true during the next frame after
		/// the key goes down.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (!down) held.Remove(key);
			else if (held.Add(key)) pressedAt[key] = Time.frameCount;
		}

		/// <summary>Host side: GetMouseButtonDown(button) is true during the next frame.</summary>
		public static void PressMouseButton(int button) { pressedAt[button] = Time.frameCount; }

		/// <summary>Host side: nothing pressed, no touches, mouse at the origin.</summary>
		public static void Clear()
		{
			held.Clear(); pressedAt.Clear(); touches = new Touch[0]; mousePosition = Vector3.zero;
		}

		static bool DownThisFrame(object key)
		{
			int frame;
			return pressedAt.TryGetValue(key, out frame) && Time.frameCount == frame + 1;
		}
	}
}
