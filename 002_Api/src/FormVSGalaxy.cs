using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Pre-fight screen of a galaxy enemy node: the enemy, the landed team with its health, and the
/// potions usable before the fight (itemGeneral[0] heals, itemGeneral[1] revives, any further group
/// holds boosters for the next fight). Fight starts the match with the selected team hero.
/// </summary>
public class FormVSGalaxy : FormBase2
{
	public GalaxyEnemyNode enemy;

	public Text nameEnemy;
	public Text powerEnemy;
	public Image imageEnemy;
	public Image classEnemy;

	public CardHero[] heroMyTeam;
	public int idHeroSelected = -1;

	public ListItemChild[] itemGeneral;
	public Button fightButton;

	private static FormVSGalaxy _instance;
	public static FormVSGalaxy instance {
		get {
			if (_instance == null) {
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormVSGalaxy>()[0];
			}
			return _instance;
		}
	}

	void OnEnable()
	{
		JsonData heroConfig = ConfigManager.CONFIG_CHARACTERS[enemy.heroId];
		nameEnemy.text = heroConfig["name"].ToString();
		powerEnemy.text = enemy.powerRating.ToString();
		imageEnemy.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + enemy.heroId);
		classEnemy.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + heroConfig["type"].ToInt());

		// The last hero sent in stays selected while it can fight; otherwise the first one that can.
		if (!CanFight(idHeroSelected)) {
			idHeroSelected = -1;
			for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count && idHeroSelected < 0; i++) {
				if (CanFight(i)) {
					idHeroSelected = i;
				}
			}
		}
		for (int i = 0; i < itemGeneral.Length; i++) {
			itemGeneral[i].GetComponent<Toggle>().isOn = false;
			itemGeneral[i].tableListItem.SetActive(false);
		}
		Refresh();

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectFirstEnemy);
		if (enemy.isBoss) {
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectPlanetBoss);
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectPlanetBoss_second);
		}
	}

	static bool IsHeroSlot(int slot)
	{
		return slot >= 0 && slot < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count
			&& !ConfigManager.DATA_GAMESAVE["teamHeroes"][slot].ToString().In("", "Locked", "Empty");
	}

	static bool CanFight(int slot)
	{
		return IsHeroSlot(slot) && ConfigManager.DATA_GAMESAVE["teamHealth"][slot].ToFloat() > 0;
	}

	/// <summary>
	/// Redraws the team cards and the potion counts; a potion can be tapped only while owned.
	/// </summary>
	public void Refresh()
	{
		JsonData teamHeroes = ConfigManager.DATA_GAMESAVE["teamHeroes"];
		for (int i = 0; i < heroMyTeam.Length; i++) {
			bool isHero = IsHeroSlot(i);
			heroMyTeam[i].idCard = i;
			heroMyTeam[i].openObject.SetActive(isHero);
			heroMyTeam[i].lockObject.SetActive(i < teamHeroes.Count && teamHeroes[i].ToString() == "Locked");
			heroMyTeam[i].nullObject.SetActive(!isHero && !heroMyTeam[i].lockObject.activeSelf);
			heroMyTeam[i].activeObj.SetActive(i == idHeroSelected);
			if (isHero) {
				string heroId = teamHeroes[i].ToString();
				heroMyTeam[i].idHero = heroId;
				heroMyTeam[i].imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroFull/FormLanding/" + heroId);
				heroMyTeam[i].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[heroId]["type"].ToInt());
				heroMyTeam[i].powerUp.text = HeroStats.GetPlayerHeroStats(heroId, GameType.Galaxy, enemy.heroId).powerRating + string.Empty;
				heroMyTeam[i].healthBar.fillAmount = ConfigManager.DATA_GAMESAVE["teamHealth"][i].ToFloat();
			}
		}

		for (int g = 0; g < itemGeneral.Length; g++) {
			itemGeneral[g].GetComponent<Toggle>().interactable = true;
			for (int i = 0; i < itemGeneral[g].itemChild.Length; i++) {
				int amount = ConfigManager.GetInventoryItemQuantity(itemGeneral[g].itemChild[i].nameKey);
				itemGeneral[g].itemChild[i].amountText.text = amount.ToString();
				itemGeneral[g].itemChild[i].GetComponent<Button>().interactable = amount > 0;
			}
		}
		fightButton.interactable = CanFight(idHeroSelected);
	}

	public void OnClickHeroCard(CardHero card)
	{
		if (IsHeroSlot(card.idCard)) {
			idHeroSelected = card.idCard;
			Refresh();
			if (!CanFight(card.idCard)) {
				TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Select_KOHero);
			}
		}
	}

	/// <summary>
	/// Opens or closes a potion group's list, as its toggle says.
	/// </summary>
	public void OnToggleItemGeneral(int index)
	{
		bool isOn = itemGeneral[index].GetComponent<Toggle>().isOn;
		itemGeneral[index].tableListItem.SetActive(isOn);
		if (isOn) {
			// The list shows the potions owned now, such as one the tutorial has just given.
			Refresh();
			TutorialManagerGUI.OnFinishAction(index == 0 ? TutorialActionGUI.OpenHealMenu : TutorialActionGUI.OpenReviveMenu);
		}
	}

	/// <summary>
	/// Uses one potion on the selected hero. A heal potion restores its "healAmount" share of
	/// health to a living, hurt hero; a revive potion brings a defeated hero back with that share,
	/// once per landing; other potions are boosters for the next fight.
	/// </summary>
	public void OnClickItem(ItemConsumable item)
	{
		string itemId = item.nameKey;
		int group = System.Array.IndexOf(itemGeneral, item.itemFather);
		JsonData teamHealth = ConfigManager.DATA_GAMESAVE["teamHealth"];
		int slot = idHeroSelected;
		if (group == 0 || group == 1) {
			if (!IsHeroSlot(slot)) {
				PopUpWarning.instance.Show("NO HERO", "Select a hero first.");
				return;
			}
			float health = teamHealth[slot].ToFloat();
			float amount = ConfigManager.mergedInventoryConfig[itemId]["healAmount"].ToFloat();
			if (group == 0) {
				if (health <= 0 || health >= 1) {
					PopUpWarning.instance.Show("CANNOT HEAL", health <= 0 ? "This hero is defeated. Revive it first." : "This hero is at full health.");
					return;
				}
				teamHealth[slot] = Mathf.Min(1f, health + amount);
			} else {
				if (health > 0 || ConfigManager.DATA_GAMESAVE["teamRevived"][slot].ToInt() > 0) {
					PopUpWarning.instance.Show("CANNOT REVIVE", health > 0 ? "This hero is not defeated." : "This hero has already been revived on this planet.");
					return;
				}
				teamHealth[slot] = Mathf.Min(1f, amount);
				ConfigManager.DATA_GAMESAVE["teamRevived"][slot] = ConfigManager.DATA_GAMESAVE["teamRevived"][slot].ToInt() + 1;
			}
		} else {
			ConfigManager.UseBooster(itemId);
		}
		// Takes the potion out of the inventory and saves.
		ConfigManager.AddItemToInventory(itemId, -1);
		Refresh();
		if (group == 0) {
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.UseHeal);
		} else if (group == 1) {
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.UseRevive);
		}
	}

	public void OnClickFight()
	{
		if (!CanFight(idHeroSelected)) {
			PopUpWarning.instance.Show("NO HERO", "This hero is defeated. Revive it or choose another hero.");
			return;
		}
		string heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][idHeroSelected].ToString();

		GameManager.selectedStarSystemIndex = FormLanding.sttStar;
		GameManager.selectedStarSystem = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(FormLanding.sttStar);
		GameManager.selectedPlanetIndex = FormLanding.sttPlanet;
		GameManager.selectedPlanet = ConfigManager.CONFIG_GALAXY[FormLanding.sttStar]["planets"].GetKeyByIndex(FormLanding.sttPlanet);
		GameManager.isPlanetBoss = enemy.isBoss;
		GameManager.isSystemBoss = enemy.isSystemBoss;
		GameManager.teamHeroIndex = idHeroSelected;
		GameManager.aiExpLevel = enemy.level;
		GameManager.aiUpgradeLevel = enemy.upgrade;

		// A lost fight leaves the enemy's health in the save; a different enemy starts fresh.
		if (ConfigManager.DATA_GAMESAVE["currentNodeId"].ToString() != enemy.name) {
			ConfigManager.DATA_GAMESAVE["currentEnemyHealth"] = 1;
		}
		// The result flow (GameManager, FormLanding) moves the player to this node after a win.
		ConfigManager.DATA_GAMESAVE["currentNodeId"] = enemy.name;
		ConfigManager.DATA_GAMESAVE["currentNodeGID"] = enemy.nodeGID;
		ConfigManager.DATA_GAMESAVE["character"] = heroId;
		ConfigManager.SaveGame();

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenActionPhase);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.FightFirstEnemy);

		GUIManager2.instance.StartGame(GameType.Galaxy,
			ConfigManager.baseMapIds[Random.Range(0, ConfigManager.baseMapIds.Length)],
			HeroStats.GetPlayerHeroStats(heroId, GameType.Galaxy, enemy.heroId),
			HeroStats.GetEnemyHeroStats(enemy.heroId, GameType.Galaxy, heroId, enemy));
	}
}
