/*
 * Lazily created singleton that sends named events to Firebase Analytics. It reports only when the
 * configured analytic version is not newer than the start version and the debug login is off.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticManager
{
    static AnalyticManager _Instance;
    public static AnalyticManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new AnalyticManager();
            }
            return _Instance;
        }
        set
        {
            _Instance = value;
        }
    }

    bool isOnAnalyticVersion;

    /// <summary>
    /// Compares the dot-separated versions part by part from the left, and the first unequal part
    /// decides. Example: analytic 1.4 against start 1.3 turns reporting off, while 1.2 against 1.3,
    /// or equal versions, leave it on. Extra parts on the longer version are ignored, and a
    /// non-numeric part makes int.Parse throw.
    /// </summary>
    public AnalyticManager()
    {
        string[] analyticVersion = ConfigManager.analyticVersion.Split('.');
        string[] startVersion = ConfigManager.startVersion.Split('.');

        isOnAnalyticVersion = true;
        for (int i = 0; i < analyticVersion.Length && i < startVersion.Length; i++)
        {
            int analyticPart = int.Parse(analyticVersion[i]);
            int startPart = int.Parse(startVersion[i]);
            if (analyticPart > startPart)
            {
                isOnAnalyticVersion = false;
                break;
            }
            if (analyticPart < startPart)
            {
                break;
            }
        }
    }

    public void ReportEvent(string message, string param = null)
    {
        if (!isOnAnalyticVersion || ConfigManager.isLoggedInDebug)
        {
            return;
        }

        message = message.ReplaceSpecialChars("0-9a-zA-Z_", "_");
        // A name longer than 40 characters is cut to its first 39.
        if (message.Length > 40)
        {
            Debug.LogWarning("WARNING: ReportEvent message length is too long: " + message.Length);
            message = message.Substring(0, 39);
        }

        Debug.Log("REPORT EVENT: " + message);
        // Exceptions from the logging call are only logged, so a failed report never reaches the
        // caller.
        try
        {
            if (string.IsNullOrEmpty(param))
                FirebaseAnalytics.LogEvent(message);
            else
            {
                param = param.ReplaceSpecialChars("0-9a-zA-Z_", "_");
                FirebaseAnalytics.LogEvent(message, new Parameter("val", param));
            }

            Debug.Log("END REPORT EVENT: " + message);
        }
        catch (System.Exception ex)
        {
            Debug.Log("REPORTEVENT EXCEPTION: " + ex.ToString());
        }
    }
}
