using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	// A player past the tutorials, after a restart; the edit changes the save further.
	static void BootPlayer(Action edit = null)
	{
		World.Restart(() => {
			World.SkipTutorials();
			Save["isFirstTime"] = false;
			if (edit != null) {
				edit();
			}
		});
	}

	// Boots to the menu and starts a match against Hulk (a fighter who never dodges) or the given
	// enemy as the fight screens do, up to the end of the warm-up.
	static void StartMatch(GameType type, string mapId, Action edit = null, string enemy = "Hulk")
	{
		BootPlayer(edit);
		// The player taps once the loading bar has faded out.
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		GUIManager2.instance.StartGame(type, mapId, null, HeroStats.GetEnemyHeroStats(enemy, type, Save["character"].ToString(), null, 1));
		World.RunUntil(() => GameManager.instance != null && GameManager.instance.char1 != null, 3000);
		World.RunUntil(() => GameManager.isGameStarted, 3000);
	}

	[Fact]
	public void MatchStartsWithBothFightersAfterTheWarmUp()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		Assert.Equal(Save["character"].ToString(), gm.char0.name);
		Assert.Equal("Hulk", gm.char1.name);
		Assert.Equal(gm.char1, gm.char0.bcEnemy);
		Assert.Equal("Map0_1", EnvironmentManager.instance.name);
		Assert.Equal(gm.char0.maxHealth, gm.char0.health);
		Assert.True(gm.charCtrl.enabled);
		// The enemy's AI runs; the player's own (auto-play) is off.
		Assert.True(gm.aiCtrl.gameObject.activeSelf && gm.aiCtrl.targetBC == gm.char1);
		Assert.False(gm.aiCtrl2.gameObject.activeSelf);
		World.Run(100);
		Assert.InRange(gm.remainingGameTime, 1, ConfigManager.CONFIG_Game["gameTimeNormal"].ToFloat() - 1);
		AssertNoException();
	}

	[Fact]
	public void PlayersSkillShotCostsManaAndHitsTheEnemy()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		World.Run(20);
		float mana = gm.char0.mana, enemyHealth = gm.char1.health;
		Shoot();
		World.Run(100);
		Assert.True(gm.char0.mana < mana);
		Assert.True(gm.char1.health < enemyHealth);
		Assert.StartsWith("3 HITS", gm.txtCombo.text);
		AssertNoException();
	}

	[Fact]
	public void HeavyAttackChargesIntoTheEnemyAndAMeleeTapSwingsAtIt()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		// Held, the melee button charges a heavy attack across the stage.
		float health = gm.char1.health;
		right.OnButtonDown(0);
		World.RunUntil(() => gm.char0.isUsingHeavyAttack, 100);
		right.OnButtonUp(0);
		World.RunUntil(() => gm.char1.health < health, 200);

		// Tapped, it closes in on the enemy (knocked back by the charge) and swings its first box.
		health = gm.char1.health;
		right.OnButtonDown(0);
		right.OnButtonUp(0);
		World.RunUntil(() => gm.char0.attackBoxes[0].isHitAlready, 100);
		Assert.True(gm.char1.health < health);
		AssertNoException();
	}

	[Fact]
	public void AHeavyWithinReachLandsAndEndsSoTheNextShotFires()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		// A melee tap closes in and swings: the fighters then stand side by side.
		float health = gm.char1.health;
		right.OnButtonDown(AnalogControlV2Right.MELEE);
		right.OnButtonUp(AnalogControlV2Right.MELEE);
		World.RunUntil(() => gm.char1.health < health, 200);
		World.Run(50);

		// Held there, the melee button's heavy lands.
		health = gm.char1.health;
		right.OnButtonDown(AnalogControlV2Right.MELEE);
		World.RunUntil(() => gm.char0.isUsingHeavyAttack, 100);
		right.OnButtonUp(AnalogControlV2Right.MELEE);
		World.RunUntil(() => gm.char1.health < health, 100);

		// The heavy is over: the next shot fires.
		World.Run(20);
		Assert.False(gm.char0.isUsingHeavyAttack);
		AssertTheNextShotFires();
		AssertNoException();
	}

	[Fact]
	public void TheShieldIsUpWhileItsButtonIsHeldAndTheNextShotFiresAfter()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		right.OnButtonDown(AnalogControlV2Right.SHIELD);
		World.Run(20);
		Assert.True(gm.char0.isBlocking);
		right.OnButtonUp(AnalogControlV2Right.SHIELD);
		World.Run(5);
		Assert.False(gm.char0.isBlocking);
		AssertTheNextShotFires();
		AssertNoException();
	}

	[Fact]
	public void TheEnemyShieldsAgainstAChargeAndLowersItOnceTheShotIsGone()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		// An enemy that always answers a charge with its shield.
		gm.aiCtrl.shieldChance = 1;
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		right.OnButtonDown(AnalogControlV2Right.SCATTER);
		World.RunUntil(() => gm.char1.isUsingMiniShield, 150);
		right.OnButtonUp(AnalogControlV2Right.SCATTER);
		World.RunUntil(() => !gm.char1.isUsingMiniShield, 200);
		AssertNoException();
	}

	// The player's next shot fires: it costs mana.
	static void AssertTheNextShotFires()
	{
		float mana = GameManager.instance.char0.mana;
		Shoot();
		World.Run(20);
		Assert.True(GameManager.instance.char0.mana < mana);
	}

	// The player's shot at the enemy: scatter pressed and released.
	static void Shoot()
	{
		AnalogControlV2Right right = GameManager.instance.charCtrl.actrlRightV2;
		right.OnButtonDown(3);
		World.Run(5);
		right.OnButtonUp(3);
	}

	[Fact]
	public void KillingTheEnemyScoresRewardsSavesAndTheVideoDoublesThem()
	{
		StartMatch(GameType.Versus, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		int frags = Save["frag_destiny"].ToInt(), wins = Save["wins"].ToInt();
		gm.char1.health = 1;
		Shoot();
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf, 1000);
		Assert.True(gm.char1.isDead);
		Assert.Equal(0, gm.gameWinner);
		Assert.Equal(wins + 1, Save["wins"].ToInt());
		int won = Save["frag_destiny"].ToInt() - frags;
		Assert.True(won > 0);

		UnityEngine.UI.Button video = gm.scoreBoard.btnVideoReward.GetComponent<UnityEngine.UI.Button>();
		Assert.True(video.gameObject.activeInHierarchy && video.interactable);
		video.onClick.Invoke();
		AdVedioCallBack.FinishVideo();
		AdVedioCallBack.FinishVideo(); // the end of the video reported twice doubles once
		Assert.False(video.interactable);
		Assert.Equal(frags + 2 * won, Save["frag_destiny"].ToInt());
		Assert.Equal(frags + 2 * won, ConfigManager.LoadData("GameSave")["frag_destiny"].ToInt());

		gm.CloseScoreBoard(true);
		World.RunUntil(() => GUIManager2.instance != null && GUIManager2.instance.rootContainer.activeSelf, 3000);
		AssertNoException();
	}

	[Fact]
	public void PauseStopsTimeTogglesGraphicsResumesAfterTheCountdownAndQuitsToTheMenu()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		PauseMenu menu = IngameGUIManager.instance.pauseMenu;
		gm.OnPauseClicked();
		Assert.True(gm.isPaused);
		Assert.Equal(0, Time.timeScale);
		Assert.True(menu.gameObject.activeSelf);
		Assert.Equal(ConfigManager.SETTING_Grass, menu.tGrass.isOn);
		// A graphics toggle switches either way.
		bool grass = menu.tGrass.isOn;
		foreach (bool on in new[] { !grass, grass }) {
			menu.tGrass.isOn = on;
			Assert.Equal(on, menu.tGrass.isOn);
			Assert.Equal(on, ConfigManager.SETTING_Grass);
			Assert.Equal(on, EnvironmentManager.instance.grassContainer.gameObject.activeSelf);
		}

		gm.OnPauseClicked();
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(gm.isPaused); // the resume countdown runs first
		World.RunUntil(() => !gm.isPaused, 500);
		Assert.Equal(1, Time.timeScale);

		gm.OnPauseClicked();
		IngameGUIManager.instance.OnClickMainMenu();
		IngameGUIManager.instance.popUpMisc.OnClickYes();
		World.RunUntil(() => GUIManager2.instance != null && GUIManager2.instance.rootContainer.activeSelf, 3000);
		Assert.Equal(1, Time.timeScale);
		AssertNoException();
	}

	[Fact]
	public void DialogBoxContinuesToItsCallbackThenHidesAndHoldsTheScoreboardWhileShown()
	{
		StartMatch(GameType.Versus, "Map0_1");
		GameManager gm = GameManager.instance;
		DialogBox dialog = gm.dialogBox;
		int next = 0;
		dialog.ShowDialog("First line", () => next++);
		World.Run(30);
		Assert.True(dialog.isShown && dialog.gameObject.activeSelf);
		Assert.Equal("First line", dialog.txtDialog.text);
		dialog.OnClickContinue();
		Assert.Equal(1, next);
		Assert.True(dialog.isShown);

		// A round that ends under the dialog waits for it before scoring.
		dialog.ShowDialog("Last line");
		gm.aiCtrl.gameObject.SetActive(false);
		gm.char1.health = 1;
		Shoot();
		World.Run(300);
		Assert.True(gm.char1.isDead);
		Assert.False(gm.scoreBoard.gameObject.activeSelf);
		dialog.OnClickContinue();
		Assert.False(dialog.isShown);
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf && !dialog.gameObject.activeSelf, 500);
		AssertNoException();
	}

	[Fact]
	public void AShotWithoutManaIsRefusedAndTheUltimateWaitsForAFullCharge()
	{
		StartMatch(GameType.Training, "Training");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		BaseCharacter player = gm.char0;
		player.mana = 1;
		Shoot();
		World.Run(60);
		Assert.Empty(player.myProjectiles);
		Assert.Equal(gm.char1.maxHealth, gm.char1.health);

		player.AddUltiCharge(0.5f);
		gm.charCtrl.actrlRightV2.OnButtonDown(5);
		Assert.False(player.isOnTrans);
		player.AddUltiCharge(1);
		gm.charCtrl.actrlRightV2.OnButtonDown(5);
		Assert.True(player.isOnTrans);
		AssertNoException();
	}

	// J33: in the true form the bomb button fires the hero's ultimate, which strikes the enemy
	// standing at range: a plain shot (Goku's), a ring of the first slot's shots closing on the
	// enemy (Dark1's), and a shot of its own kind in a mirror match (Krobelus's).
	[Theory]
	[InlineData("Goku", "Krobelus")]
	[InlineData("Dark1", "Hulk")]
	[InlineData("Krobelus", "Krobelus")]
	public void InTheTrueFormTheBombButtonFiresTheHerosUltimateAtTheEnemy(string hero, string enemy)
	{
		StartMatch(GameType.Training, "Map0_1", () => {
			Save["character"] = hero;
			Save["bosses"][hero]["unlocked"] = true;
			Save["bosses"][hero]["isTransUnlocked"] = true;
		}, enemy);
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		BaseCharacter player = gm.char0;
		Assert.InRange(Mathf.Abs(gm.char1.transform.position.x - player.transform.position.x), 5, 10);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		player.AddUltiCharge(1);
		World.Run(1);
		Assert.True(right.btnUlti.activeSelf);
		right.OnButtonDown(AnalogControlV2Right.ULTI);
		World.RunUntil(() => player.isOnTrans && !player.isPlayingTrueFormAnim, 200);

		float health = gm.char1.health;
		right.OnButtonDown(AnalogControlV2Right.BOMB);
		World.Run(10);
		Assert.Equal(ConfigManager.CONFIG_CHARACTERS[hero]["ulti"].ToString(), player.skillDataSmall.id);
		right.OnButtonUp(AnalogControlV2Right.BOMB);
		World.RunUntil(() => gm.char1.health < health, 200);
		AssertNoException();
	}

	[Fact]
	public void EveryFighterClassIsSomeHerosAndIronmansPetFollowsHim()
	{
		const string hero = "Ironman";
		StartMatch(GameType.Training, "Map0_1", () => {
			Save["character"] = hero;
			Save["bosses"][hero]["unlocked"] = true;
		}, "Ice1");
		GameManager gm = GameManager.instance;
		Assert.IsType<Ice0>(gm.char1);
		// Each hero class of the game is the class of some hero's fighter.
		var classes = ConfigManager.baseHeroIds.Select(id => Resources.Load<GameObject>("Prefabs/Characters/" + id).GetComponent<BaseCharacter>().GetType());
		foreach (Type type in new[] { typeof(Vegeta), typeof(Nappa), typeof(Zeus), typeof(Reaper), typeof(Ice0) }) {
			Assert.Contains(type, classes);
		}
		gm.aiCtrl.gameObject.SetActive(false);
		// The pet comes with its owner and keeps beside him as he closes in on the enemy.
		BasePet pet = gm.char0.myPet;
		Assert.IsType<IronmanPet>(pet);
		Assert.Equal(gm.char0, pet.petOwner);
		float health = gm.char1.health;
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		right.OnButtonDown(AnalogControlV2Right.MELEE);
		right.OnButtonUp(AnalogControlV2Right.MELEE);
		World.RunUntil(() => gm.char1.health < health, 200);
		World.Run(100);
		Assert.InRange(Mathf.Abs(pet.transform.position.x - gm.char0.transform.position.x), 0, 1);
		AssertNoException();
	}

	[Fact]
	public void AtTimeOutTheHigherHealthShareWins()
	{
		StartMatch(GameType.Versus, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		int wins = Save["wins"].ToInt();
		string hero = Save["character"].ToString();
		float heroExp = Save["bosses"][hero]["exp"].ToFloat(), accountExp = Save["accountExp"].ToFloat();
		Shoot();
		World.RunUntil(() => gm.char1.health < gm.char1.maxHealth, 200);
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf, 4000);
		Assert.False(gm.char1.isDead);
		Assert.Equal("00", gm.textTimer.text);
		Assert.Equal(0, gm.gameWinner);
		Assert.Equal(wins + 1, Save["wins"].ToInt());
		// The win's exp, the base reward moved by the power gap (less than double, more than
		// half here), goes to the hero and the account alike.
		float baseWin = ConfigManager.CONFIG_Game["reward"]["baseWin"].ToFloat();
		float gained = Save["bosses"][hero]["exp"].ToFloat() - heroExp;
		Assert.InRange(gained, baseWin / 2, baseWin * 2);
		Assert.Equal(gained, Save["accountExp"].ToFloat() - accountExp, 3);
		AssertNoException();
	}

	[Fact]
	public void TheBeamAndTheBombHitTheEnemyAndTheBombCoolsDownBeforeTheNextOne()
	{
		StartMatch(GameType.Training, "Map0_1");
		GameManager gm = GameManager.instance;
		gm.aiCtrl.gameObject.SetActive(false);
		AnalogControlV2Right right = gm.charCtrl.actrlRightV2;
		float health = gm.char1.health;
		right.OnButtonDown(4);
		World.Run(10);
		right.OnButtonUp(4);
		World.RunUntil(() => gm.char1.health < health, 200);
		Assert.Equal(1, gm.char0.SelectedSkillSlot);

		health = gm.char1.health;
		right.OnButtonDown(1);
		World.Run(10);
		right.OnButtonUp(1);
		World.RunUntil(() => gm.char1.health < health, 200);
		Assert.Equal(2, gm.char0.SelectedSkillSlot);
		Assert.True(gm.char0.CheckSkillCoolingDown(gm.char0.skillDataSmall.id));

		float mana = gm.char0.mana;
		right.OnButtonDown(1);
		World.Run(10);
		right.OnButtonUp(1);
		Assert.False(gm.char0.isChargingMedium);
		Assert.True(gm.char0.mana >= mana);
		AssertNoException();
	}
}
