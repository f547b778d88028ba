using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays Unity's part. Sets the data folder, registers the scenes and prefabs, loads
/// scene 0 and runs frames at a fixed delta time until the game quits or the frames run out.
/// Usage: Host [frames] [data folder]
/// </summary>
public static class Program
{
	public const float FrameTime = 1f / 50f;

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		EngineLoop.DataPath = args.Length > 1 ? args[1] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
		Directory.CreateDirectory(EngineLoop.DataPath);
		Boot();
		for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++) {
			EngineLoop.RunFrame(FrameTime);
		}
		Application.Quit();
		return 0;
	}

	/// Registers the scenes and prefabs, and loads scene 0.
	public static void Boot()
	{
		Scenes.Register();
		SceneManager.LoadScene(0);
	}
}
