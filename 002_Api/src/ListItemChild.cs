/*
 * Groups a toggle, a list container object and the consumable items it holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemChild : MonoBehaviour {

	public GameObject tableListItem;
	public Toggle toggle;
	public ItemConsumable[] itemChild;
}
