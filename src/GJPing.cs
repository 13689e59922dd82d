using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A connectivity check apart from the game server's own session: every PERIOD seconds it asks
/// the game server's ping address over plain HTTP. Any HTTP answer, even an error status, means the
/// network is there; no answer (no connection, no host, a timeout) means it is not.
/// </summary>
public static class GJPing
{
	public static float PERIOD = 30;

	/// <summary>
	/// The last check's result; false until the first check has been answered.
	/// </summary>
	public static bool internet_available;

	static bool started;

	/// <summary>
	/// Starts the checks, run on the main game engine. Later calls do nothing.
	/// </summary>
	public static void Init()
	{
		if (started)
			return;
		started = true;
		GJGameEngine.GetMe().StartCoroutine(PingLoop());
	}

	static IEnumerator PingLoop()
	{
		while (true)
		{
			WWW www = new WWW(RefFactory.SERVER_URL + "/ping?r=" + UnityEngine.Random.Range(1, 99999999));
			yield return www;
			bool answered = www.error == null || (www.responseHeaders != null && www.responseHeaders.Count > 0);
			if (answered != internet_available)
				Debug.Log("GJPing: internet_available = " + answered + (www.error != null ? " (" + www.error + ")" : string.Empty));
			internet_available = answered;
			yield return new WaitForSeconds(PERIOD);
		}
	}
}
