/*
 * Holds references to three Text fields for an unlocked skill's display.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockSkill : MonoBehaviour
{
    public Text nameUnlockSkill;
    public Text rankUnlockSkill;
    public Text levelUnlockSkill;
}
