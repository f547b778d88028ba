// Stand-in for Firebase Analytics (not the real one): events are written to the log, nothing is sent.
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public Parameter(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public string Value { get; private set; }
	}

	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name)
		{
			Debug.Log("Analytics event: " + name);
		}

		public static void LogEvent(string name, Parameter parameter)
		{
			Debug.Log("Analytics event: " + name + " (" + parameter.Name + "=" + parameter.Value + ")");
		}
	}
}
