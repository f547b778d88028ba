/*
 * Pet that lights one weapon indicator per whole point of skill charge when its owner's small
 * skill is of type kame. It also moves its inner animation container between the normal and
 * transformed anchor positions.
 */
using UnityEngine;

public class IronmanPet : BasePet {
    public GameObject[] weapon2indicators;
    public Transform animInnerContainer;
    public Transform innerAnimPosN;
    public Transform innerAnimPosT;

    public override void SetSkillCharge (float val) {
        // This comparison runs before base.SetSkillCharge stores val, so the indicators refresh
        // only when the whole part of the charge changes; a val of 1.5 lights indicators 0 and 1.
        if ((int) val != (int) skillCharge) {
            if (petOwner.skillDataSmall != null && petOwner.skillDataSmall.type == "kame") {
                for (int i = 0; i < weapon2indicators.Length; i++) {
                    weapon2indicators[i].SetActive(val > i);
                }
            } else {
                foreach (GameObject wepIndicator in weapon2indicators) {
                    wepIndicator.SetActive(false);
                }
            }
        }
        base.SetSkillCharge (val);
    }

    public override bool DoTransformation(bool toNormal = false) {
        if (!toNormal) {
            animInnerContainer.localPosition = innerAnimPosT.localPosition;
        } else {
            animInnerContainer.localPosition = innerAnimPosN.localPosition;
        }
        return base.DoTransformation(toNormal);
    }
}
