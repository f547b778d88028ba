using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// The store: a menu of the StoreCategory categories that have items on sale and, for the selected
/// one, a row per item (ListItem_Store). Buying goes through PopUpBuy.
/// </summary>
public class PopUpStore : PopUpBase2 {
	public ListBase listMenu;
	public ListBase listContent;
	public ScrollRect srContent;

	private static PopUpStore _instance;
	public static PopUpStore instance {
		get {
			if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpStore>()[0];
			return _instance;
		}
	}

	private bool inited;

	/// <summary>
	/// -1 means nothing is selected. Setting a value moves the selection and renders that category.
	/// </summary>
	private int _selectedCategoryIndex = -1;
	public int selectedCategoryIndex {
		get { return _selectedCategoryIndex; }
		set {
			if (_selectedCategoryIndex >= 0) {
				listMenu.items[_selectedCategoryIndex].isSelected = false;
			}
			_selectedCategoryIndex = value;
			if (_selectedCategoryIndex >= 0) {
				listMenu.items[_selectedCategoryIndex].isSelected = true;
				RenderContent(_selectedCategoryIndex);
			}
		}
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
	{
		base.Open(onClose, onClose_params);
		// The menu and its listeners are built once, like the inventory's.
		if (!inited) {
			inited = true;
			JsonData data = JsonMapper.ToObject("[]");
			for (int i = 0; i < ConfigManager.storeCategoryIds.Length; i++) {
				JsonData node = new JsonData();
				node["label"] = ConfigManager.storeCategoryIds[i].ToUpper();
				node["id"] = ConfigManager.storeCategoryIds[i];
				data.Add(node);
			}
			listMenu.RenderList(data);

			for (int i = 0; i < listMenu.items.Count; i++) {
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
				int tmpI = i;
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(delegate {
					OnClickMenuItem(tmpI);
				});
			}
		}

		// Opening the store shows the current promo offers, so the main menu's store badge is cleared.
		ConfigManager.RefreshPromo(true);
		ConfigManager.DATA_GAMESAVE["promoSeen"] = true;
		FromMainMenu.instance.icon_AttentionStore.SetActive(false);
		ConfigManager.SaveGame();

		RefreshMenu();
	}

	static bool CategoryHasItems(string categoryId)
	{
		return ConfigManager.categorizedInventoryConfig.ContainsKey(categoryId) && ConfigManager.categorizedInventoryConfig[categoryId].Count > 0;
	}

	/// <summary>
	/// Hides categories with nothing on sale and selects the first one shown.
	/// </summary>
	public void RefreshMenu()
	{
		bool selected = false;
		for (int i = 0; i < listMenu.items.Count; i++) {
			listMenu.items[i].gameObject.SetActive(CategoryHasItems(ConfigManager.storeCategoryIds[i]));
			if (!selected && listMenu.items[i].gameObject.activeSelf) {
				selectedCategoryIndex = i;
				selected = true;
			}
		}
	}

	public void OnClickMenuItem(int index)
	{
		selectedCategoryIndex = index;
	}

	public void RenderContent(int categoryIndex)
	{
		// Nothing is selected before the store is first opened (a purchase can end before that).
		if (categoryIndex < 0) {
			return;
		}
		string categoryId = listMenu.listData[categoryIndex]["id"].ToString();
		JsonData data = JsonMapper.ToObject("[]");
		if (CategoryHasItems(categoryId)) {
			JsonData category = ConfigManager.categorizedInventoryConfig[categoryId];
			for (int i = 0; i < category.Count; i++) {
				data.Add(ItemToRowData(category.GetKeyByIndex(i), category[i]));
			}
		}
		listContent.RenderList(data);

		for (int i = 0; i < listContent.items.Count; i++) {
			ListItem_Store row = listContent.items[i].GetComponent<ListItem_Store>();
			row.btnBuy.onClick.RemoveAllListeners();
			row.btnBuy.onClick.AddListener(AudioManager.instance.OnButtonClick);
			row.btnBuy.onClick.AddListener(delegate {
				PopUpBuy.instance.Show(row.itemData);
			});
		}
		srContent.verticalNormalizedPosition = 1;
		srContent.horizontalNormalizedPosition = 0;
	}

	static JsonData ItemToRowData(string itemId, JsonData itemConfig)
	{
		JsonData node = new JsonData();
		node["id"] = itemId;
		node["icon"] = itemId;
		node["label"] = itemConfig["name"].ToString();
		node["desc"] = itemConfig["desc"].ToString();
		node["currencyType"] = itemConfig["currencyType"].ToString();
		// Money prices are the store's localized strings; gold and diamond prices are numbers.
		node["value"] = itemConfig["price"];
		if (itemConfig.ContainsKey("buyAmount")) {
			node["quantity"] = itemConfig["buyAmount"].ToInt();
		}
		if (itemConfig.ContainsKey("bonus")) {
			node["bonus"] = itemConfig["bonus"].ToInt();
		}
		foreach (string key in new string[] { "isHot", "isNew", "discount" }) {
			if (itemConfig.ContainsKey(key)) {
				node[key] = itemConfig[key];
			}
		}
		string storeCategory = itemConfig["storeCategory"].ToString();
		// During ftx2 a diamond pack not bought before gives double (Purchaser.OnIapDone).
		if (storeCategory == "diamond" && ConfigManager.GetEventEndDate(GameEvent.ftx2) > DateTime.Now) {
			string sku = itemConfig["sku"].ToString();
			JsonData save = ConfigManager.DATA_GAMESAVE;
			if (!save.ContainsKey("IAP") || !save["IAP"]["packs"].ContainsKey(sku) || save["IAP"]["packs"][sku].ToInt() == 0) {
				node["ftx2"] = true;
			}
		}
		if (storeCategory == "promo") {
			// A promo offer lasts until its group picks the next pack.
			string group = itemConfig["group"].ToString();
			node["expiresOn"] = ConfigManager.DATA_GAMESAVE["promo"][group]["nextRefresh"].ToLong();
			node["content"] = itemConfig["content"];
		}
		return node;
	}
}
