// Stand-in for the Unity engine's Application and Screen (not the real engine): a Linux player with no device; Quit tells the host to stop; the screen is what the host set.
using System.Reflection;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static bool isEditor { get { return false; } }

		/// The host's data folder (EngineLoop.DataPath).
		public static string persistentDataPath { get { return EngineLoop.DataPath; } }

		/// The project's bundle version: the game assembly's version (Game.csproj), "1.0" as Unity's default when unset.
		public static string version {
			get {
				System.Version v = typeof(Application).Assembly.GetName().Version;
				return v.Build > 0 ? v.ToString(3) : v.ToString(2);
			}
		}

		/// Unity's default identifier: com.DefaultCompany.<product name>.
		public static string identifier { get { return "com.DefaultCompany." + typeof(Application).Assembly.GetName().Name; } }

		[System.Obsolete("bundleIdentifier is deprecated. Use identifier instead.")]
		public static string bundleIdentifier { get { return identifier; } }

		/// Kept for the game to read back; frames are paced by the host.
		public static int targetFrameRate { get; set; } = -1;

		/// No browser or store here: the address is written to the console.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.RequestQuit();
		}
	}

	public static class Screen
	{
		const int DefaultWidth = 1280, DefaultHeight = 720;

		public static int width { get; private set; } = DefaultWidth;
		public static int height { get; private set; } = DefaultHeight;
		public static bool fullScreen { get; set; } = true;

		/// The display's mode: the size the player runs at here.
		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(DefaultWidth, DefaultHeight, true);
		}
	}
}
