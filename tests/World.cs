using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: a clean PlayerPrefs folder, every object destroyed, time reset,
/// and the game's static state as a new process has it.
/// </summary>
public static class World
{
	static bool registered;

	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// Starts the game as the host does, on the given data folder (a new one when null).
	public static void Boot(string dataFolder = null)
	{
		EngineLoop.Reset();
		ResetStatics();
		EngineLoop.DataPath = dataFolder ?? NewDataFolder();
		if (!registered) {
			Scenes.Register();
			registered = true;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	/// Boots and runs until the menu shows its root (the loading bar hidden).
	public static void BootToMenu(string dataFolder = null)
	{
		Boot(dataFolder);
		RunUntil(() => GUIManager2.instance != null && GUIManager2.instance.rootContainer.activeSelf);
	}

	/// A returning player: boots on a new data folder, lets the edit change the save, saves and
	/// boots again on that folder.
	public static string Restart(Action edit)
	{
		string folder = NewDataFolder();
		BootToMenu(folder);
		edit();
		ConfigManager.SaveGame();
		BootToMenu(folder);
		return folder;
	}

	/// In the save: every tutorial of the menu and the match is behind the player, who owns the
	/// tutorial hero.
	public static void SkipTutorials()
	{
		GiveTutorialHero();
		JsonData save = ConfigManager.DATA_GAMESAVE;
		save["skippedTutorialGUI"] = save["skippedTutorial"] = true;
		foreach (string tut in ConfigManager.CONFIG_TutorialsGUI.Keys) {
			save["tutorialGUI"][tut] = JsonMapper.ToObject("{\"isDone\":true}");
		}
	}

	/// In the save: the tutorial hero owned and in the team, its cube opened, as the intro
	/// tutorial leaves a new player.
	public static void GiveTutorialHero()
	{
		ConfigManager.UnlockHero(ConfigManager.CONFIG_Game["tutorialHero"].ToString());
		ConfigManager.DATA_GAMESAVE["gacha"]["gacha_tutorial"] = 0;
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++) {
			EngineLoop.RunFrame(Program.FrameTime);
		}
	}

	/// Runs frames until the condition holds; fails after the limit.
	public static void RunUntil(Func<bool> done, int limit = 2000)
	{
		for (int i = 0; i < limit && !done(); i++) {
			EngineLoop.RunFrame(Program.FrameTime);
		}
		Assert.True(done(), "condition not reached in " + limit + " frames");
	}

	// The game's statics back to what a new process starts with: each value as first read,
	// before any game code ran, with its collections copied anew.
	static List<KeyValuePair<FieldInfo, object>> initialStatics;

	static void ResetStatics()
	{
		if (initialStatics == null) {
			initialStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(ConfigManager).Assembly.GetTypes()) {
				if (t.IsGenericTypeDefinition || t.Namespace != null && !t.Namespace.StartsWith("EvneLin")) {
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!f.IsLiteral && !f.IsInitOnly) {
						initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
					}
				}
			}
		}
		foreach (var kv in initialStatics) {
			object value = kv.Value;
			if (value is Array) {
				value = ((Array)value).Clone();
			} else if (value is ICollection && value.GetType().IsGenericType) {
				value = Activator.CreateInstance(value.GetType(), value);
			}
			kv.Key.SetValue(null, value);
		}
	}
}

/// <summary>
/// A test class whose tests can check that the game logged no exception: the engine logs them on
/// the error stream, as Unity's console shows them.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly TextWriter stderr = Console.Error;
	readonly StringWriter errors = new StringWriter();

	protected GameTest()
	{
		Console.SetError(errors);
	}

	protected void AssertNoException()
	{
		Assert.DoesNotContain("Exception:", errors.ToString());
	}

	public void Dispose()
	{
		Console.SetError(stderr);
		stderr.Write(errors.ToString());
	}
}
