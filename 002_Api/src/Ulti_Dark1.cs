/*
 * A bomb ultimate that, on attack, dims the camera, slows time and fires pairs of projectiles
 * mirrored across its x from arc points toward its own centre, one pair every 0.1s. Near the end
 * it launches one boosted projectile upward that drops back on the centre.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvneLin;

public class Ulti_Dark1 : SkillBomb
{
    Vector2[] sk1points;
    float radius = 3.5f;
    int skill1shots = 14;

    /// <summary>
    /// Points are computed once and cached. With 14 shots there are 7 points, and 180 / 8 is
    /// integer division, giving 22-degree steps from -158 to -26.
    /// </summary>
    private void CalcCircle() {
        if (sk1points != null) {
            return;
        }
        sk1points = new Vector2[skill1shots / 2];
        float angleInterval = 180 / (sk1points.Length + 1);
        for (int i = 0; i < sk1points.Length; i++) {
            sk1points[i] = Utils.PointOnArc(radius, (i + 1) * angleInterval - 180);
        }
    }
    public override void ActualAttack()
    {
        base.ActualAttack();

        StartCoroutine(_Launch());
    }

    IEnumerator _Launch() {
        CalcCircle();
        CameraFollow.instance.Dim(true, 0.4f, 1.2f);
        GameManager.instance.PlaySlowMotionEffect(0.1f, 0.8f);
        var sData = owner.GetSkillDataAt(0);
        for (int i = 0; i < sk1points.Length; i++) {
            for (int j = 0; j < 2; j++) {
                SkillProjectile clone = owner.CreateSkillMediumProjectile(sData);
                // j picks the point or its mirror across the bomb's x, so each step fires a
                // symmetric pair.
                clone.transform.position = new Vector3(transform.position.x + (j == 0 ? sk1points[i].x : -sk1points[i].x), transform.position.y + sk1points[i].y, transform.position.z);
                clone.hitType = HitType.Heavy;
                clone.moveSpeed = clone.skillData.moveSpeed;
                clone.spreadDir = 0;
                clone.ignoreWalls = true;
                clone.ultiChargeAddRate = 0.33f;
                clone.Launch((transform.position - clone.transform.position).normalized);
                // Re-aims the model after Launch so each shot visibly faces the centre.
                clone.model.transform.rotation = Quaternion.LookRotation(clone.targetDirection);
                clone.isUlti = true;
            }
            yield return new WaitForSeconds(0.1f);
            // Fires after the second-to-last pair's wait, so the drop begins before the last pair.
            if (i == sk1points.Length - 2) {
                Launch3();
            }
        }
        GameManager.instance.PlaySlowMotionEffect(0.05f, 0.5f);
    }

    void Launch3() {
        // Power is set 2 above the skill's maximum, while damage is cut to 0.66 of its value.
        SkillProjectile clone = owner.CreateSkillMediumProjectile(2, true);
        clone.SetMult(clone.skillData.maxMult + 2, clone.skillData.maxMult + 2);
        // It rises like the owner's bombs and drops where the ring closed.
        clone.moveSpeed = clone.skillData.moveSpeed;
        clone.bombTarget = transform.position;
        clone.damage *= 0.66f;
        clone.ultiChargeAddRate = 0.66f;
        clone.Launch(Vector3.up);
    }
}
