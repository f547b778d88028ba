using UnityEngine;

/// <summary>
/// A pooled effect that flies to a target, curving in, and turns itself off on arrival (the pool
/// reuses inactive objects).
/// </summary>
public class HolmingProjectile : MonoBehaviour
{
	public float speed = 8f;
	public float turnRate = 6f;
	public float reachDistance = 0.2f;

	private Transform target;
	private Vector3 velocity;

	public void StartFlying(Transform target)
	{
		this.target = target;
		// It starts off upward and slightly sideways, then bends toward the target.
		velocity = (Vector3.up + Vector3.right * Random.Range(-1f, 1f)).normalized * speed;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (target == null) {
			return;
		}
		Vector3 toTarget = target.position - transform.position;
		toTarget.z = 0f;
		if (toTarget.magnitude <= reachDistance) {
			target = null;
			gameObject.SetActive(false);
			return;
		}
		velocity = Vector3.Lerp(velocity, toTarget.normalized * speed, Time.deltaTime * turnRate);
		Vector3 step = velocity * Time.deltaTime;
		if (step.magnitude > toTarget.magnitude) {
			step = toTarget;
		}
		transform.position += step;
	}
}
