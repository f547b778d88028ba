using UnityEngine;

/// <summary>
/// Time that runs on while the game is paused (Time.timeScale 0), for tweens and slow motion.
/// </summary>
public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
