// Stand-in for the AppsFlyer SDK (not the real one): no network; events are written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	static string s_DevKey;
	static string s_AppId;
	static bool s_Started;

	public static void setAppsFlyerKey(string key)
	{
		s_DevKey = key;
	}

	public static void setAppID(string appId)
	{
		s_AppId = appId;
	}

	public static void init(string devKey)
	{
		s_DevKey = devKey;
		s_Started = !string.IsNullOrEmpty(s_DevKey);
		Debug.Log("AppsFlyer: " + (s_Started ? "started for app " + s_AppId : "not started, no dev key"));
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		if (!s_Started) {
			Debug.Log("AppsFlyer: not started, event " + eventName + " dropped");
			return;
		}
		Debug.Log("AppsFlyer event: " + eventName + " {" + string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)) + "}");
	}
}
