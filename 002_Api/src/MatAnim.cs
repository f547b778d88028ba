using UnityEngine;

/// <summary>
/// Pulses a float property of its renderer's material (the transformed form's glow).
/// </summary>
public class MatAnim : MonoBehaviour
{
    public string property = "_EmissionPower";
    public float minValue = 0f;
    public float maxValue = 1f;
    // Pulses per second.
    public float speed = 1f;

    float time;

    public void Reset ()
    {
        time = 0;
    }

    void Update ()
    {
        time += Time.deltaTime;
        GetComponent<Renderer> ().material.SetFloat (property, Mathf.Lerp (minValue, maxValue, Mathf.PingPong (time * speed * 2f, 1f)));
    }
}
