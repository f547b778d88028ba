using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }
	static TutorialManagerGUI Tut { get { return TutorialManagerGUI.instance; } }

	// Restarts the game on a save as the edit leaves it; past the menu's sequential tutorials
	// unless told otherwise.
	static string Reboot(Action edit, bool pastMenuTutorials = true)
	{
		string folder = World.Restart(() => {
			foreach (string tut in new[] { "T1", "T2", "T3" }) {
				Save["tutorialGUI"][tut]["isDone"] = pastMenuTutorials;
			}
			edit();
		});
		// The player taps once the loading bar has faded out.
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		return folder;
	}

	// The fight screen's galaxy button: a first visit lands on the first planet.
	static void OpenGalaxy()
	{
		FromMainMenu.instance.OpenFormFight();
		World.Run(5);
		FormFight.instance.OpenFormGalaxy();
		World.Run(5);
	}

	// The landed planet's first enemy, tapped twice: its pre-fight screen.
	static FormVSGalaxy OpenFirstEnemy()
	{
		Node enemy = FormLanding.nodeListAll.First(n => n.name == "Enemy");
		FormLanding.instance.ClickToNode(enemy);
		FormLanding.instance.ClickToNode(enemy);
		World.Run(5);
		return FormVSGalaxy.instance;
	}

	static void Continue()
	{
		Tut.dialogBox.OnClickContinue();
		World.Run(2);
	}

	// J38: the menu tutorial at first boot, where the template save already owns the tutorial hero.
	[Fact]
	public void FirstBootSkipsTheCubeIntroForTheOwnedHeroAndLeadsToTheGalaxy()
	{
		World.BootToMenu();
		World.Run(5);
		Assert.True(TutorialManagerGUI.isTutDone("T1"));
		Assert.Equal("T2", Tut.currentTutId);
		Assert.Equal(TutorialActionGUI.GotFirstHero, Tut.listeningTutAction);
		Assert.Equal(ConfigManager.CONFIG_CHARACTERS["Goku"]["name"] + " is ready to fight.", Tut.dialogBox.txtDialog.text);

		Continue();
		Assert.Equal(TutorialActionGUI.OpenFightScreen, Tut.listeningTutAction);
		FromMainMenu.instance.OpenFormFight();
		World.Run(5);
		Assert.Equal(TutorialActionGUI.OpenGalaxyScreen, Tut.listeningTutAction);
		FormFight.instance.OpenFormGalaxy();
		World.Run(30);
		Assert.Equal(TutorialActionGUI.SelectFirstStarSystem, Tut.listeningTutAction);
		Assert.False(Tut.inputBlocker.activeSelf);
		AssertNoException();
	}

	// J38: a player without a hero opens the tutorial cube, then the fight tutorial follows.
	[Fact]
	public void AFreshPlayerOpensTheTutorialCubeAndTheFightTutorialFollows()
	{
		Reboot(() => {
			Save["bosses"]["Goku"]["unlocked"] = false;
			Save["teamHeroes"][0] = "Empty";
			Save["character"] = "";
			Save["gacha"]["gacha_tutorial"] = 1;
		}, false);
		Assert.Equal("T1", Tut.currentTutId);
		Assert.Equal(TutorialActionGUI.Intro, Tut.listeningTutAction);
		Continue();
		FromMainMenu.instance.OpenFormCube();
		World.Run(5);
		Assert.Equal(TutorialActionGUI.StartRollingCube, Tut.listeningTutAction);
		FormCube.instance.OpenFormCubeSpin();
		World.Run(5);
		Assert.Equal(TutorialActionGUI.StopRollingCube, Tut.listeningTutAction);
		FormCubeSpin.instance.StopSpin();
		World.Run(50);
		// The stop plays out for 6 seconds behind the input blocker.
		Assert.True(Tut.inputBlocker.activeSelf);
		World.Run(300);
		Assert.False(Tut.inputBlocker.activeSelf);
		Assert.Equal(TutorialActionGUI.DoneFirstCube, Tut.listeningTutAction);
		Continue();
		// The new hero's pop-up is closed, then the back button leaves the cube screen.
		PopUpCongratulation.instance.Close();
		TopBar.instance.BackForm();
		World.Run(5);
		Assert.True(TutorialManagerGUI.isTutDone("T1"));
		Assert.Equal("T2", Tut.currentTutId);
		Assert.Equal(1, ConfigManager.GetOwnedHeroesCount());
		AssertNoException();
	}

	// J38: the home screen starts the one event tutorial the save calls for.
	[Fact]
	public void TheHomeScreenStartsTheEventTutorialTheSaveCallsFor()
	{
		// A galaxy loss and no second skill: the skill tutorial, paused until the team is down.
		Reboot(() => Save["lossesGalaxy"] = 1);
		Assert.Equal("E3", Tut.currentTutId);
		Assert.False(Tut.isOn);
		Assert.Equal(TutorialActionGUI.None, Tut.listeningTutAction);

		// A hero that has the skill already: both skill tutorials are marked done unseen.
		Reboot(() => {
			Save["lossesGalaxy"] = 1;
			Save["bosses"]["Goku"]["unlockSkill"][1] = true;
		});
		Assert.True(string.IsNullOrEmpty(Tut.currentTutId));
		Assert.True(TutorialManagerGUI.isTutDone("E3") && TutorialManagerGUI.isTutDone("E3a"));

		// The second slot open and a second hero owned: the slot tutorial is marked done unseen.
		Reboot(() => {
			Save["teamHeroes"][1] = "Empty";
			Save["bosses"]["Hulk"]["unlocked"] = true;
		});
		Assert.True(string.IsNullOrEmpty(Tut.currentTutId));
		Assert.True(TutorialManagerGUI.isTutDone("E7"));
		AssertNoException();
	}

	// J38: a knocked-out hero on the pre-fight screen starts the potion tutorial, which gives one
	// free revive and one free heal to a player who has none.
	[Fact]
	public void AKnockedOutHeroGetsTheFreePotionsTutorial()
	{
		Reboot(() => {
			Save["inventory"]["potions"]["revive_1"] = 0;
			Save["inventory"]["potions"]["heal_1"] = 0;
		});
		OpenGalaxy();
		Save["teamHealth"][0] = 0;
		FormVSGalaxy vs = OpenFirstEnemy();
		vs.OnClickHeroCard(vs.heroMyTeam[0]);
		Assert.Equal("E4", Tut.currentTutId);
		Assert.Equal(1, ConfigManager.GetInventoryItemQuantity("revive_1"));

		OpenPotions(vs, 1);
		Assert.Equal(TutorialActionGUI.UseRevive, Tut.listeningTutAction);
		vs.OnClickItem(vs.itemGeneral[1].itemChild[0]);
		World.Run(2);
		Assert.Equal(1, ConfigManager.GetInventoryItemQuantity("heal_1"));
		OpenPotions(vs, 0);
		vs.OnClickItem(vs.itemGeneral[0].itemChild[0]);
		World.Run(2);
		Assert.True(TutorialManagerGUI.isTutDone("E4"));
		Assert.Equal(1f, Save["teamHealth"][0].ToFloat());
		Assert.Equal(0, ConfigManager.GetInventoryItemQuantity("revive_1") + ConfigManager.GetInventoryItemQuantity("heal_1"));
		AssertNoException();
	}

	// J10, J38: a player with just the gold and rep the config asks for a first upgrade is led
	// through it by the upgrade tutorial, and the upgrade takes that gold and rep.
	[Fact]
	public void TheUpgradeTutorialLeadsAPlayerWithJustTheCostThroughTheUpgradeThatTakesIt()
	{
		int gold = 0, rep = 0;
		Reboot(() => {
			Save["bosses"]["Hulk"]["unlocked"] = true;
			gold = ConfigManager.CONFIG_Game["upgradePriceBase"].ToInt();
			rep = Mathf.RoundToInt(gold * ConfigManager.CONFIG_Game["upgradeRepPerGold"].ToFloat());
			Save["gold"] = gold;
			Save["rep"] = rep;
		});
		FromMainMenu.instance.OpenFormHero();
		World.Run(10);
		FormHero.instance.ShowHeroActive(FormHero.instance.cardHero.First(c => c.idHero == "Hulk"));
		FormHero.instance.OpenFormPowerUp();
		World.Run(10);
		Assert.Equal("E3a", Tut.currentTutId);
		Assert.Equal(TutorialActionGUI.SelectUpgradeSpell, Tut.listeningTutAction);

		// The row of the stat that unlocks the second skill, which the tutorial points at.
		string stat = ConfigManager.CONFIG_CHARACTERS["Hulk"]["skill_2"]["unlock"].GetKeyByIndex(0);
		FormUpdate form = FormUpdate.instance;
		form.OpenPopUpUpgradeIndex(form.indexUpdate.First(row => row.nameKey == stat));
		Assert.Equal(TutorialActionGUI.StartUpgrading, Tut.listeningTutAction);
		Assert.True(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		form.popUpUpgradeIndex.ClosePopUp();
		Assert.Equal(0, Save["gold"].ToInt());
		Assert.Equal(0, Save["rep"].ToInt());
		Assert.True(Save["upgrading"]["Hulk"].ContainsKey(stat));
		AssertNoException();
	}

	// J38: a call to finish another tutorial than the one on screen is ignored; finishing the
	// last configured one completes the menu tutorials: achievement, rate-us pop-up, game event.
	[Fact]
	public void FinishingTheLastMenuTutorialCompletesThemAll()
	{
		Reboot(() => {
			Save["bosses"]["Hulk"]["unlocked"] = true;
			Save["teamHeroes"][1] = "Empty";
		});
		OpenGalaxy();
		Assert.Equal("E8", Tut.currentTutId);
		TutorialManagerGUI.FinishTutorial("E3");
		Assert.False(TutorialManagerGUI.isTutDone("E3"));

		for (int i = 0; i < 3; i++) {
			Continue();
		}
		Assert.True(TutorialManagerGUI.isTutDone("E8"));
		Assert.True(Save["doneTutorialGUI"].ToBool());
		Assert.Equal(100, Save["achievements"]["achievementTutorialFinish0"]["progress"].ToInt());
		Assert.True(PopUpRateUs.instance.gameObject.activeSelf);
		Assert.True(Save["events"]["ftx2"]["end"].ToLong() > System.DateTime.Now.Ticks);
		AssertNoException();
	}

	// J39: the landing screen's map editor, run as the Unity editor runs it on a change in the
	// inspector: it gives the target map the origin map's node parts and redraws its lines.
	[Fact]
	public void TheMapEditorRebuildsATargetMapFromItsOrigin()
	{
		// The landing screen open, as the designer has it in the editor.
		Reboot(() => { });
		OpenGalaxy();
		Transform maps = FormLanding.instance.mapFatherObj.transform;
		PlanetMap origin = ConfigManager.InitMap("0_0");
		PlanetMap target = ConfigManager.InitMap("1_0");
		foreach (PlanetMap map in new[] { origin, target }) {
			map.transform.SetParent(maps, false);
			map.gameObject.SetActive(true);
		}
		Transform lineParent = target.transform.Find("LineParent");
		LineNode[] oldLines = lineParent.GetComponentsInChildren<LineNode>();
		Transform originBossInfo = origin.transform.Find("NodeParent/Boss/Info");

		OnValidateFormLanding editor = UnityEngine.Object.FindObjectOfType<OnValidateFormLanding>();
		editor.nameOrigin.text = origin.name;
		editor.nameTarget.text = target.name;
		editor.isOpen = true;
		typeof(OnValidateFormLanding).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(editor, null);

		Assert.True(editor.imageActive.gameObject.activeSelf);
		Assert.All(oldLines, l => Assert.Equal(editor.guiManager2, l.transform.parent));
		LineNode[] lines = lineParent.GetComponentsInChildren<LineNode>();
		Assert.Equal(5, lines.Length);
		Node boss = target.transform.Find("NodeParent/Boss").GetComponent<Node>();
		Assert.Equal(2, boss.lineNodeBehind.Count);
		Assert.Equal(boss.transform, originBossInfo.parent);
		Assert.Same(originBossInfo.Find("Basic/Name").GetComponent<UnityEngine.UI.Text>(), boss.objNode.textName);
		AssertNoException();
	}

	// A player past the menu tutorials, as the edit leaves the save, fights the first enemy of
	// the first planet; runs up to the match's start.
	static GameManager StartFight(Action edit)
	{
		Reboot(edit);
		OpenGalaxy();
		OpenFirstEnemy().OnClickFight();
		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);
		return GameManager.instance;
	}

	// J37: a player's first fight runs the battle tutorial: the control choice, steps finished by
	// the player's own moves, and the done flag in the save.
	[Fact]
	public void TheFirstFightRunsTheBattleTutorialFromTheControlChoiceToItsEnd()
	{
		GameManager gm = StartFight(() => { });
		TutorialManager tm = TutorialManager.instance;
		Assert.Equal("Level1", tm.currentTutId);
		Assert.False(gm.char0.canDie || gm.char1.canDie);
		gm.dialogBox.OnClickContinue();
		Assert.Equal(TutorialAction.SelectControl, tm.listeningTutAction);
		Assert.True(tm.twnControlSelector.gameObject.activeSelf);

		tm.OnSelectControl(true);
		World.Run(100);
		Assert.True(Save["settings"]["isAnalog"].ToBool());
		Assert.True(gm.charCtrl.isAnalog);
		Assert.False(tm.twnControlSelector.gameObject.activeSelf);
		Assert.Equal(TutorialAction.MoveForward, tm.listeningTutAction);

		// Only the move the step asks for counts.
		gm.OnClickSkillSlot0();
		Assert.Equal(TutorialAction.MoveForward, tm.listeningTutAction);
		gm.charCtrl.MoveBy(3.5f);
		Assert.Equal(TutorialAction.AttackMelee, tm.listeningTutAction);
		// The fighter dashes up to the enemy and strikes; the step ends a second later.
		gm.charCtrl.Melee();
		World.RunUntil(() => tm.listeningTutAction == TutorialAction.SelectSkill1, 200);
		gm.OnClickSkillSlot0();
		Assert.Equal(TutorialAction.FireSkill1Quick, tm.listeningTutAction);
		gm.charCtrl.StartSkill(0);
		World.Run(2);
		gm.charCtrl.ReleaseSkill();
		World.Run(50);
		Assert.Equal("Now defeat the enemy!", gm.dialogBox.txtDialog.text);
		gm.dialogBox.OnClickContinue();
		Assert.True(TutorialManager.isTutDone("Level1"));
		Assert.True(Save["doneTutorial"].ToBool());
		Assert.True(gm.char0.canDie);
		Assert.False(GameManager.isTutorial);
		AssertNoException();
	}

	// J40: the debug tools: a login needs a known id and its password, the match's debug panel
	// changes the next fight, and its keys answer only a logged-in tester.
	[Fact]
	public void DebugToolsRefuseAWrongLoginAndTheMatchPanelChangesTheNextFight()
	{
		GameManager gm = StartFight(() => Save["tutorial"]["Level1"]["isDone"] = true);
		Assert.Equal(-1, ConfigManager.DebugLogin("Tester", "wrong"));
		Assert.Equal(-1, ConfigManager.DebugLogin("Nobody", ""));
		Assert.Equal(-1, ConfigManager.debugLoginId);
		Save["debugLogin"] = -1;
		ConfigManager.RefreshLoginDebug();
		Assert.False(gm.debugContainer.activeSelf || gm.fpsDisplay.gameObject.activeSelf);

		// Without a login the keys do nothing: F3 would knock the enemy out, F2 slow the game.
		EngineLoop.SendKey(KeyCode.F3);
		EngineLoop.SendKey(KeyCode.F2);
		World.Run(2);
		Assert.True(gm.char1.health > 0);
		Assert.NotEqual(0.1f, Time.timeScale);

		gm.OnDebugClicked();
		Assert.Equal("DEBUG: ON", gm.btnDebugText.text);
		Assert.True(gm.aiDebugger.gameObject.activeSelf);
		string enemy = GameManager.char1stats.heroId;
		gm.OnDebugSelectEnemy(0);
		Assert.Equal(enemy, GameManager.char1stats.heroId);
		gm.OnDebugSelectEnemy(3);
		Assert.Equal(ConfigManager.baseHeroIds[2], GameManager.char1stats.heroId);
		gm.OnDebugSelectAI(4);
		Assert.Equal(4, gm.aiCtrl.aiLevel);
		gm.OnDebugUnlockAll();
		Assert.Equal(Save["bosses"].Count, ConfigManager.GetTotalHeroesUnlocked());

		// The frame counter shows the frames per second of the last half second.
		gm.fpsDisplay.gameObject.SetActive(true);
		World.Run(30);
		Assert.Equal("FPS - 50", gm.fpsDisplay.txt.text);
		AssertNoException();
	}

	// J40: resetting everything starts the next boot from the template save.
	[Fact]
	public void ResetAllMakesTheNextBootAFirstOne()
	{
		string folder = Reboot(() => Save["gold"] = 5);
		ConfigManager.ResetAll();
		World.BootToMenu(folder);
		Assert.Equal(ConfigManager.LoadConfig("GameSave")["gold"].ToInt(), Save["gold"].ToInt());
		Assert.False(TutorialManagerGUI.isTutDone("T2"));
		AssertNoException();
	}

	static void OpenPotions(FormVSGalaxy vs, int group)
	{
		vs.itemGeneral[group].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		vs.OnToggleItemGeneral(group);
		World.Run(2);
	}
}
