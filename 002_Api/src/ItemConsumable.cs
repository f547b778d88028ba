/*
 * Holds a consumable item's data, the UI texts and icon that show its amount and price, and the
 * ListItemChild it belongs to.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemConsumable : MonoBehaviour
{
    public int idConsumable;
    public string nameKey;
    public string type;
    public string nameDisplay;
    public string desc;
    public int price;
    public string currencyType;
    public Text amountText;
    public Text priceText;
    public Image iconImage;
    public ListItemChild itemFather;
}
