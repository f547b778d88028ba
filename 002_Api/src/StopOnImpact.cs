/*
 * Stops the target projectile on its first touch with an enemy-team character and switches its own
 * trigger box off until it is enabled again.
 */
using UnityEngine;

public class StopOnImpact : MonoBehaviour
{
	public SkillProjectile target;
	public Collider2D box;

	void OnTriggerEnter2D(Collider2D collision) {
		BaseCharacter bc = collision.gameObject.GetComponent<BaseCharacter>();
		if (bc != null && bc.teamId != target.owner.teamId) {
			target.isMoving = false;
			box.enabled = false;
		}
	}

	void OnEnable() {
		box.enabled = true;
	}
}
