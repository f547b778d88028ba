/*
 * Holds inspector references for one hero card's view: ids, images, texts, button, toggle and
 * state objects. It has no behaviour of its own, so other code reads and fills these fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CardHero : MonoBehaviour {
	public int idCard;
	public string idHero;

	public Image imageHero;
	public Image classHero;
	public Image background;
	public Image frame;
	public Image emblem;
	public Image star;
	public Image healthBar;
	public Image edit;

	public Text powerUp;
	public Text nameHero;
	public Text awake;
	public Text unlock;

	public Button button;
	public Toggle toggle;

	public GameObject activeObj;
	public GameObject openObject;
	public GameObject lockObject;
	public GameObject nullObject;

	public GameObject icon_Attention;
}
