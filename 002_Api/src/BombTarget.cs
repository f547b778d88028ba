using UnityEngine;

/// <summary>
/// The ground marker under a bomb. BaseCharacter moves it along x while isTracking; its size shows
/// the charge against maxMult, and before the drop a ring fills over the drop delay.
/// </summary>
public class BombTarget : MonoBehaviour
{
	public BaseCharacter owner;
	public bool isTracking;
	public float maxMult = 1f;
	public Transform model;
	public SpriteRenderer ring;
	public float minScale = 0.6f;
	public float maxScale = 1.6f;

	private float dropDelay = -1f;
	private float currentDropDelay = -1f;

	/// <summary>
	/// Only a visible marker is drawn: the player's own, or the enemy's when a tutorial shows it.
	/// </summary>
	public void StartTracking(bool isVisible)
	{
		gameObject.SetActive(true);
		isTracking = true;
		model.gameObject.SetActive(isVisible);
		transform.position = new Vector3(transform.position.x, ConfigManager.groundY, transform.position.z);
		currentDropDelay = -1f;
		ring.transform.localScale = Vector3.zero;
		SetMult(1f);
	}

	public void SetMult(float mult)
	{
		float t = maxMult > 1f ? Mathf.Clamp01((mult - 1f) / (maxMult - 1f)) : 1f;
		model.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, t);
	}

	public void PlayAnimDropDelay(float delay)
	{
		isTracking = false;
		dropDelay = delay;
		currentDropDelay = delay;
	}

	public void Hide()
	{
		isTracking = false;
		currentDropDelay = -1f;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (currentDropDelay > 0f) {
			currentDropDelay -= Time.deltaTime;
			ring.transform.localScale = model.localScale * (1f - Mathf.Max(currentDropDelay, 0f) / dropDelay);
		} else if (currentDropDelay > -1f) {
			currentDropDelay = -1f;
			ring.transform.localScale = model.localScale;
		}
	}
}
