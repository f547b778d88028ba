/*
 * Sets its renderer's material alpha from an accumulated clock: alpha rises from 0 to 1 over
 * fadeInTime, and once fadeOutAt is set it falls back to 0 over fadeOutTime, then the component
 * disables itself. Reset restarts the clock and hides the colour.
 */
using UnityEngine;

/// <summary>
/// Fades its renderer's material colour in when enabled; SetupFadeOutDelay makes it fade out
/// again after fadeOutDelay.
/// </summary>
public class MatFade : MonoBehaviour
{
    public Color color = Color.white;
    public float fadeInTime = 0.3f;
    public float fadeOutDelay = 0.5f;
    public float fadeOutTime = 0.3f;

    float time;
    float fadeOutAt = -1;

    public void Reset ()
    {
        time = 0;
        fadeOutAt = -1;
        SetAlpha (0);
    }

    public void SetupFadeOutDelay ()
    {
        // Fade-out starts after the fade-in ends; from time 0 with the defaults, 0 + 0.3 + 0.5
        // gives 0.8 s.
        fadeOutAt = time + fadeInTime + fadeOutDelay;
    }

    public void InstantFadeOut ()
    {
        SetAlpha (0);
        enabled = false;
    }

    void Update ()
    {
        time += Time.deltaTime;
        float a = fadeInTime > 0 ? Mathf.Clamp01 (time / fadeInTime) : 1;
        if (fadeOutAt >= 0 && time >= fadeOutAt)
        {
            a = fadeOutTime > 0 ? 1 - Mathf.Clamp01 ((time - fadeOutAt) / fadeOutTime) : 0;
            if (a <= 0)
            {
                enabled = false;
            }
        }
        SetAlpha (a);
    }

    void SetAlpha (float a)
    {
        Color c = color;
        c.a *= a;
        GetComponent<Renderer> ().material.color = c;
    }
}
