/*
 * The top bar form. It shows gold, diamond and rep values read from ConfigManager.DATA_GAMESAVE,
 * picks a back and home button set by screen shape, opens popups, and handles back navigation.
 * Navigation uses the static backFormSpec and backTab, which other code can set. The shown values
 * are cached fields, refreshed on enable, on demand (optionally after a delay), and when the app
 * regains focus.
 */
using UnityEngine;
using System.Collections;
using EvneLin;
using UnityEngine.SceneManagement;

public class TopBar : FormBase2
{
    public CanvasGroup cgAll;
    private int gold;
    private int diamond;
    private int rep;
    public UnityEngine.UI.Text goldText;
    public UnityEngine.UI.Text diamondText;
    public UnityEngine.UI.Text repText;

    public GameObject buttonBack_16_9;
    public GameObject buttonHome_16_9;
    public GameObject buttonBack_4_3;
    public GameObject buttonHome_4_3;

    public static int backTab = 0;
    public static FormBase2 backFormSpec;

    private static TopBar _instance;
    /// <summary>
    /// Found lazily on first access, including inactive objects, and overwritten by Awake.
    /// </summary>
    public static TopBar instance
    {
        get
        {
            if (_instance == null)
                _instance = Utils.FindSceneObjectsOfTypeAll<TopBar>()[0];
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _instance = this;

        // An aspect ratio above 1.47 uses the 16:9 buttons. 16:9 (1.78) and 3:2 (1.5) pass, while
        // 4:3 (1.33) uses the 4:3 set.
        if ((float)Screen.width / Screen.height > 1.47f)
        {
            buttonBack_16_9.SetActive(true);
            buttonHome_16_9.SetActive(true);
            buttonBack_4_3.SetActive(false);
            buttonHome_4_3.SetActive(false);
        }
        else
        {
            buttonBack_16_9.SetActive(false);
            buttonHome_16_9.SetActive(false);
            buttonBack_4_3.SetActive(true);
            buttonHome_4_3.SetActive(true);
        }

    }

    public void OnEnable()
    {
        gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt();
        diamond = ConfigManager.DATA_GAMESAVE["diamond"].ToInt();
        rep = ConfigManager.DATA_GAMESAVE["rep"].ToInt();
        goldText.text = gold + string.Empty;
        diamondText.text = diamond + string.Empty;
        repText.text = rep + string.Empty;
    }

    /// <summary>
    /// Checks in order: an open popup is closed first; then the base back runs if no target is set;
    /// then a set backFormSpec takes priority over backTab.
    /// </summary>
    public override void BackForm()
    {
        if (GUIManager2.instance.CloseLastPopUp()) return;
        if (backFormSpec == null && backTab == 0)
        {
            base.BackForm();
        }
        else if (backFormSpec != null)
        {
            Debug.Log("LeavePlanet2");
            base.ChangeForm(backFormSpec, backTab);
        }
        else if (backTab != 0)
        {
            // Steps back one tab. backTab 2 changes to tab 1 and leaves backTab at 1.
            changeTab(backTab - 1);
            backTab--;
        }
    }

    public void OpenPopUpSetting()
    {
        PopUpSetting.instance.Open();
    }

    public void OpenPopUpUserInfo()
    {
        PopUpUserInfo.instance.Open();
    }

    public void OpenPopUpBuyGold()
    {
        PopUpStore.instance.Open();
        // The store opens first, and then its category is set.
        PopUpStore.instance.selectedCategoryIndex = (int)StoreCategory.gold;
    }

    public void OpenPopUpBuyDiamond()
    {
        PopUpStore.instance.Open();
        PopUpStore.instance.selectedCategoryIndex = (int)StoreCategory.diamond;
    }

    public void OpenPopUpRep()
    {

    }

    public void RefreshResource(float delay = 0)
    {
        // A positive delay needs this GameObject active, because StartCoroutine runs on it. A
        // delay of zero or less refreshes right away.
        if (delay > 0)
            StartCoroutine(_RefreshResource(delay));
        else
            ActualRefreshResource();
    }

    private IEnumerator _RefreshResource(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        ActualRefreshResource();
    }

    private void ActualRefreshResource()
    {
        gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt();
        goldText.text = gold + string.Empty;
        diamond = ConfigManager.DATA_GAMESAVE["diamond"].ToInt();
        diamondText.text = diamond + string.Empty;
        rep = ConfigManager.DATA_GAMESAVE["rep"].ToInt();
        repText.text = rep + string.Empty;
    }

    /// <summary>
    /// Returns the cached value from the last refresh, without reading the save data again.
    /// </summary>
    public int getGold()
    {
        return gold;
    }

    public int getDiamond()
    {
        return diamond;
    }

    public int getRep()
    {
        return rep;
    }


    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Refreshes with no delay when focus returns to the app.
            RefreshResource();
        }
    }
}
