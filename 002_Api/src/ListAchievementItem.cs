/*
 * Renders one achievement row from JSON and handles claiming it. RenderItem sets the flags from
 * "progress" (a percentage) and "isClaimed", builds the reward sub-list and picks an icon.
 * OnClickClaim marks the row claimed, adds each reward to the inventory and saves. It then plays
 * the completion tweens and shows the rewards in a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ListAchievementItem : ListItem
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
        // Unlocked at 100 or more, with progress treated as a percentage.
        isUnlocked = _itemData["progress"].ToFloat() >= 100;
        isClaimed = _itemData["isClaimed"].ToBool();
        if (!isRevealed)
        {
            txtLabel.text = "SECRET";
            txtValue.text = "Keep playing to learn more.";
        }
        // Claimable only while unlocked and not yet claimed.
        btnClaim.interactable = isRevealed && isUnlocked && !isClaimed;
        RefreshTextClaim();
        // E.g. progress 75 fills the bar to 0.75.
        prog.progress = _itemData["progress"].ToFloat() / 100;
        JsonData rewardList = JsonMapper.ToObject("[]");
        // "rewards" is a JSON object keyed by item key; each pair becomes an entry such as
        // {"gold":100} → {"value":100,"icon":"gold"}.
        for (int i = 0; i < _itemData["rewards"].Count; i++)
        {
            JsonData reward = new JsonData();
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
            // With no stored icon, picks a random one and writes its index into
            // ConfigManager.achievementsData under this item's id, so that data holds an icon
            // index from then on.
            int randomIndex = PopUpAchievements.instance.GetRandomQuestIcon();
            imgIcon.sprite = PopUpAchievements.instance.questIconSprites[randomIndex];
            ConfigManager.achievementsData[_itemData["id"].ToString()]["iconIndex"] = randomIndex;
        }
    }
    public void RefreshTextClaim()
    {
        // The button is shown only for unlocked rows; the completed mark shows only once claimed.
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
        // Guards against a second claim. The button is disabled and the flag set before any reward
        // is granted.
        if (!(isClaimed))
        {
            btnClaim.interactable = false;
            isClaimed = true;
            RefreshTextClaim();
            // Writes the flag back into the row's JSON.
            itemData["isClaimed"] = isClaimed;
            for (int i = 0; i < itemData["rewards"].Count; i++)
            {
                int rewAmount = itemData["rewards"][i].ToInt();
                string rewKey = itemData["rewards"].GetKeyByIndex(i);
                ConfigManager.AddItemToInventory(rewKey, rewAmount);
            }
            // Saves after all rewards are added.
            ConfigManager.SaveGame();
            twnScale_completed.PlayFromStart();
            twnColor_completed.PlayFromStart();
            TopBar.instance.RefreshResource();
            PopUpCongratulation.instance.Show(listRewards.listData);
            // The attention icon stays on only while some achievement is still unclaimed.
            PopUpAchievements.instance.icon_AttentionAchievement.SetActive(ConfigManager.CheckUnclaimedAchievement());
        }
    }
}
