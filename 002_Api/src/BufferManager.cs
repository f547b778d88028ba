using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene 0's script: once ConfigManager has loaded every config and the save, it marks the game
/// loaded and opens the menu scene, or the match scene when a match scene sent the player here
/// (toGame).
/// </summary>
public class BufferManager : MonoBehaviour
{
	public const string MENU_SCENE = "MainGUI";
	public const string GAME_SCENE = "Main Ingame";

	public static bool loaded;
	public static bool toGame;
	public static bool useVersusCooldown = true;

	void Start()
	{
		StartCoroutine(WaitForConfigs());
	}

	IEnumerator WaitForConfigs()
	{
		while (!ConfigManager.LOADED_ALL) {
			yield return null;
		}
		loaded = true;
		if (toGame) {
			toGame = false;
			SceneManager.LoadScene(GAME_SCENE);
		}
		else {
			SceneManager.LoadScene(MENU_SCENE);
		}
	}
}
