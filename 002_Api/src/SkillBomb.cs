using UnityEngine;

/// <summary>
/// A bomb projectile. A falling bomb turns on its hit box only while it drops; a ray bomb waits
/// for the owner's launch animation (BaseCharacter.OnAnimLaunchBombFinish) to cast its ray. With
/// selfClones, the drop brings that many copies, spaced cloneSpacing apart on alternate sides.
/// </summary>
public class SkillBomb : SkillProjectile
{
	public bool isWaitingForCastRay;
	public int selfClones;
	public GameObject prefabClone;
	public float cloneSpacing = 1.5f;

	public override void ActualAttack()
	{
		base.ActualAttack();
		if (useRayCast) {
			isWaitingForCastRay = true;
		} else if (isDroppingBomb && box != null) {
			box.enabled = true;
		}
		if (isDroppingBomb && selfClones > 0) {
			DropClones();
		}
	}

	public void CastBombRay()
	{
		transform.position = new Vector3(bombTarget.x, transform.position.y, transform.position.z);
		CastRay();
	}

	private void DropClones()
	{
		for (int i = 0; i < selfClones; i++) {
			float side = (i % 2 == 0 ? 1f : -1f) * (i / 2 + 1) * cloneSpacing;
			var clone = PoolManager.GetObject(prefabClone != null ? prefabClone : gameObject, false).GetComponent<SkillBomb>();
			clone.transform.SetParent(GameManager.instance.projectileContainer);
			clone.selfClones = 0;
			clone.owner = owner;
			clone.skillData = skillData;
			clone.powerMult = powerMult;
			clone.bombTarget = new Vector3(Mathf.Clamp(bombTarget.x + side, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f), bombTarget.y, bombTarget.z);
			clone.transform.position = new Vector3(clone.bombTarget.x, transform.position.y, transform.position.z);
			clone.isDroppingBomb = true;
			clone.Launch(Vector3.down, false);
		}
	}
}
