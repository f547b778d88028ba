/*
 * Shows one list row's icon from its JSON data, preferring a preloaded sprite in
 * ConfigManager.itemIcons and otherwise loading iconPath plus the icon id from Resources. When the
 * data holds a "duplicated" count, the row shows duplicatedObj, fades the icon and prints the
 * count as a bonus.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ListItemIcon : ListItem {

	public string iconPath = string.Empty;
	public bool useMergedIcons_ = true;
	public bool nativeSize;
	public Image imgIcon;
	public Image imgClaimed;
	public string iconId;
	public Text txtExp;
	public Image imgExp;
	public GameObject duplicatedObj;

	public override void RenderItem (JsonData _itemData)
	{
		base.RenderItem (_itemData);

		if (imgIcon != null && _itemData.ContainsKey("icon")) {
			iconId = _itemData["icon"].ToString();
			// useMergedIcons_ set to false forces the Resources path even when a preloaded sprite
			// exists.
			if(useMergedIcons_ && ConfigManager.instance.itemIcons.ContainsKey(iconId)) {
				imgIcon.sprite = ConfigManager.instance.itemIcons[iconId];
			}
			else {
				imgIcon.sprite = Resources.Load<Sprite>(iconPath + iconId);
			}
			if (nativeSize) {
				imgIcon.SetNativeSize();
			}
		}

		if (duplicatedObj != null && _itemData.ContainsKey("duplicated")) {
			duplicatedObj.SetActive(true);
			if (imgIcon != null && _itemData.ContainsKey ("icon")) {
				imgIcon.SetAlpha(0.5f);
			}
			// A duplicated value of 3 shows "+3"; txtExp must be assigned whenever duplicatedObj
			// is and the data has "duplicated".
			txtExp.text = "+" + _itemData["duplicated"].ToInt();
		} else if (duplicatedObj != null) {
			duplicatedObj.SetActive(false);
			// The alpha persists on the Image, so it is restored here and a row rendered earlier
			// as duplicated does not stay faded.
			if (imgIcon != null) {
				imgIcon.SetAlpha(1f);
			}
		}
	}

}
