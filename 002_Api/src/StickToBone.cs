/*
 * Keeps the object at the world-space offset from target captured in Awake, and copies target's
 * rotation each LateUpdate, which runs after animation has moved the bone.
 */
using UnityEngine;

public class StickToBone : MonoBehaviour {
    public Transform target;
    Vector3 offset;

    void Awake () {
        offset = transform.position - target.position;
    }

    void Start () {
	}
	
	void Update () {
	}

    private void LateUpdate() {
        transform.position = target.position + offset;
        transform.rotation = target.rotation;
    }
}
