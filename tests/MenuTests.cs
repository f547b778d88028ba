/*
 * Exercises the menu scene end to end through the World test harness: saving and reloading the
 * game data in a folder, what the menu shows once the loading bar is gone, pop-ups stacking and
 * closing on Escape, and switching forms and back. Each test boots first and advances the game by
 * frames with World.Run. It then checks state held in static managers such as
 * ConfigManager.DATA_GAMESAVE and GUIManager2.
 */
using System.IO;
using LitJson;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void FirstBootCreatesTheSaveAndASecondBootReloadsIt()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		Assert.True(BufferManager.loaded);
		// Current gold plus 250 is written to the save; the second boot must read this same value
		// back from the file.
		int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt() + 250;
		ConfigManager.DATA_GAMESAVE["gold"] = gold;
		// A tired hero; the game was left ten minutes ago.
		ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["stamina"] = 0.5;
		ConfigManager.DATA_GAMESAVE["lastGameRunningTime"] = System.DateTime.Now.AddMinutes(-10).Ticks;
		ConfigManager.SaveGame();
		Assert.True(File.Exists(Path.Combine(folder, "playerprefs.json")));

		World.BootToMenu(folder);
		Assert.Equal(gold, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
		// The start gives the stamina of those ten minutes (a hundredth per minutesPerStamina) once,
		// though the focus comes as well.
		float stamina = ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["stamina"].ToFloat();
		// With minutesPerStamina of 2, the bound is 0.5 + 0.01 * 10 / 2 = 0.55. The stored time is
		// a little more than ten minutes ago by now, so the regain passes this strict check.
		Assert.True(stamina > 0.5f + 0.01f * 10 / ConfigManager.CONFIG_Game["minutesPerStamina"].ToFloat());
		EngineLoop.SendFocus(true);
		// Stamina is unchanged after the focus event, so the offline regain was not added a second
		// time.
		Assert.Equal(stamina, ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["stamina"].ToFloat());
	}

	[Fact]
	public void MenuSceneBuildsTheEmblemCatalogueAndShowsTheRootAfterTheBar()
	{
		World.Boot();
		World.RunUntil(() => GUIManager2.instance != null);
		// Before the menu scene is reached, the root container stays hidden.
		Assert.False(GUIManager2.instance.rootContainer.activeSelf);
		World.BootToMenu();
		Assert.False(SceneLoadingBar.isShown);
		Assert.Equal(ConfigManager.CONFIG_Equips["emblem"].Count, GUIManager2.instance.listEmblemBase.Length);
		Assert.Equal(GUIManager2.formCurrent, FromMainMenu.instance);
	}

	[Fact]
	public void PopUpsStackOverTheMenuAndEscapeClosesTheTopOne()
	{
		World.BootToMenu();
		FromMainMenu.instance.OpenPopUpInventory();
		World.Run(2);
		Assert.Single(GUIManager2.instance.popUpStack);
		PopUpBase2 top = GUIManager2.instance.popUpStack[0];
		Assert.True(top.gameObject.activeSelf);

		EngineLoop.SendKey(KeyCode.Escape);
		// The close after Escape takes up to twenty frames to empty the stack and deactivate the
		// pop-up.
		World.Run(20);
		Assert.Empty(GUIManager2.instance.popUpStack);
		Assert.False(top.gameObject.activeSelf);
	}

	[Fact]
	public void ChangingFormAndGoingBackReturnsToTheMainMenu()
	{
		World.BootToMenu();
		FromMainMenu.instance.OpenFormHero();
		World.Run(20);
		Assert.Equal(FormHero.instance, GUIManager2.formCurrent);
		Assert.False(FromMainMenu.instance.gameObject.activeSelf);

		GUIManager2.formCurrent.BackForm();
		World.Run(20);
		Assert.Equal(FromMainMenu.instance, GUIManager2.formCurrent);
		Assert.True(FromMainMenu.instance.gameObject.activeSelf);
	}
}
