using System;
using UnityEngine;

/// <summary>
/// Install attribution through Adjust: the start and named events.
/// </summary>
public static class GJAdjust
{
	static string APP_TOKEN = "YOUR_ADJUST_APP_TOKEN";

	static bool inited;

	public static void Init()
	{
		if (inited)
			return;
		inited = true;
		Adjust.start(APP_TOKEN);
	}

	public static void SendEvent(string name)
	{
		if (!inited)
			Init();
		Adjust.trackEvent(name);
	}
}
