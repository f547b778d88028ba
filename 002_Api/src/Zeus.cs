/*
 * Character with an ultimate-hands beam that is hidden on spawn and hidden again after a medium
 * skill unless the small skill's type is Ulti.
 */
using UnityEngine;
public class Zeus : BaseCharacter {
    public LineBeamAnimator lbaUltiHands;

    public override void Spawn() {
        base.Spawn();
        lbaUltiHands.gameObject.SetActive(false);
    }

    protected override void Update() {
        base.Update();

        if (isDead)
            return;
    }

    public override void UseSkillMedium(float mult, SkillData skd = null, Transform hardPoint = null) {
        base.UseSkillMedium(mult, skd, hardPoint);
        if (lbaUltiHands.gameObject.activeSelf && skillDataSmall.type != "Ulti")
            lbaUltiHands.gameObject.SetActive(false);
    }
}
