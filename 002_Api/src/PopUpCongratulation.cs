/*
 * Reward popup that shows a row of granted items. Both convenience overloads build a JSON array of
 * {icon, value:"xN"} entries and forward it to Show(JsonData). That overload opens the popup,
 * renders the list, centres it horizontally and staggers each entry's tweens and sounds. Closing
 * reports the DoneFirstCube tutorial action, restores the cube when no popup is stacked and
 * refreshes the top bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpCongratulation : PopUpBase2 {
    public Animator animShow;
    public HorizontalLayoutGroup hlg;
    public ListBase listRewards;

    private static PopUpCongratulation _instance;
    public static PopUpCongratulation instance
    {
        get
        {
            if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpCongratulation>()[0];
            return _instance;
        }
    }

    public float itemWidth = 100f;

    public void Show(string itemId, int quantity)
    {
        // Wraps a single item in a one-entry list. Example: an id with quantity 3 becomes value
        // "x3".
        var data = JsonMapper.ToObject("[]");
        var entry = new JsonData();
        entry["icon"] = itemId;
        entry["value"] = "x" + quantity;
        data.Add(entry);
        Show(data);
    }

    public void Show(Dictionary<string, int> itemsIdQuantity)
    {
        var data = JsonMapper.ToObject("[]");
        foreach (var pair in itemsIdQuantity)
        {
            JsonData entry = new JsonData();
            entry["icon"] = pair.Key;
            entry["value"] = "x" + pair.Value;
            data.Add(entry);
        }
        Show(data);

    }

    public void Show(JsonData data, bool isConfig = false)
    {
        Open();

        // Item-config data is converted to list entries before rendering.
        if (isConfig)
            data = ListBase.ItemsConfigToListData(data);

        listRewards.RenderList(data);
        // Shifts the list left by half of count × spacing, then right by half an item width,
        // scaled by the list's x scale. Example: 3 entries, spacing 100, itemWidth 100 and scale 1
        // give x = -150 + 50 = -100.
        listRewards.transform.localPosition = new Vector3((-listRewards.listData.Count * hlg.spacing / 2f + itemWidth / 2f) * listRewards.transform.localScale.x, listRewards.transform.localPosition.y, listRewards.transform.localPosition.z);
        animShow.Play("Show");
        PlayAnimShowList();
        TopBar.instance.RefreshResource();
    }
    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }

    public override void Close()
    {
        base.Close();
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.DoneFirstCube);
        if (FormCubeSpin.instance.gameObject.activeSelf && GUIManager2.instance.popUpStack.Count == 0){
            FormCubeSpin.instance.cubeObj.SetActive (true);
        }
        TopBar.instance.RefreshResource();
    }

    /// <summary>
    /// Staggers each item's tweens and sound: 0.5s for the first item, then 0.3s more per item.
    /// </summary>
    public void PlayAnimShowList()
    {
        var delay = 0.5f;
        for (var i = 0; i < listRewards.items.Count; i++) {
			foreach (UITweener twn in listRewards.items[i].GetComponentsInChildren<UITweener>()) {
				twn.delay = delay;
				twn.PlayFromStart ();
			}
	
			// Each entry needs an AutoAudio component, whose sound delay matches the entry's
			// tweens.
			listRewards.items [i].GetComponent<AutoAudio> ().delay = delay;
			delay += 0.3f;
		}
    }
}
