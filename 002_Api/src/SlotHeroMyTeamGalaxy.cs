/*
 * Holds inspector references for one hero slot: a toggle and four state objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotHeroMyTeamGalaxy : MonoBehaviour
{
    public Toggle soltHero;
    public GameObject activeHero;
    public GameObject iconHero;
    public GameObject addHero;
    public GameObject lockHero;
}
