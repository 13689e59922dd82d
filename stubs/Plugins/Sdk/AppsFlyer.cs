// Stand-in for the AppsFlyer attribution SDK: a local install id, and the events it is given,
// logged.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public const string LOCAL_UID = "local-appsflyer-uid";

	public static string getAppsFlyerUID()
	{
		return LOCAL_UID;
	}

	public static void init(string devKey, string appId)
	{
		Debug.Log("AppsFlyer: init " + appId);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		var values = new List<string>();
		if (eventValues != null)
			foreach (KeyValuePair<string, string> kv in eventValues)
				values.Add(kv.Key + "=" + kv.Value);
		Debug.Log("AppsFlyer: event " + eventName + " " + string.Join(", ", values));
	}
}
