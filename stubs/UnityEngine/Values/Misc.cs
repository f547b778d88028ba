// Stand-in for small Unity engine value types (not the real engine): LayerMask, KeyCode, Space, Touch, Resolution, Gyroscope, SystemInfo.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		[SerializeField]
		int m_Mask;

		// Unity's built-in layers, then the game's own layers from 8 on, as its project settings would list them.
		static readonly string[] layerNames = {
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Character", "Char0", "Char1", "Targ0", "Targ1", "Wall", "Lighted"
		};

		public int value {
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layerNames, layerName);
		}

	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
	}

	/// The device has no gyroscope here: attitude stays at rest.
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
	}

	public static class SystemInfo
	{
		/// No device sensors on this machine.
		public static bool supportsGyroscope { get { return false; } }
	}
}
