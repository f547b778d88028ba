using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// One row of a ListBase. It keeps the entry it shows and writes its "label" and "value" into the
/// matching texts; subclasses render the rest.
/// </summary>
public class ListItem : MonoBehaviour
{
	public Text txtLabel;
	public Text txtValue;
	public GameObject objSelected;

	public JsonData itemData;

	bool _isSelected;
	public bool isSelected
	{
		get { return _isSelected; }
		set
		{
			_isSelected = value;
			if (objSelected != null) {
				objSelected.SetActive(_isSelected);
			}
		}
	}

	public virtual void RenderItem(JsonData _itemData)
	{
		itemData = _itemData;
		if (txtLabel != null && _itemData.ContainsKey("label")) {
			txtLabel.text = _itemData["label"].ToString();
		}
		if (txtValue != null && _itemData.ContainsKey("value")) {
			txtValue.text = _itemData["value"].ToString();
		}
	}
}
