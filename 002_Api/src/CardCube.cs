/*
 * Holds inspector references for one cube card: ids, images, texts, lock and open objects, and
 * unlock-skill entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardCube : MonoBehaviour {
	public int idCard;
	public string idCube;

	public Image imageCube;
	public Image imageType;
	public Image imageActive;

	public Text nameCube;
	public Text nameFather;
	public Text amount;
	public Text info;

	public GameObject lockObj;
	public GameObject openObj;

	public UnlockSkill[] unlockSkill;
}
