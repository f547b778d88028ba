/*
 * Inventory popup with a category menu and a content list. The first Open builds one menu entry
 * per ConfigManager.storeCategoryIds entry and wires its click handlers. Each Open then shows only
 * categories that hold items and selects the first visible one. Setting selectedCategoryIndex
 * moves the menu highlight and renders that category's owned items. The top-bar buttons are forced
 * to back-home mode while open and restored to their saved states on close.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpInventory : PopUpBase2 {
    public ListBase listMenu;
    public ListBase listContent;
    public ScrollRect srContent;
    public Animator animShow;

    private static PopUpInventory _instance;
    public static PopUpInventory instance {
        get { 
            if(_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpInventory> ()[0];
			return _instance;
		}
    }

    /// <summary>
    /// Guards the one-time menu build so click listeners are not added twice.
    /// </summary>
    private bool inited;

    /// <summary>
    /// -1 means nothing is selected. The setter deselects the previous item, selects the new one
    /// and renders its content.
    /// </summary>
    private int _selectedCategoryIndex = -1;
    public int selectedCategoryIndex {
        get { return _selectedCategoryIndex; }
        set {
            if (_selectedCategoryIndex >= 0) {
                listMenu.items [_selectedCategoryIndex].isSelected = false;
            }
            _selectedCategoryIndex = value;
            if (_selectedCategoryIndex >= 0) {
                listMenu.items [_selectedCategoryIndex].isSelected = true;
                // Assigning the current index re-renders, which RefreshContent relies on.
                RenderContent (_selectedCategoryIndex);
            }
        }
    }

    /// <summary>
    /// Top-bar state captured before opening: [0] is the back-home button and [1] is the user-info
    /// button.
    /// </summary>
    bool[] topBarButtonsOriState = new bool[2];

    public void Show(){
        if(animShow != null)
            animShow.Play("Show");
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        // Captured only when not already open, so reopening does not save the forced states as the
        // originals.
        if (!isOpened) {
            topBarButtonsOriState [0] = GUIManager2.instance.buttonBackHome.activeSelf;
            topBarButtonsOriState [1] = GUIManager2.instance.buttonUserInfo.activeSelf;
        }
        base.Open(onClose, onClose_params);
        GUIManager2.instance.buttonBackHome.SetActive(true);
        GUIManager2.instance.buttonUserInfo.SetActive(false);
        if (!inited) {
            inited = true;
            JsonData data = JsonMapper.ToObject ("[]");
            for (int i = 0; i < ConfigManager.storeCategoryIds.Length; i++) {

                JsonData node = new JsonData ();
				// Labels are upper-cased, and "misc" gets a trailing period.
				node ["label"] = ConfigManager.storeCategoryIds[i].ToUpper() + (ConfigManager.storeCategoryIds[i] == "misc" ? "." : string.Empty);
				node ["id"] = ConfigManager.storeCategoryIds[i];
                data.Add (node);
            }

            listMenu.RenderList (data);

            for (int i = 0; i < listMenu.items.Count; i++) {
                listMenu.items [i].GetComponent<Button> ().onClick.AddListener (AudioManager.instance.OnButtonClick);
                // Copies i per iteration so each closure keeps its own index instead of the shared
                // loop variable.
                int tmpI = i;
                listMenu.items [i].GetComponent<Button> ().onClick.AddListener (delegate {
                    OnClickMenuItem (tmpI);
                });
            }
        }

        RefreshMenu ();

    }

    public void RefreshMenu () {
        bool selected = false;
        for (int i = 0; i < listMenu.items.Count; i++) {
            // Menu item i matches storeCategoryIds[i] because the list was built in that order. If
            // no category has items, the previous selection stays.
            listMenu.items [i].gameObject.SetActive (ConfigManager.InventoryCategoryHasItems (ConfigManager.storeCategoryIds[i]));
            if (!selected && listMenu.items [i].gameObject.activeSelf) {
                selectedCategoryIndex = i;
                selected = true;
            }
        }
    }

    public void RefreshContent () {
        selectedCategoryIndex = _selectedCategoryIndex;
    }

    public override void Close ()
    {
        base.Close();
        GUIManager2.instance.buttonBackHome.SetActive (topBarButtonsOriState [0]);
        GUIManager2.instance.buttonUserInfo.SetActive (topBarButtonsOriState [1]);
    }

   
    public void OnClickMenuItem(int index){
        selectedCategoryIndex = index;
    }

    public void RenderContent(int categoryIndex){
		string collectionName = listMenu.listData [categoryIndex]["id"].ToString();
        JsonData data = JsonMapper.ToObject ("[]");
		// Walks the saved collection by index and skips amounts of 0 or less. Each kept entry
		// takes its name and description from mergedInventoryConfig.
		for(int i = 0; i < ConfigManager.inventorySaveData [collectionName].Count; i++) {
			int itemAmount = ConfigManager.inventorySaveData [collectionName][i].ToInt();
			if(itemAmount <= 0)
				continue;
			string itemId = ConfigManager.inventorySaveData [collectionName].GetKeyByIndex (i);
			JsonData itemConfig = ConfigManager.mergedInventoryConfig [itemId];
            JsonData node = new JsonData();
            node["id"] = itemId;
            node["icon"] = itemId;
            node["label"] = itemConfig["name"].ToString();
			node ["desc"] = itemConfig["desc"].ToString();
            node["quantity"] = itemAmount;
            data.Add (node);
        }
		listContent.RenderList(data);
        // Scrolls back to the top-left after every render.
        srContent.verticalNormalizedPosition = 1;
        srContent.horizontalNormalizedPosition = 0;
    }

}
