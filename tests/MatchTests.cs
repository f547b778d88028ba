using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MatchTests
{
	// Boots to the menu and starts a match as the fight screens do, up to the end of the warm-up.
	static void StartMatch(GameType type, string mapId)
	{
		World.BootToMenu();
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
}
