/*
 * Each frame, copies the target's position plus offsetPos and its rotation onto this object, as
 * the two flags select; nothing happens while target is null.
 */
using UnityEngine;

public class AttachTransform : MonoBehaviour
{
    public Transform target;

    public Vector3 offsetPos;

    public bool position;
    public bool rotation;

    void Start()
    {
    }

    void Update()
    {
        if (target == null)
            return;

        if (position && target.position + offsetPos != transform.position)
        {
            transform.position = target.position + offsetPos;
        }

        if (rotation && target.rotation != transform.rotation)
        {
            transform.rotation = target.rotation;
        }
    }
}
