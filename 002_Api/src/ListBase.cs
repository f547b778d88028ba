using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// A list widget: one row, copied from itemPrefab under container, for each entry of listData.
/// Rows are kept and reused between renders, so items and listData always share indexes.
/// </summary>
public class ListBase : MonoBehaviour
{
	public ListItem itemPrefab;
	public Transform container;

	public List<ListItem> items = new List<ListItem>();
	public JsonData listData;

	/// <summary>
	/// Renders every entry of data into a row. With resetScroll, the ScrollRect holding the list
	/// goes back to the top-left; lists nested in another list's rows pass false.
	/// </summary>
	public void RenderList(JsonData data, bool resetScroll = true)
	{
		listData = data;
		Transform parent = container != null ? container : transform;

		for (int i = 0; i < data.Count; i++) {
			if (i >= items.Count) {
				ListItem newItem = Instantiate(itemPrefab.gameObject).GetComponent<ListItem>();
				newItem.transform.SetParent(parent, false);
				newItem.name = itemPrefab.name + i;
				items.Add(newItem);
			}
			ListItem item = items[i];
			item.gameObject.SetActive(true);
			item.RenderItem(data[i]);
		}

		while (items.Count > data.Count) {
			Destroy(items[items.Count - 1].gameObject);
			items.RemoveAt(items.Count - 1);
		}

		if (resetScroll) {
			ScrollRect sr = GetComponentInParent<ScrollRect>();
			if (sr != null) {
				sr.verticalNormalizedPosition = 1f;
				sr.horizontalNormalizedPosition = 0f;
			}
		}
	}

	/// <summary>
	/// Turns an item config ({itemId: amount}) into list entries {id, icon, value}, the amount
	/// written after prefix (e.g. "x" gives "x5").
	/// </summary>
	public static JsonData ItemsConfigToListData(JsonData config, string prefix = "")
	{
		JsonData data = JsonMapper.ToObject("[]");
		for (int i = 0; i < config.Count; i++) {
			string itemId = config.GetKeyByIndex(i);
			JsonData node = new JsonData();
			node["id"] = itemId;
			node["icon"] = itemId;
			node["value"] = prefix + config[i].ToInt();
			data.Add(node);
		}
		return data;
	}
}
