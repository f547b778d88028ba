using UnityEngine;

/// <summary>
/// Keeps the 3D cube turning, changing its spin to a new random axis and speed every few seconds.
/// </summary>
public class RandomSpin2 : MonoBehaviour
{
	public float minSpeed = 20f;
	public float maxSpeed = 60f;
	public float changeInterval = 3f;

	Vector3 axis;
	float speed;
	float timeToChange;

	void Update()
	{
		timeToChange -= Time.deltaTime;
		if (timeToChange <= 0) {
			timeToChange = changeInterval;
			axis = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
			speed = Random.Range(minSpeed, maxSpeed);
		}
		transform.Rotate(axis, speed * Time.deltaTime);
	}
}
