using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// One node of a planet map (on the same object as its Node button). The map prefab says what the
/// node is: an enemy (heroId set; the boss keeps its hero, others get a random one per landing),
/// an item pick-up (itemId), or a mystery node whose stat buff is rolled per landing. Rolled
/// enemies and buffs are kept in the planet's save ("enemies", "buffs") until the planet is left.
/// </summary>
public class GalaxyEnemyNode : MonoBehaviour
{
	public string nodeGID;
	public string heroId;
	public bool isBoss;
	public bool isSystemBoss;
	public int level;
	public int upgrade;
	public float powerMult = 1f;
	public int powerRating;

	public NodeItem itemId;
	public int itemQuantity;

	public float buffHealthAmount;
	public float buffManaAmount;
	public float buffArmorAmount;
	public float buffResistAmount;
	public float buffMeleeAmount;
	public float buffSpellAmount;
	public float buffCritRateAmount;
	public float buffCritMultAmount;

	public GalaxyEnemyNode[] nextNodes;
	public PlanetMap planet;

	public Image imgCore;
	public GameObject basicObj;
	public GameObject detailObj;
	public Image imgItemTrap;
	public Image imgClass;
	public Image imgAvatar;
	public Image starList;
	public GameObject xMark;
	public GameObject currentPathLink;
	public Text textName;
	public Text textPower;
	public Text textNameBoss2;
	public TweenAlpha twnAlpha_reward;
	public TweenPosition twnPos_reward;

	static readonly string[] buffStats = { "Health", "Mana", "Armor", "Resist", "Melee", "Spell", "CritRate", "CritMult" };

	public void RandomizeAll(JsonData planetData)
	{
		if (!string.IsNullOrEmpty(heroId)) {
			RandomizeEnemy(planetData);
		} else if (itemId == NodeItem.NONE) {
			RandomizeBuff(planetData);
		}
	}

	void RandomizeEnemy(JsonData planetData)
	{
		if (!planetData.ContainsKey("enemies")) {
			planetData["enemies"] = new JsonData();
		}
		JsonData enemies = planetData["enemies"];
		if (!enemies.ContainsKey(name)) {
			enemies[name] = new JsonData();
			enemies[name]["defeats"] = 0;
			enemies[name]["highscore"] = 0;
		}
		JsonData enemyData = enemies[name];
		if (!enemyData.ContainsKey("enemyId") || string.IsNullOrEmpty(enemyData["enemyId"].ToString())) {
			enemyData["enemyId"] = isBoss ? heroId : ConfigManager.GetRandomHeroId();
		}
		heroId = enemyData["enemyId"].ToString();
	}

	void RandomizeBuff(JsonData planetData)
	{
		if (!planetData.ContainsKey("buffs")) {
			planetData["buffs"] = new JsonData();
		}
		JsonData buffs = planetData["buffs"];
		if (!buffs.ContainsKey(name)) {
			// One stat, up or down by 5, 10 or 15 percent.
			float amount = Random.Range(1, 4) * 0.05f * (Random.value < 0.5f ? -1f : 1f);
			buffs[name] = new JsonData();
			buffs[name][buffStats[Random.Range(0, buffStats.Length)]] = amount;
		}
		buffHealthAmount = buffManaAmount = buffArmorAmount = buffResistAmount = 0;
		buffMeleeAmount = buffSpellAmount = buffCritRateAmount = buffCritMultAmount = 0;
		string statId = buffs[name].GetKeyByIndex(0);
		float value = buffs[name][0].ToFloat();
		switch (statId) {
		case "Health": buffHealthAmount = value; break;
		case "Mana": buffManaAmount = value; break;
		case "Armor": buffArmorAmount = value; break;
		case "Resist": buffResistAmount = value; break;
		case "Melee": buffMeleeAmount = value; break;
		case "Spell": buffSpellAmount = value; break;
		case "CritRate": buffCritRateAmount = value; break;
		case "CritMult": buffCritMultAmount = value; break;
		}
	}

	public void RefreshPowerRating()
	{
		powerRating = string.IsNullOrEmpty(heroId) ? 0 : HeroStats.GetEnemyHeroStats(heroId, GameType.Galaxy, null, this).powerRating;
	}

	/// <summary>
	/// Fills the node's detail: the enemy's name, power, avatar, class and level stars, or the
	/// item's icon, and the cross on enemies already beaten on this planet.
	/// </summary>
	public void Render()
	{
		if (!string.IsNullOrEmpty(heroId)) {
			JsonData heroConfig = ConfigManager.CONFIG_CHARACTERS[heroId];
			textName.text = heroConfig["name"].ToString();
			textPower.text = powerRating.ToString();
			imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + heroId);
			imgClass.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + heroConfig["type"].ToInt());
			starList.rectTransform.sizeDelta = new Vector2(40 * level, starList.rectTransform.sizeDelta.y);
			textNameBoss2.gameObject.SetActive(isBoss);
			textNameBoss2.text = heroConfig["name"].ToString();
		} else if (itemId != NodeItem.NONE) {
			imgItemTrap.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + itemId.ToString());
		}
		JsonData planetSave = ConfigManager.DATA_GAMESAVE["galaxy"][planet.systemId]["planets"][planet.planetId];
		xMark.SetActive(planetSave["currentDefeatedEnemies"].ContainsString(name));
	}
}
