/*
 * A projectile that, when its attack starts, pins its mesh at z = 1 and picks a team shader when
 * the owner and the enemy share a name. Hits on the owner's enemy are moved onto the line toward
 * that enemy, at the distance the box sits from the projectile.
 */
using UnityEngine;

public class Ulti_Blood1 : SkillProjectile
{
    public Renderer meshRenderer;
    bool gotOnTarget = false;

    public override void ActualAttack()
    {
        base.ActualAttack();
        if (owner.name == owner.bcEnemy.name) {
            if (owner.teamId == 1) {
                meshRenderer.material.shader = GameManager.instance.shaderGrayscale;
            } else {
                meshRenderer.material.shader = GameManager.instance.shaderStandard;
            }
        }
        meshRenderer.transform.position = new Vector3(meshRenderer.transform.position.x, meshRenderer.transform.position.y, 1);
        gotOnTarget = false;
    }

    public override void ProcessCollision(Collider2D col, Vector3 hitPos = default(Vector3))
    {
        var bc = col.GetComponent<BaseCharacter>();
        if (bc != null && bc == owner.bcEnemy) {
            // E.g. with the box 2 units out and the enemy at any distance to the right, the hit is
            // placed 2 units right of the projectile.
            hitPos = (Vector2)transform.position + ((Vector2)bc.transform.position - (Vector2)transform.position).normalized *
                ((Vector2)box.transform.position - (Vector2)transform.position).magnitude;
        }
        base.ProcessCollision(col, hitPos);
    }

    protected override void Update()
    {
        base.Update();
        if (!isMoving && isLaunched && !gotOnTarget) {
            gotOnTarget = true;
        }
    }
}
