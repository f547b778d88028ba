/*
 * Renders one daily-quest row from JSON and handles claiming it, in the same way as the
 * achievement rows. It shares the icon sprites held by PopUpAchievements. Claiming grants each
 * reward, plays the tweens and shows the rewards. It also reports a tutorial action and can reroll
 * the daily quests before saving.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class ListDailyQuestItem : ListItem
{
    public TweenScale twnScale_completed;
    public TweenColor twnColor_completed;
    public Image imgCompleted;
    public ListBase listRewards;
    public ProgressBar prog;
    public Image imgIcon;
    public Button btnClaim;
    public Text txtClaim;
    public bool isUnlocked;
    public bool isRevealed;
    public bool isClaimed;
    public override void RenderItem(JsonData _itemData)
    {
        base.RenderItem(_itemData);
        isRevealed = true;
        // Unlocked once progress, a percentage, reaches 100.
        isUnlocked = _itemData["progress"].ToFloat() >= 100;
        isClaimed = _itemData["isClaimed"].ToBool();
        if (!isRevealed)
        {
            txtLabel.text = "SECRET";
            txtValue.text = "Keep playing to learn more.";
        }
        // The button works only when the quest is complete and not yet claimed.
        btnClaim.interactable = isRevealed && isUnlocked && !isClaimed;
        RefreshTextClaim();
        prog.progress = _itemData["progress"].ToFloat() / 100;
        JsonData rewardList = JsonMapper.ToObject("[]");
        for (int i = 0; i < _itemData["rewards"].Count; i++)
        {
            JsonData reward = new JsonData();
            // Each key/amount pair of "rewards" becomes an entry like {"value":100,"icon":"gold"}
            // for the reward sub-list.
            reward["value"] = _itemData["rewards"][i].ToInt();
            reward["icon"] = _itemData["rewards"].GetKeyByIndex(i);
            rewardList.Add(reward);
        }
        listRewards.RenderList(rewardList, false);

        if (_itemData.ContainsKey("iconIndex"))
        {
            imgIcon.sprite = PopUpAchievements.instance.questIconSprites[_itemData["iconIndex"].ToInt()];
        }
        else
        {
            // A random icon is chosen once and stored in ConfigManager.dailyQuestsData under the
            // quest's id, so that data keeps the same icon from then on.
            int randomIndex = PopUpAchievements.instance.GetRandomQuestIcon();
            imgIcon.sprite = PopUpAchievements.instance.questIconSprites[randomIndex];
            ConfigManager.dailyQuestsData[_itemData["id"].ToString()]["iconIndex"] = randomIndex;
        }
    }
    public void RefreshTextClaim()
    {
        // The claim button and completed mark appear only for finished quests.
        if (isRevealed && isUnlocked)
        {
            btnClaim.gameObject.SetActive(true);
            if (isClaimed)
            {
                imgCompleted.gameObject.SetActive(true);
                txtClaim.text = "CLAIMED";
            }
            else
            {
                imgCompleted.gameObject.SetActive(false);
                txtClaim.text = "GET REWARD";
            }
        }
        else
        {
            imgCompleted.gameObject.SetActive(false);
            btnClaim.gameObject.SetActive(false);
        }
    }
    public void OnClickClaim()
    {
        // Blocks double claims by disabling the button and setting the flag first.
        if (!(isClaimed))
        {
            btnClaim.interactable = false;
            isClaimed = true;
            RefreshTextClaim();
            itemData["isClaimed"] = isClaimed;
            for (int i = 0; i < itemData["rewards"].Count; i++)
            {
                int rewAmount = itemData["rewards"][i].ToInt();
                string rewKey = itemData["rewards"].GetKeyByIndex(i);
                // Adds each reward's amount to the inventory under its key.
                ConfigManager.AddItemToInventory(rewKey, rewAmount);
            }
            twnScale_completed.PlayFromStart();
            twnColor_completed.PlayFromStart();
            TopBar.instance.RefreshResource();
            PopUpCongratulation.instance.Show(listRewards.listData);
            // Reports the claim to the tutorial as the ClaimFirstAchReward action.
            TutorialManagerGUI.OnFinishAction(TutorialActionGUI.ClaimFirstAchReward);
            if (itemData.ContainsKey("instantRefresh") && itemData["instantRefresh"].ToBool())
            {
                // Quests marked instantRefresh are rerolled right after the claim.
                ConfigManager.RandomizeDailyQuests();
            }
            PopUpAchievements.instance.icon_AttentionQuest.SetActive(ConfigManager.CheckUnclaimedDailyQuest());
            // Saving comes last, so the claim, the rewards and any rerolled quests are stored
            // together.
            ConfigManager.SaveGame();
        }
    }
}
