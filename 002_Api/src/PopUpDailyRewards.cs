/*
 * Daily login reward calendar. Each opening reads the current round's reward config, renders the
 * slots and stamps those already claimed. If the saved day of the month differs from today, it
 * grants the next reward, advances the counter and saves. A glow border then marks the next slot
 * to claim while fewer than 28 days have been claimed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpDailyRewards : PopUpBase2
{
    public ListItemIcon[] listDailyRewards;
    public Color colorAmountOutline;
    public RectTransform rtGlowBorder;
    private static PopUpDailyRewards _instance;

    protected override void Awake()
    {
        base.Awake();

        // Applies a shared outline style and claimed-stamp offset to every slot.
        for(int i = 0; i < listDailyRewards.Length; i++)
        {
            listDailyRewards[i].txtValue.GetComponent<Outline>().effectColor = colorAmountOutline;
            listDailyRewards[i].txtValue.GetComponent<Outline>().effectDistance = new Vector2(3,-3);
            listDailyRewards[i].imgClaimed.rectTransform.anchoredPosition = new Vector3(2, 0);
        }
    }

    public static PopUpDailyRewards instance
    {
        get
        {
            if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpDailyRewards>()[0];
            return _instance;
        }
    }

    /// <summary>
    /// A no-argument Open() call on this type binds to this overload rather than the
    /// optional-parameter override. Both paths run OpenPopUp after base.Open.
    /// </summary>
    public void Open()
    {
        base.Open();
        OpenPopUp();
    }
    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
        OpenPopUp();
    }

    public void OpenPopUp()
    {
        // The reward row is chosen by the saved indexRound. Each entry config[i] is read as [type,
        // id, amount].
        JsonData config = ConfigManager.CONFIG_DailyReward["dailyReward"][ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"].ToInt()];

        for(int i = 0; i < listDailyRewards.Length; i++)
        {
            JsonData data = new JsonData();
            data["value"] =  config[i][2].ToInt();
            data["icon"] =  config[i][1].ToString();
            // Slots before dayAmount are stamped as claimed. This loop only switches stamps on.
            if(i < ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt()){
                listDailyRewards[i].imgClaimed.gameObject.SetActive(true);
            }  
            listDailyRewards[i].RenderItem(data);
        }

        int dayAmount = ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt();

        // Only the day of the month is compared. Example: saved 14, today 15 grants a reward.
        if(ConfigManager.DATA_GAMESAVE["dailyReward"]["day"].ToInt() != DateTime.Now.Day)
        {
            // After 28 claims nothing is granted, but the day and counter still advance.
            if(dayAmount < 28)
            {
                listDailyRewards[dayAmount].imgClaimed.gameObject.SetActive(true);
                JsonData data = JsonMapper.ToObject("[]");
                data.Add(listDailyRewards[dayAmount].itemData);

                PopUpCongratulation.instance.Show(data);
                // The reward type decides the grant. "money" parses the id as a CurrencyType,
                // "potion" goes to the inventory, and "gacha" adds to the saved gacha count.
                if(config[dayAmount][0].ToString() == "money"){
                    CurrencyType currencyType  = (CurrencyType)Enum.Parse(typeof(CurrencyType), config[dayAmount][1].ToString());
                    ConfigManager.AddCurrency(currencyType, config[dayAmount][2].ToInt(), true);
                    TopBar.instance.RefreshResource();
                }else if(config[dayAmount][0].ToString() == "potion"){
                    ConfigManager.AddItemToInventory(config[dayAmount][1].ToString(), config[dayAmount][2].ToInt());
                }else if(config[dayAmount][0].ToString() == "gacha"){
                    string gachaId = config[dayAmount][1].ToString();
                    ConfigManager.DATA_GAMESAVE["gacha"][gachaId] = ConfigManager.DATA_GAMESAVE["gacha"][gachaId].ToInt() + config[dayAmount][2].ToInt();
                }
            }

            // Storing today's day before saving means reopening on the same day grants nothing.
            ConfigManager.DATA_GAMESAVE["dailyReward"]["day"] = DateTime.Now.Day;
            dayAmount++;
            ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"] = dayAmount;
            FromMainMenu.instance.CheckAttention();
            ConfigManager.SaveGame();
        }

        // dayAmount now points at the next unclaimed slot. Example: 5 claims put the glow on index
        // 5, the sixth day.
        if(dayAmount < 28)
        {
            rtGlowBorder.gameObject.SetActive(true);
            rtGlowBorder.transform.position = listDailyRewards[dayAmount].transform.position;
            EvneLin.Utils.PlayTweens(rtGlowBorder.GetComponentsInChildren<UITweener>(), true, true, true);
        }else{
            rtGlowBorder.gameObject.SetActive(false);
        }
        
    }
}
