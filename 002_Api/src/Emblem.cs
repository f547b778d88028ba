using UnityEngine;

/// <summary>
/// The emblem a fighter carries above its head. At the round's end it is either captured (it
/// flies to the player) or explodes.
/// </summary>
public class Emblem : MonoBehaviour
{
	public string emblemId;
	public SpriteRenderer icon;
	public ParticleSystem effectCapture;
	public ParticleSystem effectExplode;
	public Vector3 offset = new Vector3(0f, 2.6f, 0f);
	public float followSpeed = 8f;

	private Transform target;

	public void Init(string id, Transform owner)
	{
		emblemId = id;
		target = owner;
		icon.sprite = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Active/" + id);
		icon.gameObject.SetActive(true);
		gameObject.SetActive(true);
		transform.position = owner.position + offset;
	}

	public void Capture()
	{
		target = GameManager.instance.char0.transform;
		effectCapture.Play(true);
	}

	public void Explode()
	{
		target = null;
		icon.gameObject.SetActive(false);
		effectExplode.Play(true);
	}

	void LateUpdate()
	{
		if (target != null) {
			transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * followSpeed);
		}
	}
}
