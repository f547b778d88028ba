/*
 * Runs the reward spin for one box. OnEnable reads the static idCube and builds
 * cubeComponentInfoList, a weighted table in which each component owns the range
 * startWeight..endWeight within 1..totalWeight. spinCubeMisc shows the spin view and blocks top
 * bar input, and StopSpin sets the shared CubeComponentSpin.isStop flag once. The reward is the
 * table entry named by cubeComponentSpin[INDEX_CARD_REWARD].indexReward. SaveDataReward pays the
 * cost and grants the reward, and SpinCompleted shows it using the expDuplicated and
 * compensatedHero values that SaveDataReward sets, so it must run after it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weighted reward entry. The inclusive range startWeight..endWeight is matched against a roll
/// in GetIndexReward, and expDuplicated holds the exp given for a duplicate hero on the latest
/// grant.
/// </summary>
public class CubeComponentInfo
{
	public String key;
	public String type;
	public String nameDisplay;
	public int weight;
	public int startWeight;
	public int endWeight;
	public int expDuplicated;
}

public class FormCubeSpin : FormBase2
{

	public Text txtTapToStop;
	public TweenAlpha twnAlpha_Flash;

	public int amount;
	/// <summary>
	/// Sum of the counted weights and the top of the roll range.
	/// </summary>
	public int totalWeight;
	public Image imageCube;
	public Text amountCube;
	public Text nameCube;
	public Text infoCube;
	public GameObject cubeObj;
	public GameObject spinCube;
	public CubeComponentSpin[] cubeComponentSpin;
	/// <summary>
	/// Static, and rebuilt from empty on each OnEnable.
	/// </summary>
	public static List<CubeComponentInfo> cubeComponentInfoList; 
	/// <summary>
	/// Index into cubeComponentSpin of the card whose indexReward names the reward; SaveDataReward
	/// and SpinCompleted both read it.
	/// </summary>
	public static int INDEX_CARD_REWARD;
	
	#region instance
	private static FormCubeSpin _instance;
	public static FormCubeSpin instance
	{
		get
		{
			if (FormCubeSpin._instance == null)
			{
				FormCubeSpin._instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormCubeSpin>()[0];
			}
			return FormCubeSpin._instance;
		}
	}
	#endregion

	/// <summary>
	/// Config and save key of the box being spun; FormCube sets it before switching here.
	/// </summary>
	public static string idCube = null;

	private void OnDisable()
	{
		// Restores the top bar input that spinCubeMisc blocks, in case the screen closes mid-spin.
		TopBar.instance.cgAll.blocksRaycasts = true;
	}

	public void OnEnable()
	{
		txtTapToStop.text = "TAP TO STOP";
		txtTapToStop.color = Color.white;
		twnAlpha_Flash.enabled = false;
		twnAlpha_Flash.GetComponent<Image>().SetAlpha(0);
		cubeObj.SetActive(true);
		spinCube.SetActive(false);
		// Resetting here makes the weight ranges start at 1 again on every enable.
		totalWeight = 0;
		cubeComponentInfoList = new List<CubeComponentInfo>();
		imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + idCube);
		amount = ConfigManager.DATA_GAMESAVE["gacha"][idCube].ToInt();
		amountCube.text = "x" + amount;
		nameCube.text = ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["name"].ToString();
		infoCube.text = ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["shortDesc"].ToString();
		// The outer loop walks the component types and the inner loop walks the keys of each type
		// with their weights.
		for (int i = 0; i < ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["component"].Count; i++)
	{
		for (int j = 0; j < ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["component"][i].Count; j++)
		{
			CubeComponentInfo _cubeComponent = new CubeComponentInfo();
			_cubeComponent.key = ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["component"][i].GetKeyByIndex(j);
			_cubeComponent.type = ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["component"].GetKeyByIndex(i);
				// nameDisplay is the text shown in the reward popup; an unknown type logs an error
				// and keeps a null name but still gets a weight range.
				switch (_cubeComponent.type)
				{
					case "potion" :
						_cubeComponent.nameDisplay = ConfigManager.mergedInventoryConfig[_cubeComponent.key]["name"].ToString();
						break;
					case "gacha_pack" :
						_cubeComponent.nameDisplay = "x" + ConfigManager.CONFIG_GachaComponent[_cubeComponent.key]["amount"];
						break;
					case "character" :
						_cubeComponent.nameDisplay = ConfigManager.CONFIG_CHARACTERS[_cubeComponent.key]["name"].ToString();
						break;
					default:
						Debug.LogError("Error: FormCubeSpin thành phần mới ?" + _cubeComponent.type);
						break;
				}
				_cubeComponent.weight = ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["component"][i][j].ToInt();
				// Ranges are laid end to end: weights 50, 30 and 20 give 1–50, 51–80 and 81–100.
				_cubeComponent.startWeight = totalWeight + 1;
				// For the first box, the hero in team slot 0 adds no weight, so its range ends one
				// below its start (for example, start 51 and end 50) and no roll can pick it.
				if (idCube == ConfigManager.CONFIG_Equips["gacha_pack"].GetKeyByIndex(0) && ConfigManager.DATA_GAMESAVE["teamHeroes"][0].ToString() == _cubeComponent.key)
				{
					
				}
				else
				{
					totalWeight += _cubeComponent.weight;	
				}
				_cubeComponent.endWeight = totalWeight;
				cubeComponentInfoList.Add(_cubeComponent);
			}
		}
		for (int i = 0; i < cubeComponentSpin.Length; i++)
		{
			cubeComponentSpin[i].idCard = i;
		}
	}
	
	public void spinCubeMisc ()
	{
		// Blocks top bar input during the spin; SpinCompleted and OnDisable turn it back on.
		TopBar.instance.cgAll.blocksRaycasts = false;
		cubeObj.SetActive(false);
		spinCube.SetActive(true);
		txtTapToStop.text = "TAP TO STOP";
		txtTapToStop.color = Color.white;
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.StartRollingCube);
	}
	public void StopSpin()
	{
		// Repeat taps do nothing while the static flag is set.
		if (!CubeComponentSpin.isStop)
		{
			CubeComponentSpin.isStop = true;
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.StopRollingCube);
			PlayAnimStopSpin();
			txtTapToStop.text = "STOPPING...";
			txtTapToStop.SetAlpha(0.5f);
		}
	}

	private bool compensatedHero;
	/// <summary>
	/// Consumes one box (or, for a fragment-priced box, its fragments) and grants the reward picked
	/// for the card at INDEX_CARD_REWARD.
	/// </summary>
	public void SaveDataReward()
	{
		if (ConfigManager.CONFIG_Equips["gacha_pack"][idCube].ContainsKey("currencyType") && ConfigManager.CONFIG_Equips["gacha_pack"][idCube]["currencyType"].ToString() == "frag_destiny")
		{
			// Fragment-priced boxes cost 2500 fragments on each open, not a box.
			ConfigManager.DATA_GAMESAVE["frag_destiny"] = ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() - 2500;
		}
		else
		{
			// amount holds the count loaded in OnEnable; it is decremented here and written back
			// to the save.
			amount--;
			amountCube.text = "x" + amount;
			ConfigManager.DATA_GAMESAVE["gacha"][idCube] = amount;
		}
		// The reward comes from the card that stopped, through its indexReward.
		int _index = cubeComponentSpin[INDEX_CARD_REWARD].indexReward;
		cubeComponentInfoList[_index].expDuplicated = 0;
		compensatedHero = false;
		switch (cubeComponentInfoList[_index].type)
		{
			case "potion":
				ConfigManager.AddItemToInventory(cubeComponentInfoList[_index].key);
				break;
			case "gacha_pack":
				string _type = ConfigManager.CONFIG_GachaComponent[cubeComponentInfoList[_index].key]["type"].ToString();
				int _amount  = ConfigManager.CONFIG_GachaComponent[cubeComponentInfoList[_index].key]["amount"].ToInt();
				CurrencyType _currencyType = (CurrencyType) Enum.Parse(typeof (CurrencyType), _type);
				ConfigManager.AddCurrency(_currencyType, _amount);
				TopBar.instance.RefreshResource();
				break;
			case "character":
				// A false result from UnlockHero is treated as a duplicate. Levels 0–4 then give
				// 30%, 25%, 20%, 15% and 15% of the expLevels entry one above the current level;
				// at level 2 with expLevels[3] = 1000, that is 200 exp. Any other level gives 5000
				// rep instead and leaves expDuplicated at 0.
				if (!ConfigManager.UnlockHero(cubeComponentInfoList[_index].key))
				{
					// up exp duplicated
					switch (ConfigManager.GetHeroLevel(cubeComponentInfoList[_index].key))
					{
						case 0:
							cubeComponentInfoList[_index].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][1].ToInt() * 0.3f);
							ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"].ToFloat() + cubeComponentInfoList[_index].expDuplicated;
							break;
						case 1:
							cubeComponentInfoList[_index].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][2].ToInt() * 0.25f);
							ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"].ToFloat() + cubeComponentInfoList[_index].expDuplicated;
							break;
						case 2:
							cubeComponentInfoList[_index].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][3].ToInt() * 0.2f);
							ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"].ToFloat() + cubeComponentInfoList[_index].expDuplicated;
							break;
						case 3:
							cubeComponentInfoList[_index].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][4].ToInt() * 0.15f);
							ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"].ToFloat() + cubeComponentInfoList[_index].expDuplicated;
							break;
						case 4:
							cubeComponentInfoList[_index].expDuplicated = Mathf.RoundToInt(ConfigManager.CONFIG_Game["expLevels"][5].ToInt() * 0.15f);
							ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"] = ConfigManager.DATA_GAMESAVE["bosses"][cubeComponentInfoList[_index].key]["exp"].ToFloat() + cubeComponentInfoList[_index].expDuplicated;
							break;
						default:
							// nếu max cấp thì cho 5000 Reputation
							ConfigManager.AddCurrency(CurrencyType.rep, 5000);
							TopBar.instance.RefreshResource();
							break;
					}
					// Set only for a duplicate; cleared above for each reward.
					compensatedHero = true;
				}
				break;
			default:
				Debug.LogError("Error: FormCubeSpin thành phần mới ?" + cubeComponentInfoList[_index].type);
				break;
		}
	}

	public void SpinCompleted()
	{
		TopBar.instance.cgAll.blocksRaycasts = true;
		spinCube.SetActive(false);
		// When no boxes are left, the screen goes back to FormCube before the popup opens.
		if (amount <= 0)
		{
			OpenFormCube();
		}
		int _index = cubeComponentSpin[INDEX_CARD_REWARD].indexReward;
		// The popup takes a JSON array of items; one entry is built here, with "duplicated" added
		// only when a duplicate hero gave exp.
		JsonData _data = JsonMapper.ToObject("[]");
		JsonData _item = new JsonData();
		_item["icon"] = cubeComponentInfoList[_index].key;
		_item["value"] = cubeComponentInfoList[_index].nameDisplay;
		if (cubeComponentInfoList[_index].expDuplicated != 0)
		{
			_item["duplicated"] = cubeComponentInfoList[_index].expDuplicated;
		}
		_data.Add(_item);
		if (cubeComponentInfoList[_index].type == "character")
		{
			// Only a newly unlocked hero that is not Common opens the rate popup; duplicates do
			// not.
			if (!compensatedHero)
			{
				if (ConfigManager.CONFIG_CHARACTERS[cubeComponentInfoList[_index].key]["rare"].ToString() != "Common")
				{
					PopUpRateUs.instance.Open();
				}
			}
		}
		PopUpCongratulation.instance.Show(_data);
	}

	public int GetIndexReward()
	{
		// Random.Range's int maximum is exclusive, so the roll is 1..totalWeight. A roll of 63
		// against ranges 1–50 and 51–80 returns 1, and 0 is returned when no range holds the roll.
		int _randomRange = UnityEngine.Random.Range(1, totalWeight + 1);
		for (int i = 0; i < cubeComponentInfoList.Count; i++)
		{
			if (cubeComponentInfoList[i].startWeight <= _randomRange && _randomRange <= cubeComponentInfoList[i].endWeight)
			{
				return i;
			}
		}
		return 0;
	}

	public void OnClickToPopUpCongratulation()
	{
		PopUpCongratulation.instance.Open();
	}

	public void OpenFormCube()
	{
		ChangeForm(FormCube.instance);
	}
	public void PlayAnimStopSpin()
	{
		twnAlpha_Flash.PlayFromStart();
	}
}
