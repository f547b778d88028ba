/*
 * Builds the hero roster screen from the save data. Each time the form is enabled, the saved
 * bosses are split into unlocked and locked id lists, and the factory makes one card per boss.
 * ShowHeroCards fills the unlocked cards first and the locked ones after them. Each card's toggle
 * calls ShowHeroActive, which stores the selected card and hero in idCardActive and idHeroActive
 * and fills the detail panel from the character config. OpenFormPowerUp then passes idHeroActive
 * to FormUpdate, so a hero must have been shown first.
 */
using UnityEngine;
using EvneLin;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using System.Linq;

public class FormHero : FormBase2
{
	#region Form Hero
	public Hero2DAnim h2a;
	/// <summary>
	/// Index into cardHero of the selected card. It is kept between openings, so OnEnable reselects
	/// the same position, and it must stay below the boss count.
	/// </summary>
	public int idCardActive;
	public string idHeroActive;
	public Text nameHero;
	public Image imageEmblem;
	public Button buttonUpgrade;
	public Image[] pointInfoCore;
	public Text introduceHero;
	public Vector3 posCenterHex;
	public float distanceHex;
	public GameObject[] imagePoint;
	public Image sortName;
	public Image sortPower;
	public GameObject tableInfo;

	public RectTransform listHeroScroll;
	public FactoryObject factoryHero;
	public CardHero[] cardHero;
	public CardCube[] infoSkill;
	public List<string> listHeroUnlock;
	public List<string> listHeroLock;
	public bool isOpenSortTab;
	public bool isFrist;

	private static FormHero _instance;
	/// <summary>
	/// The form is looked up once with the EvneLin helper, its first result is taken, and it is
	/// cached in _instance for later calls.
	/// </summary>
	public static FormHero instance
	{
		get
		{
			if (!_instance)
			{
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormHero>()[0];
			}
			return _instance;
		}
	}

	/// <summary>
	/// Flips isOpenSortTab and shows or hides both sort buttons to match it.
	/// </summary>
	public void openSortTab()
	{
		if (!isOpenSortTab)
		{
			sortName.gameObject.SetActive(true);
			sortPower.gameObject.SetActive(true);
			isOpenSortTab = true;
		}
		else
		{
			sortName.gameObject.SetActive(false);
			sortPower.gameObject.SetActive(false);
			isOpenSortTab = false;
		}
	}

	void OnEnable()
	{
		// The list of newly unlocked heroes is reset to an empty JSON array each time the screen
		// opens.
		ConfigManager.DATA_GAMESAVE["newHeroUnlock"] = JsonMapper.ToObject("[]");
		listHeroLock = new List<string>();
		listHeroUnlock = new List<string>();
		// One card object is made per saved boss, and the card array gets the same size, so its
		// indices line up with factoryHero.listComponents.
		factoryHero.CreateObj(ConfigManager.DATA_GAMESAVE["bosses"].Count);
		cardHero = new CardHero[ConfigManager.DATA_GAMESAVE["bosses"].Count];
		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
		{
			if (!ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
			{
				listHeroLock.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}
			else
			{
				listHeroUnlock.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}
		}
		// Unlocked heroes take indices 0 to n-1 and locked ones follow; with 3 unlocked and 2
		// locked, the locked cards land at indices 3 and 4.
		ShowHeroCards(0,listHeroUnlock,true);
		ShowHeroCards(listHeroUnlock.Count,listHeroLock,false);
		ShowHeroActive(cardHero[idCardActive]);

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenHero);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenHero_emblem);
	}

	public void ShowHeroCards(int idStart,List<string> listHero,bool isUnlock)
	{
		for (int i = 0; i < listHero.Count; i++)
		{
			if (!isUnlock)
			{
				// Each locked hero has its saved exp set to 0 whenever the cards are built.
				ConfigManager.DATA_GAMESAVE["bosses"][listHero[i]]["exp"] = 0;
			}

			cardHero[idStart + i] = factoryHero.listComponents[idStart + i].GetComponent<CardHero>();
			cardHero[idStart + i].idCard = idStart + i;
			cardHero[idStart + i].idHero = listHero[i];
			// The background and frame sprites are looked up by the hero's rare value; the frame
			// uses the same name with "Frame" appended.
			cardHero[idStart + i].background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["rare"].ToString());
			cardHero[idStart + i].frame.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["rare"].ToString() + "Frame");

			cardHero[idStart + i].imageHero.sprite = ConfigManager.GetHeroSprite(listHero[i], HeroSprite.Portrait);
			cardHero[idStart + i].lockObject.SetActive(!isUnlock);
			cardHero[idStart + i].openObject.SetActive(isUnlock);
			cardHero[idStart + i].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[listHero[i]]["type"].ToInt());
			cardHero[idStart + i].powerUp.text = HeroStats.GetPlayerHeroStats(listHero[i], GameType.Versus).powerRating + "";
			// The star strip is 40 units wide per hero level and 48 high, so level 3 gives 120 by
			// 48.
			cardHero[idStart + i].star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(listHero[i]),48);

			var card = cardHero[idStart + i];
			// The card is copied into a local so each listener keeps its own card, not the shared
			// loop index. A reused card drops the listener of its last opening first.
			cardHero[idStart + i].toggle.onValueChanged.RemoveAllListeners();
			cardHero[idStart + i].toggle.onValueChanged.AddListener((bool a) => ShowHeroActive(card));
			// Every card joins the factory's ToggleGroup, so at most one card is on at a time.
			cardHero[idStart + i].toggle.group = factoryHero.GetComponent<ToggleGroup>();
			// The attention icon shows when the level reached by the saved exp is higher than the
			// hero's current level.
			if ((int)ConfigManager.GetHeroLevelByExp(listHero[i]) > ConfigManager.GetHeroLevel(listHero[i]))
			{
				cardHero[idStart + i].icon_Attention.SetActive(true);
			}
			else
			{
				cardHero[idStart + i].icon_Attention.SetActive(false);
			}
		}
	}

	public void ShowHeroActive(CardHero card)
	{
		// The hero id is read back through cardHero by the card's index, so the card passed in
		// must be the one stored at that index.
		var heroId = cardHero[card.idCard].idHero;
		idCardActive = card.idCard;
		idHeroActive = heroId;
		h2a.Show(heroId, true);
		nameHero.text = ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString();
		introduceHero.text = ConfigManager.CONFIG_CHARACTERS[heroId]["introDesc"].ToString();
		// Each stat bar keeps its height and is 45 units wide per config point, so an Attack of 4
		// gives a width of 180. The six bars follow the order Attack, Defense, Range,
		// Combo_Skills, Area_Control, Control_Difficulty.
		pointInfoCore[0].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Attack"].ToFloat() * 45, pointInfoCore[0].rectTransform.sizeDelta.y);
		pointInfoCore[1].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Defense"].ToFloat() * 45, pointInfoCore[1].rectTransform.sizeDelta.y);
		pointInfoCore[2].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Range"].ToFloat() * 45, pointInfoCore[2].rectTransform.sizeDelta.y);
		pointInfoCore[3].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Combo_Skills"].ToFloat() * 45, pointInfoCore[3].rectTransform.sizeDelta.y);
		pointInfoCore[4].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Area_Control"].ToFloat() * 45, pointInfoCore[4].rectTransform.sizeDelta.y);
		pointInfoCore[5].rectTransform.sizeDelta = new Vector2(ConfigManager.CONFIG_CHARACTERS[heroId]["Control_Difficulty"].ToFloat() * 45, pointInfoCore[5].rectTransform.sizeDelta.y);
		// A non-empty emblem entry is parsed as an integer index into GUIManager2's emblem list;
		// an empty one hides the image.
		if (ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString() != string.Empty)
		{
			imageEmblem.enabled = true;
			var idEmblem = int.Parse(ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString());
			imageEmblem.sprite = GUIManager2.instance.listEmblemBase[idEmblem].iconEmblem;
		}
		else
		{
			imageEmblem.enabled = false;
		}
		// Locked heroes can still be viewed, but the upgrade button is disabled for them.
		buttonUpgrade.interactable = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["unlocked"].ToBool();

		// Skill entry i maps to the config key skill_(i+1), so entry 0 reads skill_1. The same
		// skill name fills both name texts.
		for (int i = 0; i < infoSkill.Length; i++)
		{
			infoSkill[i].nameFather.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["nameSkill"].ToString();
			infoSkill[i].nameCube.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["nameSkill"].ToString();
			infoSkill[i].info.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_" + (i + 1)]["info"].ToString();
		}
	}


	public void OpenFormPowerUp()
	{
		// The selected hero is passed through a static field on FormUpdate before the form
		// switches.
		FormUpdate.idHeroActive = idHeroActive;
		ChangeForm(FormUpdate.instance);
	}	

	
	public void OpenTableInfo()
	{
		tableInfo.SetActive (true);
	}

	public void CloseTableInfo()
	{
		tableInfo.SetActive(false);
	}
	#endregion
}
