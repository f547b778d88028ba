/*
 * Inventory row that, after the base icon rendering, shows an optional description, quantity badge
 * and new marker from the item's JSON. Each widget is skipped when it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ListItem_Inventory : ListItemIcon {
    public Text txtDesc;
    public GameObject quantityContainer;
    public Text txtQuantity;
    public Image imgNew;

    /// <summary>
    /// Toggles the panel that holds the description, not the text itself, and plays the click
    /// sound.
    /// </summary>
    public void OnClickDesc() {
        AudioManager.instance.OnButtonClick();
        txtDesc.transform.parent.gameObject.SetActive(!txtDesc.transform.parent.gameObject.activeSelf);
    }

    public override void RenderItem(JsonData _itemData) {
        base.RenderItem(_itemData);

        if (txtDesc != null) {
            if (_itemData.ContainsKey("desc")) {
                txtDesc.gameObject.SetActive(true);
                txtDesc.text = _itemData["desc"].ToString();
            } else {
                txtDesc.gameObject.SetActive(false);
            }
        }

        if (txtQuantity != null) {
            // The badge is hidden first so a reused row keeps no stale count, and it is shown only
            // for a positive quantity: 3 gives "x3". quantityContainer must be set whenever
            // txtQuantity is.
            quantityContainer.SetActive(false);
            if (_itemData.ContainsKey("quantity")) {
                int quantity = _itemData["quantity"].ToInt();
                if (quantity > 0) {
                    quantityContainer.SetActive(true);
                    txtQuantity.text = "x" + quantity;
                }
            }
        }

        if (imgNew != null) {
            if (_itemData.ContainsKey("isNew") && _itemData["isNew"].ToBool()) {
                imgNew.gameObject.SetActive(true);
            } else {
                imgNew.gameObject.SetActive(false);
            }
        }
    }
}
