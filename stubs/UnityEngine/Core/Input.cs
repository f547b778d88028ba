// Stand-in for the Unity engine's Input (not the real engine): there is no device; keys are what the host sent for this frame, touches the fingers the host holds down, and there is no mouse.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static List<KeyCode> queued = new List<KeyCode>();
		static List<KeyCode> down = new List<KeyCode>();
		static List<KeyCode> upNext = new List<KeyCode>();
		static List<KeyCode> up = new List<KeyCode>();
		static readonly List<Touch> touches = new List<Touch>();
		static readonly Gyroscope m_Gyro = new Gyroscope();

		// Keys sent since the last frame are down (and held) during this frame, and up during the next.
		internal static void BeginFrame()
		{
			up = upNext;
			upNext = down;
			down = queued;
			queued = new List<KeyCode>();
		}

		internal static void QueueKey(KeyCode key)
		{
			queued.Add(key);
		}

		internal static void Reset()
		{
			queued = new List<KeyCode>();
			down = new List<KeyCode>();
			upNext = new List<KeyCode>();
			up = new List<KeyCode>();
			touches.Clear();
			m_Gyro.enabled = false;
		}

		internal static void SetTouches(Vector2[] positions)
		{
			touches.Clear();
			foreach (Vector2 position in positions) {
				touches.Add(new Touch { position = position });
			}
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return down.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get; private set; }

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static Gyroscope gyro { get { return m_Gyro; } }
	}
}
