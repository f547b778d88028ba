using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirms a hero's rank-up once its exp has filled the bar: shows the next level's stars and
/// what each upgradable stat gains from the new level.
/// </summary>
public class PopUpRankUp : PopUpBase2
{
	public Image imgStar;
	public CardCube[] listIndex;

	private string heroId;

	public void OpenPopUp()
	{
		heroId = FormUpdate.idHeroActive;
		int level = ConfigManager.GetHeroLevel(heroId);
		imgStar.rectTransform.sizeDelta = new Vector2(40 * (level + 1), 48);

		// Each hero level counts as ten upgrade levels (HeroLevelStats), so the gain is the
		// difference between the two amounts.
		for (int i = 0; i < listIndex.Length && i < HeroStats.UpgradableHeroStats.Count; i++) {
			string statId = HeroStats.UpgradableHeroStats[i].ToString();
			float gain = ConfigManager.GetUpgradeAmount(statId, 10 * (level + 1)) - ConfigManager.GetUpgradeAmount(statId, 10 * level);
			listIndex[i].nameCube.text = statId;
			// On the upgrade screen's scale: Armor and Resist in percent with one decimal, Melee and
			// Spell times 100, Health and Mana as they are.
			if (statId == "Armor" || statId == "Resist") {
				listIndex[i].info.text = "+" + Mathf.RoundToInt(gain * 1000f) / 10f + "%";
			} else {
				listIndex[i].info.text = "+" + Mathf.RoundToInt(HeroStats.absoluteStats.Contains(HeroStats.UpgradableHeroStats[i]) ? gain : gain * 100);
			}
		}
		Open();
	}

	public void OnClickRankUp()
	{
		ConfigManager.RankUp(heroId);
		ConfigManager.UpdateAchievement(Achievement.achievementLevelUp);
		ConfigManager.UpdateAchievement(Achievement.achievementLevelUpExpert);
		ConfigManager.SaveGame();
		Close();
		PopUpCongratulationRankUp.instance.Show(ConfigManager.GetHeroLevel(heroId), listIndex);
		// The form rebuilds the exp bar, stars, power and rank-up button for the new level.
		FormUpdate.instance.OnEnable();
	}
}
