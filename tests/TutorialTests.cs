using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }
	static TutorialManagerGUI Tut { get { return TutorialManagerGUI.instance; } }
	static JsonData Terra2 { get { return Save["galaxy"]["TERRA"]["planets"]["TERRA II"]; } }

	// J38: a dialog the player is shown names no hero the player does not own.
	static void AssertNamesNoHeroNotOwned(DialogBox dialog)
	{
		foreach (string id in ConfigManager.baseHeroIds) {
			bool named = dialog.gameObject.activeInHierarchy && dialog.txtDialog.text.Contains(ConfigManager.CONFIG_CHARACTERS[id]["name"].ToString());
			Assert.False(named && !Save["bosses"][id]["unlocked"].ToBool(), "\"" + dialog.txtDialog.text + "\" names a hero the player does not own");
		}
	}

	// A tap on the dialog's box: only while it is shown and takes taps.
	static void TapDialog(DialogBox dialog)
	{
		AssertNamesNoHeroNotOwned(dialog);
		Assert.True(dialog.gameObject.activeInHierarchy && dialog.cgDialog.interactable && dialog.cgDialog.blocksRaycasts,
			"the dialog \"" + dialog.txtDialog.text + "\" takes no tap");
		dialog.cgDialog.GetComponent<Button>().onClick.Invoke();
		World.Run(2);
	}

	// A tap on a shown control (its button's handler); in the menu once neither the menu nor its
	// tutorial blocks input.
	static void Tap(GameObject control, Action handler, int frames = 5)
	{
		Assert.True(control.activeInHierarchy, control.name + " is not shown");
		if (Tut != null) {
			World.RunUntil(() => !Tut.inputBlocker.activeInHierarchy && !GUIManager2.instance.isInputBlocked, 500);
			AssertNamesNoHeroNotOwned(Tut.dialogBox);
		}
		handler();
		World.Run(frames);
	}

	static Node MapNode(string name)
	{
		return FormLanding.nodeListAll.First(n => n.name == name);
	}

	// The player's fighter on analog controls, striking and shooting until the enemy is down;
	// then the score board's button back to the menu.
	static void KnockOut(GameManager gm)
	{
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		for (int i = 0; i < 800 && !gm.char1.isDead && !gm.char0.isDead; i++) {
			int button = i % 3 == 0 ? AnalogControlV2Right.SCATTER : AnalogControlV2Right.MELEE;
			right.OnButtonDown(button);
			World.Run(5);
			right.OnButtonUp(button);
			World.Run(10);
		}
		Assert.True(gm.char1.isDead, "the enemy stands; the player is " + (gm.char0.isDead ? "down" : "up") + ", the match " + (GameManager.isGameStarted ? "on" : "over"));
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf, 3000);
		Tap(gm.scoreBoard.gameObject, gm.scoreBoard.OnClickContinue);
		World.RunUntil(() => GUIManager2.instance != null && GUIManager2.instance.rootContainer.activeSelf, 3000);
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
	}

	// A new player, from the first boot to the landing on the first planet: the intro tutorial
	// gives a hero from the tutorial cube, the fight tutorial leads to the galaxy.
	static void PlayToTheFirstPlanet()
	{
		World.BootToMenu();
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		Assert.Equal("T1", Tut.currentTutId);
		TapDialog(Tut.dialogBox);
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormCube);
		Tap(FormCube.instance.openButton.gameObject, FormCube.instance.OpenFormCubeSpin);
		Tap(FormCubeSpin.instance.gameObject, FormCubeSpin.instance.StopSpin);
		World.RunUntil(() => PopUpCongratulation.instance.gameObject.activeInHierarchy, 1000);
		Tap(PopUpCongratulation.instance.gameObject, PopUpCongratulation.instance.Close);
		Tap(TopBar.instance.gameObject, TopBar.instance.BackForm);
		Assert.True(TutorialManagerGUI.isTutDone("T1"));
		Assert.Equal(1, ConfigManager.GetOwnedHeroesCount());
		Assert.True(Save["bosses"][Save["teamHeroes"][0].ToString()]["unlocked"].ToBool());

		Assert.Equal("T2", Tut.currentTutId);
		TapDialog(Tut.dialogBox);
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormFight);
		Tap(FormFight.instance.gameObject, FormFight.instance.OpenFormGalaxy);
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		World.RunUntil(() => Tut.dialogBox.cgDialog.interactable, 100);
		TapDialog(Tut.dialogBox);
	}

	// From the landing: the first enemy's fight, where the battle tutorial runs on analog
	// controls up to its end, then the enemy is knocked out; back in the menu the boss
	// tutorial starts.
	static void PlayTheFirstFight()
	{
		Node enemy = MapNode("Enemy");
		Tap(enemy.gameObject, () => FormLanding.instance.ClickToNode(enemy));
		Tap(FormVSGalaxy.instance.fightButton.gameObject, FormVSGalaxy.instance.OnClickFight);
		Assert.True(TutorialManagerGUI.isTutDone("T2"));

		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);
		GameManager gm = GameManager.instance;
		TutorialManager tm = TutorialManager.instance;
		Assert.Equal("Level1", tm.currentTutId);
		Assert.False(gm.char0.canDie || gm.char1.canDie);
		TapDialog(gm.dialogBox);
		Assert.Equal(TutorialAction.SelectControl, tm.listeningTutAction);
		Tap(tm.twnControlSelector.gameObject, () => tm.OnSelectControl(true), 100);
		Assert.True(Save["settings"]["isAnalog"].ToBool());
		gm.charCtrl.MoveBy(1f);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		for (int i = 0; i < 10 && tm.listeningTutAction == TutorialAction.AttackMelee; i++) {
			Tap(right.btnDashMelee, () => { right.OnButtonDown(AnalogControlV2Right.MELEE); right.OnButtonUp(AnalogControlV2Right.MELEE); }, 20);
		}
		// On analog controls the skill is fired from its button; the slot icons are hidden.
		World.RunUntil(() => tm.listeningTutAction == TutorialAction.FireSkill1Quick, 200);
		Assert.False(gm.cg_skillSlots.blocksRaycasts);
		for (int i = 0; i < 10 && tm.listeningTutAction == TutorialAction.FireSkill1Quick; i++) {
			Tap(right.btnScatter, () => right.OnButtonDown(AnalogControlV2Right.SCATTER), 2);
			right.OnButtonUp(AnalogControlV2Right.SCATTER);
			World.Run(20);
		}
		World.RunUntil(() => gm.dialogBox.txtDialog.text == "Now defeat the enemy!", 200);
		TapDialog(gm.dialogBox);
		Assert.True(TutorialManager.isTutDone("Level1"));
		Assert.True(gm.char1.canDie);
		KnockOut(gm);
		Assert.Equal("T3", Tut.currentTutId);
		Assert.Equal(TutorialActionGUI.SelectPlanetBoss, Tut.listeningTutAction);
	}

	// The boss tutorial: the planet boss's screen, its fight won.
	static void PlayTheBossFight()
	{
		Node boss = MapNode("Boss");
		Tap(boss.gameObject, () => FormLanding.instance.ClickToNode(boss));
		Assert.Equal(TutorialActionGUI.WinFirstBoss, Tut.listeningTutAction);
		Tap(FormVSGalaxy.instance.fightButton.gameObject, FormVSGalaxy.instance.OnClickFight);
		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);
		KnockOut(GameManager.instance);
	}

	static string playedFolder;

	// A new player's save played through the intro, fight and boss tutorials (played once,
	// then copied), with the edit, on the next start.
	static void BootPlayed(Action edit = null)
	{
		if (playedFolder == null) {
			PlayToTheFirstPlanet();
			PlayTheFirstFight();
			PlayTheBossFight();
			playedFolder = EngineLoop.DataPath;
		}
		string folder = World.NewDataFolder();
		foreach (string file in Directory.GetFiles(playedFolder)) {
			File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		}
		World.BootToMenu(folder);
		if (edit != null) {
			edit();
			ConfigManager.SaveGame();
			World.BootToMenu(folder);
		}
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
	}

	// J37, J38: a new player's save runs the intro, fight, battle and boss tutorials to their
	// ends by taps alone: each dialog that waits for a tap takes it and names no hero the player
	// does not own, each step is one the game reports on the player's way, and the skill step of
	// the taps scheme is left out on analog.
	[Fact]
	public void ANewPlayerRunsTheTutorialsToTheirEndsByTapsAlone()
	{
		PlayToTheFirstPlanet();
		PlayTheFirstFight();
		PlayTheBossFight();
		foreach (string tut in new[] { "T1", "T2", "T3" }) {
			Assert.True(TutorialManagerGUI.isTutDone(tut));
		}
		Assert.True(Save["doneTutorial"].ToBool());
		Assert.Equal(1, Terra2["bossKills"].ToInt());
		AssertNoException();
	}

	// From the landing screen: the player leaves the planet and picks it again, up to the
	// landing question.
	static void LeaveAndPickThePlanetAgain()
	{
		Tap(FormLanding.instance.gameObject, FormLanding.instance.OpenPopUpLeavePlanet);
		Tap(PopUpLeavePlanet.instance.gameObject, PopUpLeavePlanet.instance.ButtonYes, 20);
		Planet planet = FormGalaxys.instance.planetObj[ConfigManager.CONFIG_GALAXY["TERRA"]["planets"].Count - 1];
		Tap(planet.gameObject, () => FormGalaxys.instance.ClickToPlanet(planet));
		Tap(planet.gameObject, () => FormGalaxys.instance.ClickToPlanet(planet), 20);
		Assert.True(PopUpQuestionLand.instance.gameObject.activeInHierarchy);
	}

	// ... and lands on it, where its enemies are back.
	static void LeaveAndLandAgain()
	{
		LeaveAndPickThePlanetAgain();
		Transform land = PopUpQuestionLand.instance.transform.Find("EditTeam_Done/Tab_QuestionLanding/Button_Land");
		Tap(land.gameObject, PopUpQuestionLand.instance.LandingPlanet, 20);
	}

	// J38: the boss tutorial waits for the planet boss: a plain enemy's screen does not move it.
	[Fact]
	public void TheBossTutorialWaitsForThePlanetBoss()
	{
		PlayToTheFirstPlanet();
		PlayTheFirstFight();
		LeaveAndLandAgain();
		Node enemy = MapNode("Enemy");
		Tap(enemy.gameObject, () => FormLanding.instance.ClickToNode(enemy));
		Assert.Equal(FormVSGalaxy.instance, GUIManager2.formCurrent);
		Assert.False(FormVSGalaxy.instance.enemy.isBoss);
		Assert.Equal("T3", Tut.currentTutId);
		Assert.Equal(TutorialActionGUI.SelectPlanetBoss, Tut.listeningTutAction);
		AssertNoException();
	}

	// In the save: the first quest's reward claimed and no emblem kept, so the home screen
	// starts no tutorial for them.
	static void ClaimQuestAndDropEmblems()
	{
		Save["dailyQuests"]["tutorialQuest1"]["isClaimed"] = true;
		foreach (string emblem in Save["equipped"]["emblems"].Keys.ToArray()) {
			Save["equipped"]["emblems"][emblem] = 0;
		}
	}

	// The fight screen's galaxy button, back to the planet the player is on.
	static void OpenGalaxy()
	{
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormFight);
		Tap(FormFight.instance.gameObject, FormFight.instance.OpenFormGalaxy, 20);
	}

	// J38: the home screen starts the one event tutorial the save calls for.
	[Fact]
	public void TheHomeScreenStartsTheEventTutorialTheSaveCallsFor()
	{
		// A galaxy loss and no second skill: the skill tutorial, paused until the team is down.
		BootPlayed(() => Save["lossesGalaxy"] = 1);
		Assert.Equal("E3", Tut.currentTutId);
		Assert.False(Tut.isOn);
		Assert.Equal(TutorialActionGUI.None, Tut.listeningTutAction);

		// A hero that has the skill already: both skill tutorials are marked done unseen.
		BootPlayed(() => {
			Save["lossesGalaxy"] = 1;
			Save["bosses"][Save["teamHeroes"][0].ToString()]["unlockSkill"][1] = true;
		});
		Assert.True(string.IsNullOrEmpty(Tut.currentTutId));
		Assert.True(TutorialManagerGUI.isTutDone("E3") && TutorialManagerGUI.isTutDone("E3a"));

		// ... and the upgrade tutorial already behind the player: the skill tutorial is marked
		// done too, and the next visit home starts the next one.
		BootPlayed(() => {
			Save["lossesGalaxy"] = 1;
			Save["bosses"][Save["teamHeroes"][0].ToString()]["unlockSkill"][1] = true;
			Save["tutorialGUI"]["E3a"]["isDone"] = true;
		});
		Assert.True(TutorialManagerGUI.isTutDone("E3"));
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormHero);
		Tap(TopBar.instance.gameObject, TopBar.instance.HomeForm);
		Assert.Equal("E5", Tut.currentTutId);

		// The second slot open and a second hero owned: the slot tutorial is marked done unseen.
		BootPlayed(() => {
			ClaimQuestAndDropEmblems();
			Save["teamHeroes"][1] = "Empty";
			Save["bosses"][ConfigManager.baseHeroIds.First(h => !Save["bosses"][h]["unlocked"].ToBool())]["unlocked"] = true;
		});
		Assert.True(string.IsNullOrEmpty(Tut.currentTutId));
		Assert.True(TutorialManagerGUI.isTutDone("E7"));
		AssertNoException();
	}

	// J38: after a lost galaxy fight with the team down, the skill tutorial leads through the
	// hero and upgrade screens to the second skill's needs, a dialog the player taps away.
	[Fact]
	public void TheSkillTutorialShowsTheSecondSkillsNeeds()
	{
		BootPlayed(() => {
			Save["lossesGalaxy"] = 1;
			Save["teamHealth"][0] = 0;
		});
		Assert.Equal(TutorialActionGUI.OpenScreenHero, Tut.listeningTutAction);
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormHero);
		Assert.Equal(TutorialActionGUI.OpenScreenUpgrade, Tut.listeningTutAction);
		Tap(FormHero.instance.buttonUpgrade.gameObject, FormHero.instance.OpenFormPowerUp);
		Assert.Equal(TutorialActionGUI.OpenSkills, Tut.listeningTutAction);
		Tap(FormUpdate.instance.buttonSkills_L.gameObject, () => FormUpdate.instance.EnableSkill(true));
		Assert.Equal(TutorialActionGUI.ShowSkill2Req, Tut.listeningTutAction);
		TapDialog(Tut.dialogBox);
		Assert.True(TutorialManagerGUI.isTutDone("E3"));
		AssertNoException();
	}

	// J38: the first quest's reward tutorial: the quests, then the quest's claim button.
	[Fact]
	public void TheQuestTutorialEndsWithTheFirstQuestsReward()
	{
		BootPlayed();
		Assert.Equal("E5", Tut.currentTutId);
		int gold = Save["gold"].ToInt();
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenPopUpQuest, 20);
		ListDailyQuestItem quest = PopUpAchievements.instance.listDailyQuests.items.Select(i => i.GetComponent<ListDailyQuestItem>())
			.First(q => q.itemData["id"].ToString() == "tutorialQuest1");
		Tap(quest.btnClaim.gameObject, quest.OnClickClaim);
		Assert.True(TutorialManagerGUI.isTutDone("E5"));
		Assert.True(Save["gold"].ToInt() > gold);
		AssertNoException();
	}

	// J38: with one hero and the second team slot open, the slot tutorial gets a second hero
	// from the tutorial cube and ends at home.
	[Fact]
	public void TheSecondSlotTutorialGivesASecondHero()
	{
		BootPlayed(() => {
			ClaimQuestAndDropEmblems();
			Save["teamHeroes"][1] = "Empty";
		});
		Assert.Equal("E7", Tut.currentTutId);
		TapDialog(Tut.dialogBox);
		Tap(FromMainMenu.instance.gameObject, FromMainMenu.instance.OpenFormCube);
		CardCube cube = FormCube.instance.listAllCard.First(c => c.idCube == "gacha_tutorial");
		Tap(cube.gameObject, () => FormCube.instance.ShowInfoCube(cube));
		Tap(FormCube.instance.openButton.gameObject, FormCube.instance.OpenFormCubeSpin);
		Tap(FormCubeSpin.instance.gameObject, FormCubeSpin.instance.StopSpin);
		World.RunUntil(() => PopUpCongratulation.instance.gameObject.activeInHierarchy, 1000);
		Tap(PopUpCongratulation.instance.gameObject, PopUpCongratulation.instance.Close);
		Tap(TopBar.instance.gameObject, TopBar.instance.HomeForm);
		Assert.True(TutorialManagerGUI.isTutDone("E7"));
		Assert.Equal(2, ConfigManager.GetOwnedHeroesCount());
		AssertNoException();
	}

	// J38: a knocked-out hero on the pre-fight screen starts the potion tutorial, which gives one
	// free revive and one free heal to a player who has none.
	[Fact]
	public void AKnockedOutHeroGetsTheFreePotionsTutorial()
	{
		BootPlayed(() => {
			ClaimQuestAndDropEmblems();
			Save["inventory"]["potions"]["revive_1"] = 0;
			Save["inventory"]["potions"]["heal_1"] = 0;
		});
		OpenGalaxy();
		LeaveAndLandAgain();
		// The hero knocked out, as a lost fight leaves it.
		Save["teamHealth"][0] = 0;
		Node enemy = MapNode("Enemy");
		Tap(enemy.gameObject, () => FormLanding.instance.ClickToNode(enemy));
		FormVSGalaxy vs = FormVSGalaxy.instance;
		Tap(vs.heroMyTeam[0].gameObject, () => vs.OnClickHeroCard(vs.heroMyTeam[0]));
		Assert.Equal("E4", Tut.currentTutId);
		Assert.Equal(1, ConfigManager.GetInventoryItemQuantity("revive_1"));

		OpenPotions(vs, 1);
		Assert.Equal(TutorialActionGUI.UseRevive, Tut.listeningTutAction);
		Tap(vs.itemGeneral[1].itemChild[0].gameObject, () => vs.OnClickItem(vs.itemGeneral[1].itemChild[0]), 2);
		Assert.Equal(1, ConfigManager.GetInventoryItemQuantity("heal_1"));
		OpenPotions(vs, 0);
		Tap(vs.itemGeneral[0].itemChild[0].gameObject, () => vs.OnClickItem(vs.itemGeneral[0].itemChild[0]), 2);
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
		BootPlayed(() => {
			ClaimQuestAndDropEmblems();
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

	// J38: with a second hero and the second slot open, the landing question starts the team
	// tutorial; it is the last menu tutorial, and finishing it completes them all: achievement,
	// rate-us pop-up, game event.
	[Fact]
	public void FinishingTheLastMenuTutorialCompletesThemAll()
	{
		string second = null;
		BootPlayed(() => {
			ClaimQuestAndDropEmblems();
			second = ConfigManager.baseHeroIds.First(h => !Save["bosses"][h]["unlocked"].ToBool());
			Save["bosses"][second]["unlocked"] = true;
			Save["teamHeroes"][1] = "Empty";
		});
		OpenGalaxy();
		LeaveAndPickThePlanetAgain();
		Assert.Equal("E8", Tut.currentTutId);
		PopUpQuestionLand land = PopUpQuestionLand.instance;
		Tap(land.heroMyTeam[1].gameObject, () => land.ClickToSlotHero(land.heroMyTeam[1]));
		CardHero card = land.listAllHero.First(c => c.idHero == second);
		Tap(card.gameObject, () => land.ClickToCardHero(card));
		Tap(land.buttonDone.gameObject, land.CloseEditTeam);
		Assert.Equal(second, Save["teamHeroes"][1].ToString());
		Assert.True(TutorialManagerGUI.isTutDone("E8"));
		Assert.True(Save["doneTutorialGUI"].ToBool());
		Assert.Equal(100, Save["achievements"]["achievementTutorialFinish0"]["progress"].ToInt());
		Assert.True(PopUpRateUs.instance.gameObject.activeSelf);
		Assert.True(Save["events"]["ftx2"]["end"].ToLong() > System.DateTime.Now.Ticks);
		AssertNoException();
	}

	// J39: the landing screen's map editor, run as the Unity editor runs it on a change in the
	// inspector, on every map the project holds: alone it redraws the map's lines; from an
	// origin map it also takes the origin's node parts (and, but on a system's first planet,
	// its background).
	[Fact]
	public void TheMapEditorRebuildsEveryMapAloneAndFromAnOrigin()
	{
		// The landing screen open, as the designer has it in the editor.
		World.Restart(World.SkipTutorials);
		OpenGalaxy();
		Transform maps = FormLanding.instance.mapFatherObj.transform;
		OnValidateFormLanding editor = UnityEngine.Object.FindObjectOfType<OnValidateFormLanding>();
		System.Reflection.MethodInfo validate = typeof(OnValidateFormLanding).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		for (int star = 0; star < ConfigManager.CONFIG_GALAXY.Count; star++) {
			for (int planet = 0; planet < ConfigManager.CONFIG_GALAXY[star]["planets"].Count; planet++) {
				string mapId = star + "_" + planet;
				foreach (bool fromOrigin in new[] { false, true }) {
					GameObject target = MapCopy(maps, mapId, mapId);
					GameObject origin = fromOrigin ? MapCopy(maps, mapId, "Origin") : null;
					Transform lineParent = target.transform.Find("LineParent");
					LineNode[] oldLines = lineParent.GetComponentsInChildren<LineNode>();
					Transform originBossInfo = fromOrigin ? origin.transform.Find("NodeParent/Boss/Info") : null;
					Transform originBackground = fromOrigin ? origin.transform.Find("BG") : null;

					editor.nameOrigin.text = fromOrigin ? "Origin" : "";
					editor.nameTarget.text = mapId;
					editor.isOpen = true;
					validate.Invoke(editor, null);

					Assert.True(editor.imageActive.gameObject.activeSelf);
					Assert.All(oldLines, l => Assert.Equal(editor.guiManager2, l.transform.parent));
					GalaxyEnemyNode[] nodes = target.transform.Find("NodeParent").GetComponentsInChildren<GalaxyEnemyNode>();
					Assert.Equal(nodes.Sum(n => n.nextNodes.Length), lineParent.GetComponentsInChildren<LineNode>().Length);
					Node boss = target.transform.Find("NodeParent/Boss").GetComponent<Node>();
					Assert.Equal(nodes.Count(n => n.nextNodes.Any(next => next.name == "Boss")), boss.lineNodeBehind.Count);
					if (fromOrigin) {
						Assert.Equal(boss.transform, originBossInfo.parent);
						Assert.Same(originBossInfo.Find("Basic/Name").GetComponent<Text>(), boss.objNode.textName);
						if (!mapId.Contains("_0")) {
							Assert.Equal(target.transform.GetChild(0), originBackground);
						}
					}
					UnityEngine.Object.Destroy(target);
					if (origin != null) {
						UnityEngine.Object.Destroy(origin);
					}
					World.Run(1);
				}
			}
		}
		AssertNoException();
	}

	// A copy of the map prefab under the landing screen's map container, named as given.
	static GameObject MapCopy(Transform maps, string mapId, string name)
	{
		GameObject map = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/" + mapId));
		map.name = name;
		map.transform.SetParent(maps, false);
		return map;
	}

	// A player past the tutorials fights the first enemy of the first planet; runs up to the
	// match's start.
	static GameManager StartFight()
	{
		World.Restart(World.SkipTutorials);
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		OpenGalaxy();
		Node enemy = MapNode("Enemy");
		Tap(enemy.gameObject, () => FormLanding.instance.ClickToNode(enemy));
		Tap(FormVSGalaxy.instance.fightButton.gameObject, FormVSGalaxy.instance.OnClickFight);
		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);
		return GameManager.instance;
	}

	// J40: the debug tools: a login needs a known id and its password, the match's debug panel
	// changes the next fight, and its keys answer only a logged-in tester.
	[Fact]
	public void DebugToolsRefuseAWrongLoginAndTheMatchPanelChangesTheNextFight()
	{
		GameManager gm = StartFight();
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
		// Entry 0 of the dropdown is its placeholder: a hero's entry is one above its index.
		int other = Array.FindIndex(ConfigManager.baseHeroIds, h => h != enemy);
		gm.OnDebugSelectEnemy(other + 1);
		Assert.Equal(ConfigManager.baseHeroIds[other], GameManager.char1stats.heroId);
		gm.OnDebugSelectAI(4);
		Assert.Equal(4, gm.aiCtrl.aiLevel);
		gm.OnDebugUnlockAll();
		Assert.Equal(Save["bosses"].Count, ConfigManager.GetTotalHeroesUnlocked());
		// With the debug view off, the pause's resume restarts the fight with the queued enemy, at
		// the chosen AI level.
		gm.OnDebugClicked();
		gm.Pause();
		gm.Pause(false);
		World.RunUntil(() => !GameManager.isGameStarted, 300);
		World.RunUntil(() => GameManager.isGameStarted, 3000);
		Assert.Equal(ConfigManager.baseHeroIds[other], gm.char1.name);
		Assert.Equal(4, gm.aiCtrl.aiLevel);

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
		string folder = World.Restart(() => {
			World.SkipTutorials();
			Save["gold"] = 5;
		});
		ConfigManager.ResetAll();
		World.BootToMenu(folder);
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		Assert.Equal(ConfigManager.LoadConfig("GameSave")["gold"].ToInt(), Save["gold"].ToInt());
		Assert.Equal("T1", Tut.currentTutId);
		AssertNoException();
	}

	static void OpenPotions(FormVSGalaxy vs, int group)
	{
		vs.itemGeneral[group].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		vs.OnToggleItemGeneral(group);
		World.Run(2);
	}
}
