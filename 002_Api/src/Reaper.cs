/*
 * Character whose overrides only call the base behaviour; Update returns early when dead, and
 * nothing follows that check.
 */
using UnityEngine;

public class Reaper : BaseCharacter {

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();

        if (isDead)
            return;
    }

    public override void Die() {
        base.Die();
    }
}
