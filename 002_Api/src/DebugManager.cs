using UnityEngine;

/// <summary>
/// Trace log that is written only in the editor or when a debug login is active.
/// </summary>
public static class DebugManager
{
	public static void Log(string message)
	{
		if (ConfigManager.isLoggedInDebug || Application.platform == RuntimePlatform.WindowsEditor) {
			Debug.Log(message);
		}
	}
}
