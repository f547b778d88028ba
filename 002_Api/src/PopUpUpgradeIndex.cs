/*
 * Fills an upgrade dialog from an IndexUpdate row and lets the player confirm. OpenPopUp copies
 * the row's name, level, rank text styling and icon. It shows the current value with the next
 * increment, as percentages for Armor and Resist, and keeps the row so ClosePopUp can call its
 * UpdateIndex. The upgrade button is disabled when gold or rep is short, or when the rank gate
 * below applies. Each method reports a tutorial step after opening or closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PopUpUpgradeIndex : PopUpBase2 {
	public Text nameIndex;
	public Text textLevel;
	public Text textRank;
	public Text textValue;
	public Text textGoldCost;
	public Text textRepCost;
	public Text textNotEnough;
	public Text textUpgrade;
	public Image iconStar;
	public Image iconUpdate;

	private IndexUpdate indexUpdate;

	public Button buttonUpgrade;

	public void OpenPopUp(IndexUpdate index)
	{
		indexUpdate = index;

		nameIndex.text = index.nameKey;

		textLevel.text = "" + index.levelUpdate;
		textRank.text = index.textRankUpdate.text;
		textRank.color = index.textRankUpdate.color;
		textRank.GetComponent<Outline> ().effectColor = index.textRankUpdate.GetComponent<Outline> ().effectColor;

		iconUpdate.sprite = indexUpdate.iconUpdate.sprite;

		if (index.name == "Armor" || index.name == "Resist") {
			textValue.text = indexUpdate.valueUpdate + "% + <color=#FFD571FF>" + indexUpdate.valueAddedNextUpdate + "%</color>";
		} else {
			textValue.text = indexUpdate.valueUpdate + " + <color=#FFD571FF>" + indexUpdate.valueAddedNextUpdate + "</color>";
		}

		textGoldCost.text = "" + indexUpdate.CostGoldUpdate ();
		textRepCost.text = "" + indexUpdate.CostRepUpdate ();

		if (TopBar.instance.getGold () >= indexUpdate.CostGoldUpdate () && TopBar.instance.getRep () >= indexUpdate.CostRepUpdate ()) {
			textNotEnough.text = "";
			buttonUpgrade.interactable = true;
		} else {
			textNotEnough.text = "Not enough Gold and Rep !";
			buttonUpgrade.interactable = false;
		}

		// Rank gate: progress fill is at least 0.9, rank is at or above the active hero's level,
		// and that level is not the maximum. For example, rank 3 with hero level 3 shows "Need 4"
		// and disables the button even when currency is enough.
		if (indexUpdate.countUpdate.fillAmount >= 0.9f && indexUpdate.rankUpdate >= ConfigManager.GetHeroLevel(FormUpdate.idHeroActive) && ConfigManager.GetHeroLevel(FormUpdate.idHeroActive) != ConfigManager.maxHeroLevel) {
			textUpgrade.text = "Need " + (indexUpdate.rankUpdate + 1);
			iconStar.gameObject.SetActive (true);
			buttonUpgrade.interactable = false;
		} else {
			textUpgrade.text = "Upgrade";
			iconStar.gameObject.SetActive (false);
		}

		Open ();
		TutorialManagerGUI.OnFinishAction (TutorialActionGUI.SelectUpgradeSpell);
	}

	public void ClosePopUp()
	{
		indexUpdate.UpdateIndex ();

		Close ();
		TutorialManagerGUI.OnFinishAction (TutorialActionGUI.StartUpgrading);
	}
}
