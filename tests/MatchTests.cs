using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MatchTests
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	// A player past the tutorials, after a restart.
	static void BootPlayer()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		Save["skippedTutorialGUI"] = Save["skippedTutorial"] = true;
		Save["isFirstTime"] = false;
		foreach (string tut in ConfigManager.CONFIG_TutorialsGUI.Keys) {
			Save["tutorialGUI"][tut] = JsonMapper.ToObject("{\"isDone\":true}");
		}
		ConfigManager.SaveGame();
		World.BootToMenu(folder);
	}

	// Boots to the menu and starts a match as the fight screens do, up to the end of the warm-up.
	static void StartMatch(GameType type, string mapId)
	{
		BootPlayer();
		// The player taps once the loading bar has faded out.
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		GUIManager2.instance.StartGame(type, mapId);
		World.RunUntil(() => GameManager.instance != null && GameManager.instance.char1 != null, 3000);
		World.RunUntil(() => GameManager.isGameStarted, 3000);
	}

	[Fact]
	public void MatchStartsWithBothFightersAfterTheWarmUp()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		Assert.Equal(ConfigManager.DATA_GAMESAVE["character"].ToString(), gm.char0.name);
		Assert.Equal(gm.char1, gm.char0.bcEnemy);
		Assert.True(gm.charCtrl.enabled);
		Assert.True(gm.char0.health > 0 && gm.char0.health == gm.char0.maxHealth);
	}

	[Fact]
	public void PlayersSkillShotCostsManaAndHitsTheEnemy()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		World.Run(20);
		float mana = gm.char0.mana, enemyHealth = gm.char1.health;
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		right.OnButtonDown(3);
		World.Run(5);
		right.OnButtonUp(3);
		World.Run(100);
		Debug.Log("DBGF mana " + mana + " -> " + gm.char0.mana + " hp " + enemyHealth + " -> " + gm.char1.health + " slot " + gm.char0.SelectedSkillSlot + " combo " + gm.txtCombo.text);
		Assert.True(gm.char0.mana < mana);
		Assert.True(gm.char1.health < enemyHealth);
	}
}
