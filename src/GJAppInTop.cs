using System;
using UnityEngine;

/// <summary>
/// The app-ranking tracker, started once the game has loaded. No plugin of it is in the build, so
/// the start is only logged.
/// </summary>
public static class GJAppInTop
{
	static bool inited;

	public static void Init()
	{
		if (inited)
			return;
		inited = true;
		Debug.Log("GJAppInTop: Init");
	}
}
