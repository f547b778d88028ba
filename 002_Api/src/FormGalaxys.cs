/*
 * Drives the galaxy screen, where the player picks a star system and then one of its planets to
 * land on. OnEnable rebuilds progress counters and star state from CONFIG_GALAXY and
 * DATA_GAMESAVE, restores the saved star and planet, then shows the star map or the planet tab.
 * OpenTabStar lays out the selected star's planets, and ClickToStar and ClickToPlanet update the
 * detail panel. buttonNext moves from stars to planets, then to landing or to the change-planet
 * popup. The isFirstOpen flag controls whether re-clicking the current selection calls buttonNext.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormGalaxys : FormBase2
{
	public ScrollRect srStarSystem;

	/// <summary>
	/// Index of the star the saved current planet belongs to, or -1 when no planet is saved.
	/// </summary>
	public int idStarLanding;
	public int idStarSelect;
	/// <summary>
	/// Highest index of an unlocked star, set by RefreshCalculatorStar_Planet and used when the
	/// save names no star system.
	/// </summary>
	public int idStarOpenLast;
	public int idPlanetSelect;
	public int idPlanetLanding;

	public int starCompleted;
	public int starTotal;
	public int planetCompleted;
	public int planetTotal;
	public Text goldText;
	public Text diamondText;

	public Text nameStar;
	public Text completedStar;
	public Text inforStar;

	public Text namePlanet;
	public Text completedPlanet;
	public Text infoPlanet;
	public Text goldRewardPlanetText;
	public Text cubeRewardPlanetText;
	public Text starCompletedText;
	public Text planetCompletedText;

	public Text levelEmblemRewardText;
	public Image emblemRewardObj;
	public Image emblemRewardImage;

	public Image starCompletedImage;
	public Image planetCompletedImage;

	public Button button;

	public GameObject effectSelectedStar;
	public GameObject effectSelectedPlanet;
	public GameObject effectLandingStar;
	public GameObject effectLandingPlanet;

	public TweenScale twnScale_EffectSelectedStar;
	public TweenAlpha twnAlpha_EffectSelectedStar;
	public TweenScale twnScale_EffectSelectedPlanet;
	public TweenAlpha twnAlpha_EffectSelectedPlanet;

	public Star[] starObj;
	public Planet[] planetObj;

	public Image iconRaySun;
	public Image iconRaySun2;

	/// <summary>
	/// False while OnEnable or buttonNext set up the selection, so the Click methods do not call
	/// buttonNext or show the locked warning. Once it is true, clicking the already selected star
	/// or planet acts like pressing the button.
	/// </summary>
	public bool isFirstOpen;

	private static FormGalaxys _instance;
	/// <summary>
	/// Looked up once, on first access, and cached in _instance; later calls return the cached
	/// form.
	/// </summary>
	public static FormGalaxys instance
	{
		get
		{
			if (_instance == null)
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormGalaxys>()[0];
			return _instance;
		}
	}

	public void OnEnable()
	{
		isFirstOpen = false;

		// Must run before any star lookup below, because it assigns each starObj its id and name
		// from the config. Ids equal array indices, which the starObj[idStarLanding] indexing
		// relies on.
		RefreshCalculatorStar_Planet();
		starCompletedText.text = "Star :                         " + starCompleted + "/" + starTotal;
		planetCompletedText.text = "Planets :                " + planetCompleted + "/" + planetTotal;
		// For example, 2 completed stars of 5 give a fill of 0.4. The cast to float keeps the
		// division from truncating to 0.
		starCompletedImage.fillAmount = (float)starCompleted / starTotal;
		planetCompletedImage.fillAmount = (float)planetCompleted / planetTotal;

		goldText.text = Mathf.RoundToInt(ConfigManager.GetDailyGold()) + "";
		diamondText.text = Mathf.RoundToInt(ConfigManager.GetDailyDiamond()) + "";

		//Star landing
		if (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString() != "")
		{
			for (int i = 0; i < starObj.Length; i++)
			{
				// Star names hold the config "type" values set during the refresh, so this matches
				// the saved star system by its type string. If nothing matches, the id keeps its
				// earlier value.
				if (starObj[i].name == ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString())
				{
					idStarLanding = idStarSelect = starObj[i].id;
				}
			}

			//Planet landing
			for (int j = 0; j < planetObj.Length && j < ConfigManager.CONFIG_GALAXY[idStarLanding]["planets"].Count; j++)
			{
				// Planet names are read from the landing star's config by position, so only the
				// slots that star has planets for are named, as OpenTabStar shows them.
				planetObj[j].namePlanet = ConfigManager.CONFIG_GALAXY[idStarLanding]["planets"].GetKeyByIndex(j);
				if (planetObj[j].namePlanet == ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString())
				{
					idPlanetLanding = planetObj[j].id;
				}
			}

			// Placing the landing marker on starObj[idStarLanding] depends on star ids matching
			// their array positions.
			effectLandingStar.gameObject.SetActive(true);
			effectLandingStar.transform.position = starObj[idStarLanding].transform.position;

			// isFirstOpen is still false here, so this only selects the star and does not move on
			// to the planet tab.
			ClickToStar(starObj[idStarSelect]);
		}
		else
		{
			if (ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString() != "")
			{
				for (int i = 0; i < starObj.Length; i++)
				{
					if (starObj[i].name == ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString())
					{
						idStarSelect = starObj[i].id;
					}
				}
				// A star system is saved but no planet, so there is no landing marker to place.
				idStarLanding = -1;

				ClickToStar(starObj[idStarSelect]);
			}
			else
			{
				idStarLanding = idPlanetLanding = idStarSelect = idPlanetSelect = -1;
				// Nothing is saved, so the form falls back to the highest unlocked star.
				ClickToStar(starObj[idStarOpenLast]);
			}

			effectLandingStar.gameObject.SetActive(false);
			effectLandingPlanet.gameObject.SetActive(false);
		}

		// When the planet tab was open last time, it is rebuilt for the restored star. Otherwise
		// the star tab is shown.
		if (tabOpen == 2)
			OpenTabStar();
		else
		{
			tabObject[0].SetActive(true);
			tabObject[1].SetActive(false);
		}

		// Only from here on can a click on the current selection act as a second press of the
		// button.
		isFirstOpen = true;

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenGalaxyScreen);
	}

	public void buttonNext()
	{
		// Tab 2 is the planet view. From there the button lands, asks to change planet, or refuses
		// when the planet has no boss configured.
		if (tabOpen == 2)
		{
			//Kiem tra planet da mo chua
			if (idStarSelect >= 0 && idPlanetSelect >= 0 && string.IsNullOrEmpty(ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][idPlanetSelect]["boss"].ToString()))
			{
				PopUpWarning.instance.Show("UNEXPLORED", "This planet is not yet explored.\nPlease wait for the next update.");
				return;
			}

			// With no current planet, any unlocked selection lands directly. Otherwise landing is
			// only direct on the planet already occupied.
			if (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString() == "")
			{
				OpenFormLanding();
			}
			else
			{
				if (planetObj[idPlanetSelect].namePlanet == ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString())
				{
					OpenFormLanding();
				}
				else
				{
					OpenPopUpChangePlanet();
				}
			}
		}
		else
		{
			tabOpen = 2;

			// Clearing the flag stops the ClickToPlanet call inside OpenTabStar from calling this
			// method again. With tabOpen already 2, that call would open landing straight away.
			isFirstOpen = false;
			OpenTabStar();
			isFirstOpen = true;
		}
	}

	public void OpenTabStar()
	{
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EnterFirstStarSystem);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EnterSecondStarSystem);
		// The back tab is 1 once the PYRO system is unlocked, otherwise 0.
		TopBar.backTab = ConfigManager.DATA_GAMESAVE["galaxy"]["PYRO"]["isUnlocked"].ToBool() == true ? 1 : 0;
		tabObject[0].SetActive(false);
		tabObject[1].SetActive(true);

		//Đề phòng chọn planet, rồi quay lại chọn star khác, có planet đang select
		int earlierPlanetSelect = idPlanetSelect;

		iconRaySun.color = iconRaySun2.color = Color.yellow;

		// Each time the tab opens, the selected star's last configured planet is marked unlocked
		// in the save.
		ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].Count - 1]["isUnlocked"] = true;

		// Slots beyond the star's planet count are hidden. Each shown slot is styled as locked,
		// conquered or available.
		for (int i = 0; i < planetObj.Length; i++)
		{
			if (i < ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].Count)
			{
				planetObj[i].id = i;
				planetObj[i].imageCirclePath.SetActive(true);
				planetObj[i].gameObject.SetActive(true);
				planetObj[i].positionStatic.SetActive(true);

				planetObj[i].namePlanet = ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].GetKeyByIndex(i);

				// Slot 0 is the boss planet. Its boss icon is turned off again in the locked and
				// conquered branches, so it only stays visible while the boss is available.
				if (i == 0)
				{
					planetObj[i].imgBoss.gameObject.SetActive(true);
					planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(80f, 0f);
				}
				else
				{
					planetObj[i].imgBoss.gameObject.SetActive(false);
					planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(50f, 0f);
				}

				//Chua mo
				if (!ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isUnlocked"].ToBool())
				{
					planetObj[i].imgBase.SetAlpha(0.15f);
					planetObj[i].imgStatus.color = new Color(1f, 0.435f, 0.435f, 1f);
					planetObj[i].imgBoss.gameObject.SetActive(false);
					planetObj[i].imgCompleted.gameObject.SetActive(false);
					planetObj[i].imgLock.gameObject.SetActive(true);

					planetObj[i].txtNamePlanet.text = "";
					planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(75f, 0f);
				}
				//Đã chinh phục, hoặc đã bị phá huỷ
				else if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][i]["isConquered"].ToBool())
				{
					planetObj[i].imgBase.SetAlpha(0.08f);
					planetObj[i].imgStatus.color = new Color(0.3725f, 0.9058f, 0.247f, 0.5f);
					planetObj[i].imgBoss.gameObject.SetActive(false);
					planetObj[i].imgCompleted.gameObject.SetActive(true);
					planetObj[i].imgLock.gameObject.SetActive(false);

					planetObj[i].txtNamePlanet.text = "";
					planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(75f, 0f);
				}
				//Chua di chuyen den, chua chinh phuc, ma da mo cho di chuyen den
				else
				{
					planetObj[i].imgBase.SetAlpha(0.15f);
					planetObj[i].imgStatus.color = new Color(0.427f, 0.8196f, 1f, 1f);
					planetObj[i].imgCompleted.gameObject.SetActive(false);
					planetObj[i].imgLock.gameObject.SetActive(false);

					planetObj[i].txtNamePlanet.SetAlpha(1f);

					if (i == 0)
						planetObj[i].txtNamePlanet.text = "BOSS";
					else
						planetObj[i].txtNamePlanet.text = ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"].GetKeyByIndex(i);

					// Each available planet overwrites this value, so the last available slot
					// wins. For example, with 4 planets where 0 is locked, 1 is conquered and 2
					// and 3 are open, the selection ends at 3.
					idPlanetSelect = i;
				}
				planetObj[i].txtNamePlanet.GetComponent<ContentSizeFitterHelper>().ResetCaculator();
				planetObj[i].icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/PlanetIcons/" + ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][i]["type"].ToString());
			}
			else
			{
				planetObj[i].imageCirclePath.SetActive(false);
				planetObj[i].gameObject.SetActive(false);
				planetObj[i].positionStatic.SetActive(false);
			}
		}

		// A planet chosen earlier is kept if its slot is still shown for this star, even when it
		// is not the last available one.
		if (earlierPlanetSelect != -1 && planetObj[earlierPlanetSelect].gameObject.activeSelf)
			idPlanetSelect = earlierPlanetSelect;
		
		// The landed planet takes precedence when the selected star is the one landed on.
		if (idStarLanding == idStarSelect)
		{
			idPlanetSelect = idPlanetLanding;
			effectLandingPlanet.gameObject.SetActive(true);
			effectLandingPlanet.GetComponent<AttachTransform>().target = planetObj[idPlanetLanding].transform;
		}

		// If no planet was available or earlier selected, the boss slot is selected.
		if (idPlanetSelect == -1)
			idPlanetSelect = 0;

		ClickToPlanet(planetObj[idPlanetSelect]);

		// Centers the scrolled star system view both ways.
		srStarSystem.horizontalNormalizedPosition = 0.5f;
		srStarSystem.verticalNormalizedPosition = 0.5f;
	}

	public void ClickToStar(Star starSelected)
	{
		// Ids outside the starObj range are ignored, and no state changes.
		if (starObj.Length > starSelected.id && starSelected.id >= 0)
		{
			//TutorialActionGUI
			if (starSelected.id == 1)
				TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectSecondStarSystem);

			effectSelectedStar.transform.position = starObj[starSelected.id].transform.position;

			twnScale_EffectSelectedStar.PlayFromStart();
			twnAlpha_EffectSelectedStar.PlayFromStart();

			nameStar.text = starObj[starSelected.id].name;
			inforStar.text = starObj[starSelected.id].info;

			if (starObj[starSelected.id].isOpen)
			{
				button.interactable = true;
				// idStarSelect is only updated at the end, so this compares against the previous
				// selection. Clicking the already selected open star acts as pressing the button.
				if (starSelected.id == idStarSelect && isFirstOpen)
					buttonNext();
				completedStar.text = "";
			}
			else
			{
				button.interactable = false;
				completedStar.text = "(Locked)";
			}
			// Completed overrides both the empty and the "(Locked)" status text.
			if (starObj[starSelected.id].isCompleted)
				completedStar.text = "(Completed)";

			idStarSelect = starSelected.id;
		}
	}
	public void ClickToPlanet(Planet planetSelected)
	{
		if (planetObj.Length > planetSelected.id && planetSelected.id >= 0)
		{
			// Parenting the marker to the planet's static anchor and zeroing its local position
			// keeps the marker on that planet.
			effectSelectedPlanet.transform.SetParent(planetObj[planetSelected.id].positionStatic.transform);
			effectSelectedPlanet.transform.localPosition = new Vector3(0, 0, 0);

			twnScale_EffectSelectedPlanet.PlayFromStart();
			twnAlpha_EffectSelectedPlanet.PlayFromStart();

			if (planetSelected.id == 0)
				namePlanet.text = "STAR BOSS";
			else
				namePlanet.text = planetObj[planetSelected.id].namePlanet;

			// The status checks below run in order, and later matches overwrite earlier ones. The
			// priority is Locked, then Defeated Boss, then Completed or Weakened.
			completedPlanet.text = "";

			//Chua mo planet
			if (!ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isUnlocked"].ToBool())
			{
				completedPlanet.text = "(Locked)";
			}
			//Da kill boss
			if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("bossKills"))
			{
				if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["bossKills"].ToInt() > 0)
					completedPlanet.text = "(Defeated Boss)";
			}

			//Da complete planet
			if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("isConquered") && ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isConquered"].ToBool())
			{
				completedPlanet.text = "(Completed)";
			}
			//Neu planet la boss va no da yeu (tat ca enemy random tren star nay da bi tieu diet)
			else if (planetSelected.id == 0 && starObj[idStarSelect].planetCompletedAmount >= ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"].Count - 1)
			{
				completedPlanet.text = "(Weakened)";
			}

			// Reads this planet's map prefab, named "{star}_{planet}" such as "2_3", to find the
			// boss and count the enemies.
			PlanetMap planet = Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/" + idStarSelect + "_" + planetSelected.id).GetComponent<PlanetMap>();
			string txtMoreInfor = "\nBoss: " + ConfigManager.CONFIG_CHARACTERS[planet.GetBoss().heroId]["name"].ToString();
			int enemyAmount = 0;
			// Only nodes with a hero id count as enemies. With 7 such nodes and 3 saved defeats,
			// the text reads "Defeated: 3/7".
			for (int i = 0; i < planet.nodes.Length; i++)
			{
				if (!string.IsNullOrEmpty(planet.nodes[i].heroId))
				{
					enemyAmount++;
				}
			}

			if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id].ContainsKey("defeatedEnemies"))
				infoPlanet.text = "Defeated: " + ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["defeatedEnemies"].Count + "/" + enemyAmount;
			else
				infoPlanet.text = "Defeated: 0/" + enemyAmount;

			infoPlanet.text += txtMoreInfor;
			goldRewardPlanetText.text = "+" + ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id]["dailyGold"].ToString();

			// The emblem reward appears only when the planet config has a dropType, which indexes
			// the emblem list.
			if (ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id].ContainsKey("dropType"))
			{
				emblemRewardObj.gameObject.SetActive(true);
				emblemRewardImage.sprite = GUIManager2.instance.listEmblemBase[ConfigManager.CONFIG_GALAXY[idStarSelect]["planets"][planetSelected.id]["dropType"].ToInt()].iconEmblemBlack;
			}
			else
				emblemRewardObj.gameObject.SetActive(false);

			if (ConfigManager.DATA_GAMESAVE["galaxy"][idStarSelect]["planets"][planetSelected.id]["isUnlocked"].ToBool())
			{
				button.interactable = true;
				// Clicking the selected unlocked planet again, after setup, moves on to landing or
				// to the change-planet popup through buttonNext.
				if (planetSelected.id == idPlanetSelect && isFirstOpen)
					buttonNext();
			}
			else
			{
				button.interactable = false;

				if (planetSelected.id == idPlanetSelect && isFirstOpen)
					PopUpWarning.instance.Show("LOCKED", "Defeat previous planet's boss to unlock this planet.");
			}

			idPlanetSelect = planetSelected.id;
		}
	}

	public void RefreshCalculatorStar_Planet()
	{
		// Counters are reset first because OnEnable calls this again on every open.
		starCompleted = 0;
		starTotal = 0;
		planetCompleted = 0;
		planetTotal = 0;

		starTotal = ConfigManager.CONFIG_GALAXY.Count;

		// Fills star data by config index, so starObj needs at least as many entries as
		// CONFIG_GALAXY.
		for (int i = 0; i < ConfigManager.CONFIG_GALAXY.Count; i++)
		{
			planetTotal += ConfigManager.CONFIG_GALAXY[i]["planets"].Count;

			starObj[i].id = i;
			starObj[i].name = starObj[i].nameStar = ConfigManager.CONFIG_GALAXY[i]["type"].ToString();
			starObj[i].planetAmount = ConfigManager.CONFIG_GALAXY[i]["planets"].Count;
		}

		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["galaxy"].Count; i++)
		{
			starObj[i].isOpen = ConfigManager.DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool();
			starObj[i].isBossKilled = ConfigManager.DATA_GAMESAVE["galaxy"][i]["finalBossKilled"].ToBool();
			starObj[i].planetCompletedAmount = 0;

			//Calculate planet completed
			for (int j = 0; j < ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++)
			{
				if (ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"].ToBool())
				{
					starObj[i].planetCompletedAmount++;
					planetCompleted++;
				}
				else if (j == 0 && ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["bossKills"].ToInt() > 0)
				{
					ConfigManager.DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"] = true;

					starObj[i].planetCompletedAmount++;
					planetCompleted++;
				}
			}

			// A star counts as completed only when all its planets are conquered and its final
			// boss is killed.
			if (starObj[i].planetCompletedAmount == starObj[i].planetAmount && starObj[i].isBossKilled)
			{
				starObj[i].isCompleted = ConfigManager.DATA_GAMESAVE["galaxy"][i]["finalBossKilled"].ToBool();
				starCompleted++;
			}

			starObj[i].ShowStar();
			starObj[i].info = "Defeated: " + starObj[i].planetCompletedAmount + "/" + starObj[i].planetAmount + "\n" + "Complete: Unlock hero slot\n";

			// Later unlocked stars overwrite idStarOpenLast, so it ends at the highest unlocked
			// index.
			if (starObj[i].isOpen)
			{
				idStarOpenLast = i;
				starObj[i].info += "\n(Complete all planets and defeat the Star Boss to complete)";
			}
			else
				starObj[i].info += "\n(Defeat last Star Boss to unlock this one)";
		}
	}
	public void OpenFormLanding()
	{
		// The landing form reads the target star and planet from these static indices, so they are
		// set before the form switch.
		FormLanding.sttStar = idStarSelect;
		FormLanding.sttPlanet = idPlanetSelect;

		ChangeForm(FormLanding.instance);
	}
	public void OpenPopUpChangePlanet()
	{
		// The flag is set before Open so the popup treats this as a change of planet.
		PopUpLeavePlanet.instance.isChangePlanet = true;
		PopUpLeavePlanet.instance.Open();
	}
}
