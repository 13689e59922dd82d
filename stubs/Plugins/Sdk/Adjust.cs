// Stand-in for the Adjust attribution SDK: logs the start and the events it is given.
using UnityEngine;

public static class Adjust
{
	public static void start(string appToken)
	{
		Debug.Log("Adjust: start " + appToken);
	}

	public static void trackEvent(string eventToken)
	{
		Debug.Log("Adjust: event " + eventToken);
	}
}
