/*
 * Drives galaxy mode through the same calls the screens' buttons make, and checks the results in
 * the save held by ConfigManager.DATA_GAMESAVE. Each test first boots through World.Restart with
 * an optional edit of that save. OpenGalaxy then walks from the main menu to the galaxy screen,
 * which lands on either the star list or a planet's landing map, depending on the save. Map
 * helpers find nodes by name in FormLanding's static node list. The fight helpers enter a node's
 * match, decide it with GameManager.SetWin and follow the score board back to the map. World.Run
 * and World.RunUntil are called between actions so each screen change has frames to finish before
 * the next call or assertion.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GalaxyTests : GameTest
{
	/// <summary>
	/// Read anew on every access, so after World.Restart or World.BootToMenu it gives the save
	/// object ConfigManager holds at that moment rather than one captured earlier.
	/// </summary>
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }
	/// <summary>
	/// TERRA II's entry in the save, looked up through the galaxy, star and planets keys; tests
	/// write to it inside boot edits and read it back after screen actions.
	/// </summary>
	static JsonData Terra2 { get { return Save["galaxy"]["TERRA"]["planets"]["TERRA II"]; } }

	// The menu, then the fight screen's galaxy button.
	static void OpenGalaxy()
	{
		FromMainMenu.instance.OpenFormFight();
		// The frames run here let the fight screen open before its galaxy button is called; the
		// second run does the same for whichever galaxy screen opens.
		World.Run(5);
		FormFight.instance.OpenFormGalaxy();
		World.Run(5);
	}

	// A player past the menu tutorials, with the save as the edit leaves it, after a restart.
	static string BootPlayer(Action edit = null)
	{
		// The edit runs inside the restart's setup after SkipTutorials, so anything it sets wins
		// over what skipping wrote; the returned folder is what World.BootToMenu later takes to
		// boot again on this save.
		return World.Restart(() => {
			World.SkipTutorials();
			if (edit != null) {
				edit();
			}
		});
	}

	// The first galaxy visit lands on TERRA II by itself.
	static string BootLanded()
	{
		string folder = BootPlayer();
		OpenGalaxy();
		// No save edit is made, so this holds only while a fresh player's first galaxy visit lands
		// straight on the map; otherwise the form check fails the caller here.
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		return folder;
	}

	static Node MapNode(string name)
	{
		// Searches the static node list of the map now loaded; First throws
		// InvalidOperationException when no node has that name, which fails the test at the lookup
		// rather than later.
		return FormLanding.nodeListAll.First(n => n.name == name);
	}

	[Fact]
	public void GalaxyScreenSelectsAStarThenAPlanetAndOpensItsLanding()
	{
		BootPlayer(() => {
			// TERRA's star boss and TERRA II's boss both count as killed, which is the state the
			// locked and defeated labels below are checked against.
			Save["galaxy"]["TERRA"]["finalBossKilled"] = true;
			Terra2["bossKills"] = 1;
		});
		OpenGalaxy();
		FormGalaxys g = FormGalaxys.instance;
		Assert.Equal(g, GUIManager2.formCurrent);
		Assert.Equal(3, g.starTotal);
		Assert.Equal("TERRA", g.starObj[0].txtNameStar.text);

		// Star 1 is still locked in this save: its label reads (Locked) and the action button is
		// disabled.
		g.ClickToStar(g.starObj[1]);
		Assert.Equal("(Locked)", g.completedStar.text);
		Assert.False(g.button.interactable);
		// Tab 2 and planet index 1 are checked after the second of two clicks on the same star.
		g.ClickToStar(g.starObj[0]);
		g.ClickToStar(g.starObj[0]);
		Assert.Equal(2, g.tabOpen);
		Assert.Equal(1, g.idPlanetSelect);

		// Planet 0 of TERRA is the star boss, locked here even though the star's final boss is
		// marked killed.
		g.ClickToPlanet(g.planetObj[0]);
		Assert.Equal("STAR BOSS", g.namePlanet.text);
		Assert.Equal("(Locked)", g.completedPlanet.text);
		Assert.False(g.button.interactable);
		g.ClickToPlanet(g.planetObj[1]);
		Assert.Equal("(Defeated Boss)", g.completedPlanet.text);
		// The info text starts with the defeated enemies over the planet's count, 0 of 2 here, and
		// the boss line follows.
		Assert.StartsWith("Defeated: 0/2\nBoss: ", g.infoPlanet.text);
		// A second click on the already selected planet opens its landing map with the landing
		// question showing; currentPlanet stays empty because nothing is landed until that
		// question is answered.
		g.ClickToPlanet(g.planetObj[1]);
		World.Run(5);
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		Assert.Equal(1, FormLanding.sttPlanet);
		Assert.True(PopUpQuestionLand.instance.gameObject.activeSelf);
		Assert.Equal("", Save["currentPlanet"].ToString());
		AssertNoException();
	}

	[Fact]
	public void AKilledPlanetBossCountsAsConqueredAndPaysDailyGold()
	{
		BootPlayer(() => {
			JsonData planets = Save["galaxy"]["TERRA"]["planets"];
			Save["galaxy"]["TERRA"]["finalBossKilled"] = true;
			planets["TERRA I"]["bossKills"] = 1;
			planets["TERRA II"]["bossKills"] = 1;
			planets["TERRA II"]["isConquered"] = true;
		});
		OpenGalaxy();
		JsonData terra = Save["galaxy"]["TERRA"];
		FormGalaxys g = FormGalaxys.instance;
		Assert.True(terra["planets"]["TERRA I"]["isConquered"].ToBool());
		Assert.Equal(1, g.starCompleted);
		Assert.Equal(2, g.planetCompleted);
		Assert.True(g.starObj[0].isCompleted);
		// With one star and two planets completed, the resource texts read 200 gold and 2
		// diamonds.
		Assert.Equal("200", g.goldText.text);
		Assert.Equal("2", g.diamondText.text);
		AssertNoException();
	}

	[Fact]
	public void LandingConfirmEditsTheTeamAndLands()
	{
		BootPlayer(() => {
			// Hulk is made available, team slot 1 is emptied with the Empty marker and slot 0
			// starts at 0.3 health, so each of the landing's effects below can be seen.
			Save["bosses"]["Hulk"]["unlocked"] = true;
			Save["teamHeroes"][1] = "Empty";
			Save["teamHealth"][0] = 0.3;
			Terra2["bossKills"] = 1;
		});
		OpenGalaxy();
		// buttonNext opens the landing question without any star or planet being clicked first.
		FormGalaxys.instance.buttonNext();
		World.Run(5);
		PopUpQuestionLand pop = PopUpQuestionLand.instance;
		Assert.True(pop.gameObject.activeSelf);

		pop.OpenEditTeam();
		pop.ClickToSlotHero(pop.heroMyTeam[1]);
		// The hero is picked by switching on its card's Toggle, as a tap would, and only a card
		// active in the hierarchy is taken; setting isOn writes the choice into teamHeroes at
		// once.
		pop.listAllHero.First(c => c.idHero == "Hulk" && c.gameObject.activeInHierarchy).GetComponent<Toggle>().isOn = true;
		Assert.Equal("Hulk", Save["teamHeroes"][1].ToString());
		pop.CloseEditTeam();
		pop.LandingPlanet();
		World.Run(20);
		Assert.False(pop.gameObject.activeSelf);
		Assert.Equal("TERRA II", Save["currentPlanet"].ToString());
		Assert.Equal("Landing Zone", Save["playerLocation"].ToString());
		// Landing raised slot 0 from the 0.3 set at boot to full health.
		Assert.Equal(1, Save["teamHealth"][0].ToFloat());
		Assert.True(FormLanding.instance.leavePlanetButton.activeSelf);
		AssertNoException();
	}

	[Fact]
	public void LandingNeedsAHeroAndCancellingLandsNowhere()
	{
		// Only TERRA II's boss is marked killed; no other hero is unlocked in this save.
		BootPlayer(() => Terra2["bossKills"] = 1);
		OpenGalaxy();
		FormGalaxys.instance.buttonNext();
		World.Run(5);
		PopUpQuestionLand pop = PopUpQuestionLand.instance;
		pop.OpenEditTeam();
		// In this save the team editor answers with the NOT AVAILABLE warning, which is closed
		// before the next check reads PopUpWarning again.
		Assert.Equal("NOT AVAILABLE", PopUpWarning.instance.type.text);
		PopUpWarning.instance.Close();

		pop.ClickToSlotHero(pop.heroMyTeam[0]);
		// cardNone clears the slot to an empty string, not to the Empty marker other edits use,
		// and landing with that team raises WARNING ! and lands nowhere.
		pop.ClickToCardHero(pop.cardNone);
		Assert.Equal("", Save["teamHeroes"][0].ToString());
		pop.LandingPlanet();
		Assert.Equal("WARNING !", PopUpWarning.instance.type.text);
		Assert.Equal("", Save["currentPlanet"].ToString());
		PopUpWarning.instance.Close();

		// Escape on the landing map goes back to the galaxy screen and leaves currentPlanet empty.
		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(20);
		Assert.Equal(FormGalaxys.instance, GUIManager2.formCurrent);
		Assert.Equal("", Save["currentPlanet"].ToString());
		AssertNoException();
	}

	[Fact]
	public void MapMovesThroughItemAndMysteryNodesAndLeavingResetsThePlanet()
	{
		BootLanded();
		FormLanding f = FormLanding.instance;
		int gold = Save["gold"].ToInt();
		Node item = MapNode("Item");
		// The first click on a node only selects it and labels the button Move; the second click
		// on the same node moves there.
		f.ClickToNode(item);
		Assert.Equal("Move", f.textButtonFight.text);
		f.ClickToNode(item);
		// Reaching the Item node pays 150 gold and records the node in the planet's
		// takenItemNodes.
		Assert.Equal(gold + 150, Save["gold"].ToInt());
		Assert.Equal("Item", Save["playerLocation"].ToString());
		Assert.True(Terra2["takenItemNodes"].ContainsString("Item"));
		// State 2 marks the line to Enemy, the branch not taken from Landing Zone; the restart
		// test below checks state 1 on the walked line to Item.
		Assert.Equal(2, MapNode("Landing Zone").lineNode.First(l => l.idEnd == MapNode("Enemy").id).state);

		f.ClickToNode(MapNode("Mystery"));
		// MoveButton moves to the selected node as a second click did; arriving on the Mystery
		// node adds one entry to galaxyMatchBuff.
		f.MoveButton();
		Assert.Equal("Mystery", Save["playerLocation"].ToString());
		Assert.Equal(1, Save["galaxyMatchBuff"].Count);
		// The walked path is kept in order as from:to pairs.
		Assert.Equal(new[] { "Landing Zone:Item", "Item:Mystery" }, Terra2["currentPath"].ToArrayString());

		f.OpenPopUpLeavePlanet();
		// Confirming the leave resets the planet: currentPlanet empties, the path is cleared and
		// the galaxyMatchBuff key is removed from the save rather than just emptied.
		PopUpLeavePlanet.instance.ButtonYes();
		World.Run(20);
		Assert.Equal(FormGalaxys.instance, GUIManager2.formCurrent);
		Assert.Equal("", Save["currentPlanet"].ToString());
		Assert.Equal(0, Terra2["currentPath"].Count);
		Assert.False(Save.ContainsKey("galaxyMatchBuff"));
		AssertNoException();
	}

	[Fact]
	public void OnlyLinkedNodesCanBeReachedAndTheMapResumesAfterARestart()
	{
		string folder = BootLanded();
		FormLanding f = FormLanding.instance;
		f.ClickToNode(MapNode("Boss"));
		// Boss has no line from Landing Zone, so selecting it leaves the fight button disabled,
		// NextToNode returns false and the player stays where they are.
		Assert.False(f.buttonFight.interactable);
		Assert.False(f.NextToNode(MapNode("Boss")));
		Assert.Equal("Landing Zone", Save["playerLocation"].ToString());
		f.ClickToNode(MapNode("Item"));
		f.MoveButton();

		// Booting again on the same folder must put the player back on the Item node with the
		// walked line still marked.
		World.BootToMenu(folder);
		OpenGalaxy();
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		Assert.Equal(MapNode("Item").id, FormLanding.instance.idNodeStanding);
		Assert.Equal(1, MapNode("Landing Zone").lineNode.First(l => l.idEnd == MapNode("Item").id).state);
		AssertNoException();
	}

	[Fact]
	public void ZoomButtonsStepTheMapScale()
	{
		BootLanded();
		FormLanding f = FormLanding.instance;
		PitchZoom zoom = f.listMap[FormLanding.idListMap].GetComponent<PitchZoom>();
		// Frames are run first so the zoom value has settled before it is read as the starting
		// point.
		World.Run(200);
		float before = zoom.value;
		// One start and end pair adds a fifth of the zoom range; with a range of 1 to 2, for
		// instance, the value grows by 0.2.
		f.ZoomStartTrigger(true);
		World.Run(1);
		f.ZoomEndTrigger(true);
		World.Run(1);
		Assert.Equal(before + (zoom.maxValue - zoom.minValue) / 5, zoom.value, 3);
		// The map's scale follows the value, and the scroll content's width is the map's own width
		// times that value, so the scroll area matches the zoomed map.
		Assert.Equal(zoom.value, zoom.transform.localScale.x, 3);
		Assert.Equal(zoom.GetComponent<RectTransform>().sizeDelta.x * zoom.value, f.content.sizeDelta.x, 1);
		AssertNoException();
	}

	[Fact]
	public void TwoFingersPutDownTogetherZoomByHowFarTheyMoveApart()
	{
		BootLanded();
		FormLanding f = FormLanding.instance;
		PitchZoom zoom = f.listMap[FormLanding.idListMap].GetComponent<PitchZoom>();
		World.Run(200);
		float before = zoom.value;
		// Both fingers down in one frame, held still: no zoom, and the map stops dragging.
		EngineLoop.SendTouches(new Vector2(500, 360), new Vector2(700, 360));
		World.Run(60);
		Assert.Equal(before, zoom.value, 3);
		Assert.False(f.scrollView.horizontal);
		// Moved apart from 200 to 300 pixels: half as large again.
		EngineLoop.SendTouches(new Vector2(450, 360), new Vector2(750, 360));
		World.Run(200);
		Assert.Equal(Mathf.Clamp(before * 1.5f, zoom.minValue, zoom.maxValue), zoom.value, 3);
		// Sending no touches lifts both fingers.
		EngineLoop.SendTouches();
		AssertNoException();
	}

	// The map editor (J39; run by the Unity editor only, called as it calls it) building a map from
	// an origin map where one node has no Node part yet: the node gets one and every line is drawn.
	[Fact]
	public void TheMapEditorGivesANodeWithoutItsNodePartOneAndDrawsEveryLine()
	{
		BootLanded();
		Transform maps = FormLanding.instance.mapFatherObj.transform;
		GameObject[] copies = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			// Two copies of the same map prefab go under the maps parent: index 0 is named Target
			// and index 1 Origin, the names the editor's fields are given below.
			copies[i] = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/0_1"));
			copies[i].name = i == 0 ? "Target" : "Origin";
			copies[i].transform.SetParent(maps, false);
		}
		GameObject target = copies[0];
		// DestroyImmediate removes the Node component at once, whereas Object.Destroy waits until
		// the end of the frame and the editor would still find the component.
		UnityEngine.Object.DestroyImmediate(target.transform.Find("NodeParent/Item").GetComponent<Node>());
		OnValidateFormLanding editor = UnityEngine.Object.FindObjectOfType<OnValidateFormLanding>();
		editor.nameOrigin.text = "Origin";
		editor.nameTarget.text = "Target";
		editor.isOpen = true;
		// OnValidate is a non-public instance method, so it is found and called through
		// reflection, with the name fields and isOpen already set.
		typeof(OnValidateFormLanding).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(editor, null);

		GalaxyEnemyNode[] nodes = target.transform.Find("NodeParent").GetComponentsInChildren<GalaxyEnemyNode>();
		Node item = target.transform.Find("NodeParent/Item").GetComponent<Node>();
		// The rebuilt Node's id is its position among the GalaxyEnemyNode parts under NodeParent.
		// The line count equals all nextNodes entries summed, one line per link. Mystery's lines
		// behind equal the number of nodes that link to it.
		Assert.Equal(Array.IndexOf(nodes, item.objNode), item.id);
		Assert.Equal(nodes.Sum(n => n.nextNodes.Length), target.transform.Find("LineParent").GetComponentsInChildren<LineNode>().Length);
		Assert.Equal(nodes.Count(n => n.nextNodes.Any(next => next.name == "Mystery")), target.transform.Find("NodeParent/Mystery").GetComponent<Node>().lineNodeBehind.Count);
		AssertNoException();
	}

	// Home, then back to the galaxy: the landing screen opens again on the save as it is.
	static void ReturnToGalaxy()
	{
		TopBar.instance.HomeForm();
		// Twenty frames let the home screen finish opening before OpenGalaxy starts from the main
		// menu.
		World.Run(20);
		OpenGalaxy();
	}

	static void EnterFight(string node)
	{
		// Two clicks: the first selects the node and the second starts its fight, which opens the
		// versus screen.
		FormLanding.instance.ClickToNode(MapNode(node));
		FormLanding.instance.ClickToNode(MapNode(node));
		World.Run(5);
		Assert.Equal(FormVSGalaxy.instance, GUIManager2.formCurrent);
	}

	// The fight on the node, won in the match (the player's fighter knocks the enemy out), then
	// the score board's button back to the menu, which returns to the landing screen.
	static void WinFight(string node)
	{
		EnterFight(node);
		// The enemy's hero id is read from the map before the fight, so the match's second fighter
		// can be checked against it.
		string enemyId = MapNode(node).objNode.heroId;
		// A moment on the screen: the menu's loading bar is done fading out.
		World.Run(100);
		FormVSGalaxy.instance.OnClickFight();
		Assert.Equal(node, Save["currentNodeId"].ToString());
		// Waits until the match has started; the second argument bounds the wait.
		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);
		GameManager gm = GameManager.instance;
		Assert.Equal(GameType.Galaxy, GameManager.gameType);
		Assert.Equal(enemyId, gm.char1.name);
		// SetWin hands the match to the player's fighter without playing it.
		gm.SetWin(gm.char0);
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf, 3000);
		Button next = gm.scoreBoard.txtBtnMainMenu.GetComponent<Button>();
		Assert.True(next.gameObject.activeInHierarchy && next.interactable);
		// Invoking onClick does what a press of the score board's button does.
		next.onClick.Invoke();
		World.RunUntil(() => GUIManager2.instance != null && GUIManager2.formCurrent == FormLanding.instance, 3000);
	}

	[Fact]
	public void TwoFightsOnAPlanetWithARestartBetweenMeetItsRolledEnemiesAndConquerIt()
	{
		// TERRA I conquered; back on TERRA II, whose boss fell before but not its other enemy.
		string folder = BootPlayer(() => {
			JsonData planets = Save["galaxy"]["TERRA"]["planets"];
			Save["bosses"]["Hulk"]["unlocked"] = true;
			Save["teamHeroes"][0] = "Hulk";
			Save["galaxy"]["TERRA"]["finalBossKilled"] = true;
			Save["galaxy"]["PYRO"]["isUnlocked"] = true;
			planets["TERRA I"]["isUnlocked"] = true;
			planets["TERRA I"]["bossKills"] = 1;
			planets["TERRA I"]["isConquered"] = true;
			Terra2["bossKills"] = 1;
		});
		OpenGalaxy();
		FormGalaxys g = FormGalaxys.instance;
		g.ClickToStar(g.starObj[0]);
		g.ClickToStar(g.starObj[0]);
		// Planet 1, TERRA II, is clicked twice, as on the galaxy screen: once to select it, then
		// to open its landing question.
		g.ClickToPlanet(g.planetObj[1]);
		g.ClickToPlanet(g.planetObj[1]);
		World.Run(5);
		PopUpQuestionLand.instance.LandingPlanet();
		World.Run(20);
		Assert.Equal("TERRA II", Save["currentPlanet"].ToString());
		// The Enemy node's hero is rolled at landing and stored in the planet's enemies entry, and
		// the map shows that id.
		string rolled = Terra2["enemies"]["Enemy"]["enemyId"].ToString();
		string boss = ConfigManager.CONFIG_GALAXY["TERRA"]["planets"]["TERRA II"]["boss"].ToString();
		Assert.Equal(rolled, MapNode("Enemy").objNode.heroId);
		int enemyPower = MapNode("Enemy").objNode.powerRating, bossPower = MapNode("Boss").objNode.powerRating;
		Assert.True(enemyPower > 0 && bossPower > 0);

		WinFight("Enemy");
		// After one win and a boot on the same folder, the node keeps the rolled enemy and both
		// nodes keep the power texts shown before, with totalEnemies at 2.
		Assert.Equal(rolled, MapNode("Enemy").objNode.heroId);
		World.BootToMenu(folder);
		OpenGalaxy();
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		Assert.Equal(rolled, MapNode("Enemy").objNode.heroId);
		Assert.Equal(enemyPower.ToString(), MapNode("Enemy").objNode.textPower.text);
		Assert.Equal(bossPower.ToString(), MapNode("Boss").objNode.textPower.text);
		Assert.Equal(2, Terra2["totalEnemies"].ToInt());

		Assert.Equal(boss, MapNode("Boss").objNode.heroId);
		// The boss is the id from CONFIG_GALAXY, not a rolled one. Beating it returns to the
		// galaxy screen with TERRA II conquered and TERRA's conquers at 1.
		WinFight("Boss");
		World.Run(120);
		Assert.Equal(FormGalaxys.instance, GUIManager2.formCurrent);
		Assert.True(Terra2["isConquered"].ToBool());
		Assert.Equal(1, Save["galaxy"]["TERRA"]["conquers"].ToInt());
		AssertNoException();
	}

	[Fact]
	public void AFireHeroFightsWithTheBoostersFlatGainsAndTheFireCrit()
	{
		// Goku (FIRE) with Melee and Armor raised, and a power and a guard booster.
		BootPlayer(() => {
			Save["bosses"]["Goku"]["unlocked"] = true;
			Save["teamHeroes"][0] = "Goku";
			// Melee and Armor are at upgrade level 10, and one dmg_1 and one def_1 booster are in
			// the inventory.
			Save["bosses"]["Goku"]["upgrades"]["Melee"] = 10;
			Save["bosses"]["Goku"]["upgrades"]["Armor"] = 10;
			ConfigManager.AddItemToInventory("dmg_1", 1);
			ConfigManager.AddItemToInventory("def_1", 1);
		});
		OpenGalaxy();
		EnterFight("Enemy");
		FormVSGalaxy vs = FormVSGalaxy.instance;
		ListItemChild boosters = vs.itemGeneral[2];
		// Index 2 of itemGeneral is the boosters tab; its Toggle is switched on and its handler
		// called before its items are clicked.
		boosters.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		vs.OnToggleItemGeneral(2);
		vs.OnClickItem(boosters.itemChild.First(i => i.nameKey == "dmg_1"));
		vs.OnClickItem(boosters.itemChild.First(i => i.nameKey == "def_1"));
		World.Run(100);
		vs.OnClickFight();
		World.RunUntil(() => GameManager.instance != null && GameManager.isGameStarted, 3000);

		BaseCharacter hero = GameManager.instance.char0;
		Assert.Equal("Goku", hero.name);
		JsonData booster = ConfigManager.CONFIG_Equips["booster"];
		// The consumable stats match each booster's statBoost in CONFIG_Equips, to four decimals.
		Assert.Equal(booster["dmg_1"]["statBoost"]["Melee"].ToFloat(), hero.heroStats.addedStats_consumable[HeroStatId.Melee], 4);
		Assert.Equal(booster["def_1"]["statBoost"]["Armor"].ToFloat(), hero.heroStats.addedStats_consumable[HeroStatId.Armor], 4);
		JsonData goku = ConfigManager.CONFIG_CHARACTERS["Goku"];
		// Crit rate and crit multiplier are Goku's configured values plus the game config's fire
		// additions.
		Assert.Equal(goku["CritRate"].ToFloat() + ConfigManager.CONFIG_Game["fireCritRateAdd"].ToFloat(), hero.critRate, 4);
		Assert.Equal(goku["CritMult"].ToFloat() + ConfigManager.CONFIG_Game["fireCritMultAdd"].ToFloat(), hero.critMult, 4);
		AssertNoException();
	}

	[Fact]
	public void AFightNodeWonInAGalaxyMatchMovesThePlayerThere()
	{
		BootLanded();
		Node enemy = MapNode("Enemy");
		FormLanding.instance.ClickToNode(enemy);
		Assert.Equal("Fight", FormLanding.instance.textButtonFight.text);
		int gold = Save["gold"].ToInt();
		WinFight("Enemy");
		// A won fight pays some gold, moves the player onto the node, clears currentNodeDefeated
		// and records the link and the defeated node; the selection passes on to Boss.
		Assert.True(Save["gold"].ToInt() > gold);
		Assert.Equal("Enemy", Save["playerLocation"].ToString());
		Assert.False(Save["currentNodeDefeated"].ToBool());
		Assert.Equal(new[] { "Landing Zone:Enemy" }, Terra2["currentPath"].ToArrayString());
		Assert.Equal(new[] { "Enemy" }, Terra2["currentDefeatedEnemies"].ToArrayString());
		Assert.Equal(MapNode("Enemy").id, FormLanding.instance.idNodeStanding);
		Assert.Equal(MapNode("Boss").id, FormLanding.instance.idNodeSelected);
		AssertNoException();
	}

	[Fact]
	public void BeatingTheStarBossConquersThePlanetUnlocksTheNextStarAndAHeroSlot()
	{
		// Standing next to TERRA's star boss, the enemy before it beaten.
		BootPlayer(() => {
			JsonData planets = Save["galaxy"]["TERRA"]["planets"];
			planets["TERRA I"]["isUnlocked"] = true;
			planets["TERRA II"]["bossKills"] = 1;
			planets["TERRA II"]["isConquered"] = true;
			// The save places the player on TERRA I's Enemy node, with the link from Landing Zone
			// walked and Enemy defeated, as a first fight there would leave it.
			planets["TERRA I"]["currentPath"].Add("Landing Zone:Enemy");
			planets["TERRA I"]["currentDefeatedEnemies"].Add("Enemy");
			Save["currentStarSystem"] = "TERRA";
			Save["currentPlanet"] = "TERRA I";
			Save["playerLocation"] = "Enemy";
			Save["currentNodeId"] = "Enemy";
		});
		OpenGalaxy();
		WinFight("Boss");
		World.Run(120);
		Assert.Equal(FormGalaxys.instance, GUIManager2.formCurrent);
		JsonData terra = Save["galaxy"]["TERRA"], terra1 = terra["planets"]["TERRA I"];
		Assert.True(terra1["isConquered"].ToBool());
		// The winning link Enemy:Boss is appended to pastLinks after the path already walked.
		Assert.Equal(new[] { "Landing Zone:Enemy", "Enemy:Boss" }, terra1["pastLinks"].ToArrayString());
		Assert.True(terra["finalBossKilled"].ToBool());
		Assert.True(Save["galaxy"]["PYRO"]["isUnlocked"].ToBool());
		// After the win, teamHeroes[1] holds Empty, the same marker an earlier edit uses for an
		// empty slot.
		Assert.Equal("Empty", Save["teamHeroes"][1].ToString());
		Assert.Equal("", Save["currentPlanet"].ToString());
		// The VICTORY popup names PYRO, the star the win unlocked.
		Assert.Equal("VICTORY", PopUpWarning.instance.type.text);
		Assert.Contains("PYRO", PopUpWarning.instance.info.text);
		AssertNoException();
	}

	[Fact]
	public void AFallenTeamIsRevivedOnceByPotionOrElseLosesThePlanet()
	{
		BootLanded();
		// Slot 0's health is zeroed after landing, and the round trip home lets the landing map
		// react to it.
		Save["teamHealth"][0] = 0;
		ReturnToGalaxy();
		World.Run(120);
		Assert.Equal(FormLanding.instance, GUIManager2.formCurrent);
		EnterFight("Enemy");
		FormVSGalaxy vs = FormVSGalaxy.instance;
		// A fallen hero leaves the fight button disabled.
		Assert.False(vs.fightButton.interactable);
		ItemConsumable heal = vs.itemGeneral[0].itemChild[0], revive = vs.itemGeneral[1].itemChild[0];
		vs.OnClickHeroCard(vs.heroMyTeam[0]);
		vs.OnClickItem(heal);
		// Heal on a fallen hero is refused with CANNOT HEAL and the heal item is not spent; revive
		// first, then heal, brings health to 1 and uses up both items.
		Assert.Equal("CANNOT HEAL", PopUpWarning.instance.type.text);
		PopUpWarning.instance.Close();
		Assert.Equal(1, ConfigManager.GetInventoryItemQuantity("heal_1"));
		vs.OnClickItem(revive);
		vs.OnClickItem(heal);
		Assert.Equal(1f, Save["teamHealth"][0].ToFloat());
		Assert.Equal(0, ConfigManager.GetInventoryItemQuantity("heal_1") + ConfigManager.GetInventoryItemQuantity("revive_1"));
		Assert.True(vs.fightButton.interactable);

		// Down again with the revive used: the planet is lost.
		Save["teamHealth"][0] = 0;
		// The return leaves the landing map for the galaxy screen, with a DEFEATED popup.
		ReturnToGalaxy();
		World.Run(120);
		Assert.Equal(FormGalaxys.instance, GUIManager2.formCurrent);
		Assert.Equal("DEFEATED", PopUpWarning.instance.type.text);
		Assert.Equal("", Save["currentPlanet"].ToString());
		AssertNoException();
	}
}
