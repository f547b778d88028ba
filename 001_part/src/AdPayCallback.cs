/*
 * Keeps a persistent Unity component that turns comma-separated purchase results into a one-shot
 * callback and drives timed ad calls each frame. The static fields act as shared flags and
 * timestamps that Update reads every frame and clears once it has acted on them.
 */
using System;
using UnityEngine;

public class AdPayCallback : MonoBehaviour
{
    public static string[] kProductIDs = new string[]
    {
        "diamond1",
        "diamond2",
        "diamond3",
        "diamond4",
        "diamond5",
        "diamond6",

    "ud1_starter_099",
    "ud1_starter_499",
    "ud1_starter_999",
    "ud1_daily_cube_099",
    "ud1_daily_cube_499",
    "ud1_daily_cube_1999",
    "ud1_daily_potion_099",
    "ud1_daily_potion_499",
    "ud1_daily_potion_999",
    "ud1_daily_money_099",
    "ud1_daily_money_499",
    "ud1_daily_money_999",
    };
    private Action<string> callback;
    private static AdPayCallback mInstance = null;
    public static int _id;

    public static AdPayCallback Instance
    {
        get
        {
            // Awake assigns mInstance, so once the scene object has woken this returns it.
            if (mInstance == null)
            {
                mInstance = new AdPayCallback();
            }
            return mInstance;
        }
    }

    public static string _pay = "";
    public static bool pause = false;
    public static float pauseTime = 0.0f;
    public static float realTime = 0.0f;
    public static bool doubleReward = false;
    public static bool menuFlag = false;

    private void Awake()
    {
        Debug.Log("+++AdPayCallback Awake: ");
        mInstance = this;
        // Keeps the object across scene loads, so a pending callback and the per-frame checks
        // survive.
        DontDestroyOnLoad(this.gameObject);
    }

    public void handleResult(string result)
    {
        Debug.Log("+++AdPayCallback handleResult: " + result);

        if (!string.IsNullOrEmpty(result))
        {
            string[] kArrayTemp = result.Split(',');
            // Only status "1" counts as a success: for "1,abc,xyz" the log shows "abc" and the
            // callback receives "xyz".
            if (kArrayTemp[0].Equals("1"))
            {
                Debug.Log("+++AdPayCallback payid : " + kArrayTemp[1]);
                Debug.Log("+++AdPayCallback payStr : " + kArrayTemp[2]);

                if (callback != null)
                {
                    Debug.Log("callback is not null");
                    PlayerPrefs.SetInt("NoAds", 1);
                    callback(kArrayTemp[2]);
                    // Clearing makes the callback one-shot; a later success does nothing until
                    // SetCallback runs again.
                    callback = null;
                }
            }
        }
    }

    public void SetCallback(Action<string> action)
    {
        callback = action;
    }

    private void Update()
    {
        AdPayCallback.realTime = Time.realtimeSinceStartup;

        // With pauseTime 10.0, the screen ad fires once realTime reaches 15.0, and clearing pause
        // stops it from repeating.
        if (AdPayCallback.pause && (AdPayCallback.realTime - AdPayCallback.pauseTime >=5.0f))
        {
            Adunion4Unity.Instance.DoScreenAd("11");
            AdPayCallback.pause = false;
        }
        if (AdPayCallback.menuFlag)
        {
            AdVedioCallBack.Instance.DoDelay("15");
            AdPayCallback.menuFlag = false;
        }
    }
}
