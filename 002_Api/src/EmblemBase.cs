/*
 * Holds an emblem's data (names, icons, level, chances, price, buff values) and the UI elements
 * that show it. There is no behavior here, so other code fills these fields and reads them.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmblemBase : MonoBehaviour
{
    //Thông tin chung
    public int idEmblem;
    public string nameEmblem;
    public Sprite iconEmblem;
    public Sprite iconEmblemBlack;
    public Sprite iconEmblemBase;
    public Sprite iconEmblemVersus;
    public int level;
    public string desc;
    public int spawnChance;
    public float dropChance;
    public int price;

    //Hiển thị giao diện
    public Image iconItem;
    public Image iconItemBase;
    public Text textNameItem;
    public Text textLevelItem;
    public Text textBaseItem;
    public Text textPercentItem;
    public Text textEquipItem;
    public Button buttonEquipItem;
    public Text textEquipItem2;
    public Button buttonEquipItem2;
    public Image backgroundItem;
    public Button buttonEquipItem3;

    //Buff hiệu ứng
    public float[] valueBuff;

}
