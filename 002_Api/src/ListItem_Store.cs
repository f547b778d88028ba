/*
 * Store row rendered from an offer's JSON. After the base icon rendering it fills price,
 * description, quantity with an optional doubled figure, bonus, currency icon, hot and new badges,
 * discount and a nested content list. Offers with expiresOn get a countdown coroutine that
 * restarts itself every second and disables the buy button once the time has passed.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ListItem_Store : ListItemIcon {
	public GameObject ftx2;

	public Text txtDiscount;
	public Text txtTimeLeft;

	public Text txtDesc;

	public Text txtBonus;

	public GameObject quantityContainer;
	public Text txtQuantity;

	public Image imgCurrency;
	public Image imgHot;
	public Image imgNew;
	public Button btnBuy;

	public DateTime expiresOn;

	public ListBase listContent;

	public void OnClickDesc() {
		AudioManager.instance.OnButtonClick();
		txtDesc.transform.parent.gameObject.SetActive(!txtDesc.transform.parent.gameObject.activeSelf);
	}

	public override void RenderItem(JsonData _itemData) {
		base.RenderItem(_itemData);

		// currencyType is read here without a presence check, so every item must carry it. For
		// "money", the raw value replaces what the base wrote into txtValue.
		if (_itemData["currencyType"].ToString() == "money") {
			txtValue.text = _itemData["value"].ToString();
		}

		if (txtDesc != null) {
			if (_itemData.ContainsKey("desc")) {
				txtDesc.gameObject.SetActive(true);
				txtDesc.text = _itemData["desc"].ToString();
			} else {
				txtDesc.gameObject.SetActive(false);
			}
		}

		if (txtQuantity != null) {
			// Quantity widgets start hidden so a reused row loses its old state. With an ftx2 key
			// the badge widens to 300 and adds the doubled amount: quantity 5 shows "x5" followed
			// by 10 in brackets.
			quantityContainer.SetActive(false);
			ftx2.SetActive(false);
			if (_itemData.ContainsKey("quantity")) {
				int quantity = _itemData["quantity"].ToInt();
				if (quantity > 0) {
					quantityContainer.SetActive(true);
					txtQuantity.text = "x" + quantity;
					if (_itemData.ContainsKey("ftx2")) {
						quantityContainer.GetComponent<Image>().rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 300);
						txtQuantity.text += "  <color=#ffd570><size=45>[ </size>" + (quantity * 2) + "<size=45> ]</size></color>";
						ftx2.SetActive(true);
					}
				}
			}
		}

		if (txtBonus != null) {
			txtBonus.transform.parent.gameObject.SetActive(false);
			if (_itemData.ContainsKey("bonus")) {
				int bonus = _itemData["bonus"].ToInt();
				if (bonus > 0) {
					txtBonus.transform.parent.gameObject.SetActive(true);
					txtBonus.text = bonus + "% MORE";
				}
			}
		}

		if (imgCurrency != null && _itemData.ContainsKey("currencyType")) {
			// The currency name must be a key of ConfigManager.instance.currencyTypeIcons.
			imgCurrency.sprite = ConfigManager.instance.currencyTypeIcons[_itemData["currencyType"].ToString()];
			imgCurrency.SetNativeSize();
		}

		if (imgHot != null) {
			if (_itemData.ContainsKey("isHot") && _itemData["isHot"].ToBool()) {
				imgHot.gameObject.SetActive(true);
			} else {
				imgHot.gameObject.SetActive(false);
			}
		}

		if (imgNew != null) {
			if (_itemData.ContainsKey("isNew") && _itemData["isNew"].ToBool()) {
				imgNew.gameObject.SetActive(true);
			} else {
				imgNew.gameObject.SetActive(false);
			}
		}

		if (txtTimeLeft != null) {
			// A reused row starts buyable, without the countdown of the offer it showed before.
			StopAllCoroutines();
			btnBuy.interactable = true;
			if (_itemData.ContainsKey("expiresOn")) {
				txtTimeLeft.transform.parent.gameObject.SetActive(true);
				// expiresOn is stored as DateTime ticks and compared with local DateTime.Now in
				// RefreshExpire.
				expiresOn = new DateTime(_itemData["expiresOn"].ToLong());
				StartCoroutine(RefreshExpire(true));
			} else {
				txtTimeLeft.transform.parent.gameObject.SetActive(false);
			}
		}

		if (txtDiscount != null) {
			if (_itemData.ContainsKey("discount")) {
				txtDiscount.transform.parent.gameObject.SetActive(true);
				txtDiscount.text = _itemData["discount"].ToString() + "% OFF";
			} else {
				txtDiscount.transform.parent.gameObject.SetActive(false);
			}
		}

		if (listContent != null) {
			if (_itemData.ContainsKey("content")) {
				listContent.gameObject.SetActive(true);

				JsonData content = ListBase.ItemsConfigToListData(_itemData["content"], "x");
				listContent.RenderList(content);
			} else {
				listContent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each pass writes the time left. When looping, it waits a second and starts a fresh coroutine
	/// instead of iterating, so 90 seconds before expiry the text shows a 90 s span. Once now
	/// reaches expiresOn it stops the chain, shows EXPIRED and disables buying.
	/// </summary>
	public IEnumerator RefreshExpire(bool loop = false) {
		if (txtTimeLeft != null) {
			DateTime now = DateTime.Now;
			if (now < expiresOn) {
				txtTimeLeft.text = TimeSpan.FromTicks(expiresOn.Ticks - now.Ticks).ToStringHHMMSS();
			} else {
				StopAllCoroutines();
				txtTimeLeft.text = "EXPIRED";
				btnBuy.interactable = false;
				yield break;
			}
		}
		if (loop) {
			yield return new WaitForSeconds(1f);
			StartCoroutine(RefreshExpire(loop));
		}
	}
}
