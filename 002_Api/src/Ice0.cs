/// <summary>
/// Flying-form character that drives animator layer 2 for its slot-2 medium skill. While
/// transformed, it teleports itself on hits and adds slow motion and a camera dim to its attacks.
/// </summary>
public class Ice0 : BaseCharacter {
    protected override void RefreshAnimLayerWeight() {
        base.RefreshAnimLayerWeight();
        // Layer 2 is fully on only while flying with skill slot 2 selected and a medium skill
        // charging or releasing, or a SpiritBomb_ clip playing; otherwise it is off.
        if (isFlying && (isChargingMedium || isReleasingMedium || currentClipName.Contains("SpiritBomb_")) && SelectedSkillSlot == 2) {
            animator.SetLayerWeight(2, 1);
        } else {
            animator.SetLayerWeight(2, 0);
        }
    }


    public override bool DoTransformation(bool toNormal = false) {
        if (toNormal) {
            for(int i = 0; i < attackBoxes.Length; i++) {
                attackBoxes[i].teleportOwnerOnHit = false;
            }
        } else {
            for(int i = 0; i < attackBoxes.Length; i++) {
                attackBoxes[i].teleportOwnerOnHit = true;
            }
        }
        return base.DoTransformation(toNormal);
    }


    public override void Attack() {
        base.Attack();
        if (isOnTrans) {
            GameManager.instance.PlaySlowMotionEffect(0.1f, 1f);
            CameraFollow.instance.Dim(true, 0.2f, 0.2f);
        }
    }
}
