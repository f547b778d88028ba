/*
 * Purchase dialog for one store item. Show looks the item up in
 * ConfigManager.mergedInventoryConfig, lays out the dialog by currency type and prices it through
 * UpdatePrice. Quantity edits pass through the quantity property and OnValueChangedQuantity, which
 * clamp the input field and re-price. OnClickBuy hands real-money items to the in-app purchase
 * path. Otherwise it deducts gold or diamond from the save data, grants the goods, shows
 * PopUpCongratulation and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpBuy : PopUpBase2 {
    public ListBase listContent;
    public Text txtBundleQuantity;
    public GameObject quantityContainer;

    public Text txtBonus;

    public TweenColor twnColorWarning;
    public Text txtItemDesc;
    public Image imgItemIcon;
    public Text txtItemName;
    public InputField ifQuantity;
    public Text txtPrice;
    public Image imgCurrencyIcon;

    public string currencyType;

    private static PopUpBuy _instance;
    public static PopUpBuy instance {
        get { 
            // Resolved lazily from the first result of EvneLin.Utils.FindSceneObjectsOfTypeAll,
            // then cached. Indexing [0] fails if no instance exists.
            if(_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpBuy> ()[0];
			return _instance;
		}
    }
    private Color oriPriceColor;
    protected override void Awake()
    {
        base.Awake();
        // Captured once so Show can restore the price text's starting colour on every opening.
        oriPriceColor = txtPrice.color;
    }

    /// <summary>
    /// Cap applied by the quantity setter. A value below 1 disables it. Show sets 100 for currency
    /// purchases and 1 for real-money ones.
    /// </summary>
    private int maxQuantity = -1;
    

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }

    private string itemId;

    private int bundleQuantity = 1;

    /// <summary>
    /// The getter re-parses the input field on each read, so non-integer text makes int.Parse
    /// throw. The setter clamps to 1..maxQuantity and writes the result back to the field. Example:
    /// with maxQuantity 100, setting 150 shows 100.
    /// </summary>
    public int quantity
    {
        get {
            _quantity = int.Parse (ifQuantity.text);
            return _quantity;
        }
        set {
            
            _quantity = value;
            if (_quantity < 1)
                _quantity = 1;

            if (maxQuantity >= 1 && _quantity > maxQuantity)
            {
                _quantity = maxQuantity;
            }

            ifQuantity.text = _quantity.ToString ();

        }
    }

    private int _quantity = 1;
    private JsonData itemConfig;
    /// <summary>
    /// itemData needs "id". An optional "quantity" is the bundle size and an optional "content"
    /// lists bundled items. A "money" item hides the quantity selector, is fixed at 1 and may show
    /// a bonus badge. Other items can be bought in 1 to 100 units. With instantBuy the purchase is
    /// attempted straight away.
    /// </summary>
    public void Show(JsonData itemData, bool instantBuy = false)
    {
        Open();
        itemId = itemData["id"].ToString();
        int max = 1;
        int mostspend = 100;
        bundleQuantity = 1;

        if (itemData.ContainsKey("quantity"))
        {
            bundleQuantity = itemData["quantity"].ToInt();
        }

        itemConfig = ConfigManager.mergedInventoryConfig[itemId];
        currencyType = itemConfig["currencyType"].ToString();
        if(currencyType == "money"){
            mostspend = 1;
            max = 1;
            quantityContainer.SetActive(false);

            var bonus = (itemConfig.ContainsKey("bonus"))?itemConfig["bonus"].ToInt():0;

            if(bonus > 0) {
                txtBonus.transform.parent.gameObject.SetActive(true);
                txtBonus.text = bonus + "% MORE";
            }else{
                txtBonus.transform.parent.gameObject.SetActive(false);
            }

        }else{
            quantityContainer.SetActive(true);
            txtBonus.transform.parent.gameObject.SetActive(false);
        }

        txtItemDesc.text = itemConfig["desc"].ToString();

        // The cap is set before quantity is assigned so the setter clamps against the new limit.
        maxQuantity = mostspend;
        quantity = max;
        imgCurrencyIcon.sprite = ConfigManager.instance.currencyTypeIcons[currencyType];
        imgCurrencyIcon.SetNativeSize();

        imgItemIcon.sprite = ConfigManager.instance.itemIcons[itemId];
        // UpdatePrice reads quantity back from the field, so it must follow the assignment above.
        UpdatePrice();
        txtPrice.color = oriPriceColor;
        txtItemName.text = itemConfig["name"].ToString().ToUpper();

        // Keeps the warning graphic invisible until a failed purchase replays its tween.
        twnColorWarning.GetComponent<Graphic>().SetAlpha(0f);

        if (itemData.ContainsKey ("content")) {
            listContent.gameObject.SetActive (true);
            listContent.RenderList (ListBase.ItemsConfigToListData (itemData ["content"], "x"));
        } else {
            listContent.gameObject.SetActive (false);
        }

        if (instantBuy) {
            OnClickBuy ();
        }
    }

    /// <summary>
    /// Written by UpdatePrice for non-money items only. OnClickBuy checks it and deducts it.
    /// </summary>
    private int totalPrice;
    private void UpdatePrice()
    {
        if(currencyType == "money"){
            txtPrice.text = itemConfig["price"].ToString();
        }else{
            // Example: a price of 25 with quantity 4 gives a totalPrice of 100.
            totalPrice = itemConfig["price"].ToInt() * quantity;
            txtPrice.text = totalPrice.ToString();
        }

        if (txtBundleQuantity != null) {
            if(bundleQuantity > 1) {
                txtBundleQuantity.transform.parent.gameObject.SetActive(true);
                // Shows the total units bought. Example: a bundle of 5 with quantity 3 gives
                // "x15".
                txtBundleQuantity.text = "x" + bundleQuantity * quantity;
            }else{
                txtBundleQuantity.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void OnClickPlus()
    {
        quantity++;
    }

    public void OnClickMinus()
    {
        // This is a read-modify-write through the property, so decrementing from 1 is clamped back
        // to 1.
        quantity--;
    }

    public void OnClickCancel()
    {
        Close();
    }

    public void OnClickBuy()
    {
        if(currencyType == "money"){
            OnClickIAP();
        }else{
            // The save data must hold this currency with a balance of at least totalPrice.
            // Otherwise only the warning tween plays.
            if(ConfigManager.DATA_GAMESAVE.ContainsKey(currencyType) && ConfigManager.DATA_GAMESAVE[currencyType].ToInt() >= totalPrice) {
                AnalyticManager.Instance.ReportEvent("BUY_" + itemId, quantity.ToString());
                switch(currencyType){
                case "gold":
                        ConfigManager.AddCurrency(CurrencyType.gold, -totalPrice, false);    
                    break;
                case "diamond":
                        ConfigManager.AddCurrency(CurrencyType.diamond, -totalPrice, false);
                    break;
                }

                // Ids containing "gold_" are gold packs. They grant buyAmount × quantity gold
                // instead of an inventory item. Example: buyAmount 500 and quantity 2 give 1000
                // gold.
                if(itemId.Contains("gold_")) {
                        int goldAmount = itemConfig["buyAmount"].ToInt() * quantity;
                        ConfigManager.AddCurrency(CurrencyType.gold, goldAmount, true);
                        PopUpCongratulation.instance.Show(itemId, goldAmount);
                }else{
                        ConfigManager.AddItemToInventory(itemId, quantity);
                        PopUpCongratulation.instance.Show(itemId, quantity);
                }
                TopBar.instance.RefreshResource();

                // Keeps an open inventory in step with the new item counts.
                if(PopUpInventory.instance.isOpened)
                    PopUpInventory.instance.RefreshContent();

                Close();

            }else{
                twnColorWarning.PlayFromStart();
            }
        }
       
    }

    public void OnValueChangedQuantity(string val)
    {
        int newVal;
        // Non-numeric or sub-1 text is reset to "1" before the quantity getter parses the field.
        // Values above the cap are then clamped, and the price is recomputed.
        if (!int.TryParse(val, out newVal) || newVal < 1)
           ifQuantity.text = "1";

        if(maxQuantity >= 1 && quantity > maxQuantity)
        {
            quantity = maxQuantity;
        }

        UpdatePrice();
    }

    public override void Close()
    {
        base.Close();
        // Stops the warning tween while the popup is hidden.
        twnColorWarning.enabled = false;

    }

    public void OnClickDesc()
    {
        AudioManager.instance.OnButtonClick();
        txtItemDesc.transform.parent.gameObject.SetActive(!txtItemDesc.transform.parent.gameObject.activeSelf);
    }

    public void OnClickIAP(){
        Close();
        var sku = itemConfig["sku"].ToString();

	    // In the Windows editor the store is bypassed and Purchaser.OnIapDone is called directly
	    // with the sku. Elsewhere Purchaser.Instance.BuyProductID starts the purchase.
	    if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor) {
			Purchaser.OnIapDone(sku);
		} else {

			Purchaser.Instance.BuyProductID(sku);
		} 
    }
}
