/*
 * Holds one planet's progress, rewards, text and UI references, all set from outside. It has no
 * behavior of its own.
 */
using EvneLin;

using UnityEngine.UI;
using UnityEngine;

public class Planet : MonoBehaviour {
    public int id;
    public int nodeAmount;
    public int nodeCompletedAmount;
    public int goldReward;
    public int cubeReward;
    public string namePlanet;
    public string bossName;
    public string info;
    public bool isCompleted;
    public Text lockText;
    public Text completedText;
    public Image icon;
    public GameObject imageCirclePath;
    public GameObject positionStatic;
    public Image imgBase;
    public Image imgStatus;
    public Image imgBoss;
    public Image imgCompleted;
    public Image imgLock;
    public Text txtNamePlanet;
}
