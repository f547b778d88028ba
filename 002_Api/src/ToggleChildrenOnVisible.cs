/*
 * Turns the target objects on while this object's renderer is visible to any camera, and off when
 * it becomes invisible to all of them.
 */
using UnityEngine;

public class ToggleChildrenOnVisible : MonoBehaviour {

    public GameObject[] toggleTargets;

    void OnBecameVisible()
    {
        for (int i = 0; i < toggleTargets.Length; i++)
        {
            toggleTargets[i].SetActive(true);
        }
    }

    void OnBecameInvisible()
    {
        for (int i = 0; i < toggleTargets.Length; i++)
        {
            toggleTargets[i].SetActive(false);
        }
    }
}
