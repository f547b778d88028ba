/*
 * Averages frames per second over half-second windows of unscaled time and writes the floored mean
 * to a Text, or to this object's Text when none is assigned. Each sample is timeScale /
 * unscaledDeltaTime, so 60 Hz at timeScale 1 reads 60.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS_CSharp : MonoBehaviour
{

    public Text txt;
    float fps_accum = 0f;
    float fps_frames = 0f;
    float fps_timeleft;
    float fps_updateInterval = 0.5f;

    void Start()
    {
        if (txt == null)
        {
            txt = GetComponent<Text>();
        }

        fps_timeleft = fps_updateInterval;
    }

    void Update()
    {
        fps_timeleft -= Time.unscaledDeltaTime;
        fps_accum += Time.timeScale / Time.unscaledDeltaTime;
        ++fps_frames;

        if (fps_timeleft <= 0.0)
        {
            txt.text = "FPS - " + Mathf.Floor(fps_accum / fps_frames);
            fps_timeleft = fps_updateInterval;
            fps_accum = 0.0F;
            fps_frames = 0;
        }
    }

}
