using UnityEngine;

/// <summary>
/// A companion that fights beside its owner: it follows where PetAI sends it, faces the enemy,
/// is knocked down with its owner and passes the hits it takes on to the owner.
/// </summary>
public class BasePet : BaseCharacter
{
    public BaseCharacter petOwner;
    public Transform animContainer;
    // Grows with the owner's charge level while a tracked skill charges.
    public bool scaleWithPowerMult;
    // Per skill slot: the pet aims and fires that skill.
    public bool[] trackTargetOnSkill = new bool[3];
    public bool faceEnemyBlocked;
    public float skillCharge;

    public override void Spawn ()
    {
        isDead = false;
        isPlayer = false;
        bcEnemy = petOwner.bcEnemy;
        teamId = petOwner.teamId;
        moveSpeed = petOwner.moveSpeed;
        transform.position = petOwner.transform.position + PetAI.defaultFollowOffset;
        targetDashPos = transform.position;
        heightLevel = petOwner.heightLevel;
        isKnockdownFlying = false;
        currentKnockdownRecoverTime = -1;
        faceEnemyBlocked = false;
        skillCharge = 0;
        if (animContainer != null)
        {
            animContainer.localScale = Vector3.one;
        }
        PetAI ai = GetComponent<PetAI> ();
        if (ai != null)
        {
            ai.owner = this;
        }
        SetFacingDirection (petOwner.transform.localScale.x > 0);
    }

    protected override void Update ()
    {
        isDead = petOwner.isDead;
        if (isKnockdownFlying)
        {
            currentKnockdownFlySpeed -= Time.deltaTime * 40f;
            if (currentKnockdownFlySpeed > 0)
            {
                transform.position += (knockdownFlyToLeft ? Vector3.left : Vector3.right) * currentKnockdownFlySpeed * Time.deltaTime;
            } else
            {
                // It stays down until its owner gets up (OnOwnerKnockdownRecover).
                isKnockdownFlying = false;
                currentKnockdownRecoverTime = petOwner.knockdownRecoverTime;
                targetDashPos = transform.position;
            }
        } else if (!isKnockdown)
        {
            transform.position = Vector3.MoveTowards (transform.position, targetDashPos, Time.deltaTime * moveSpeed);
            if (!faceEnemyBlocked)
            {
                FaceTarget (bcEnemy.transform.position);
            }
        }
        float halfMap = GameManager.mapWidth / 2f;
        if (Mathf.Abs (transform.position.x) > halfMap)
        {
            transform.position = new Vector3 (Mathf.Sign (transform.position.x) * halfMap, transform.position.y, transform.position.z);
        }
    }

    public void FaceTarget (Vector3 pos)
    {
        if (pos.x != transform.position.x)
        {
            SetFacingDirection (pos.x < transform.position.x);
        }
    }

    public override bool DoTransformation (bool toNormal = false)
    {
        isOnTrans = !toNormal;
        SetAnimatorBool ("isTrans", isOnTrans);
        if (meshRenderersT != null)
        {
            for (int i = 0; i < meshRenderersT.Length; i++)
            {
                meshRenderersT [i].gameObject.SetActive (isOnTrans);
            }
        }
        if (transMesh != null)
        {
            transMesh.SetActive (isOnTrans);
            if (oriMesh != null)
            {
                oriMesh.SetActive (!isOnTrans);
            }
        }
        return true;
    }

    /// <summary>
    /// The pet has no health of its own: it only reacts, and the attack box passes part of the
    /// damage on to the owner.
    /// </summary>
    public override float TakeHit (float damage, AttackBox sourceAttack, Vector3 hitPos, bool isRedirected = false, bool isSilent = false)
    {
        if (!isKnockdown)
        {
            SetAnimatorTrigger ("GetHit");
        }
        return damage;
    }

    public void OnOwnerKnockdown (bool toLeft, float flyMult)
    {
        targetDashPos = transform.position;
        knockdownFlyToLeft = toLeft;
        currentKnockdownFlySpeed = _knockdownFlySpeed * flyMult;
        isKnockdownFlying = true;
        SetAnimatorBool ("isKnockdown", true);
        SetAnimatorTrigger ("GetHitKnockdown");
    }

    public void OnOwnerKnockdownRecover ()
    {
        isKnockdownFlying = false;
        currentKnockdownRecoverTime = -1;
        targetDashPos = transform.position;
        SetAnimatorBool ("isKnockdown", false);
        SetAnimatorTrigger ("KnockdownRecover");
    }

    public void RefreshScatterAnimRot ()
    {
        if (scatterAimRot != null)
        {
            scatterAimRot.rotation = Quaternion.LookRotation (petOwner.targetFirePos - scatterAimRot.position);
        }
    }

    public virtual void SetSkillCharge (float val)
    {
        skillCharge = val;
    }
}
