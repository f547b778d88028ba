using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tutorial's target: a portal that stands in for the enemy fighter. It has health and can be
/// hit, but has no skills; the tutorial turns canMove off so it stays where it was placed.
/// </summary>
public class HellPortal : BaseCharacter
{
    public override void Spawn ()
    {
        canDie = true;
        isDead = false;
        isPlayer = false;
        heroClass = ConfigManager.GetHeroClass (name);
        maxHealth = heroStats.finalStats [HeroStatId.Health];
        maxMana = heroStats.finalStats [HeroStatId.Mana];
        health = maxHealth;
        mana = maxMana;
        skillsCooldown = new Dictionary<string, float> ();
        SetAnimatorBool ("IsDead", false);
        hitBox.enabled = true;
        clickBox.enabled = true;
        targetDashPos = transform.position;
        spawnX = transform.position.x;
        if (teamId == 1)
        {
            CameraFollow.instance.targetEnemy = transform;
        }
    }

    public override void Die ()
    {
        if (isDead || !canDie)
            return;
        isDead = true;
        SetAnimatorBool ("IsDead", true);
        hitBox.enabled = false;
        if (TutorialManager.instance.listeningTutAction == TutorialAction.DestroyPortal)
        {
            TutorialManager.OnFinishAction (TutorialAction.DestroyPortal);
            return;
        }
        GameManager.instance.isBothAlive = false;
        GameManager.instance.SetWin (bcEnemy);
    }
}
