// Stand-in for the Tapjoy plugin (TapjoyPlugin): the offer wall and the points balance. The
// offer wall is shown and closed at once, so the balance stays 0; the balance is handed to
// TapPointsReceived. Every call is logged.
using System;
using UnityEngine;

public static class TapjoyPlugin
{
	public static event Action<int> TapPointsReceived;

	public static void ShowOffers()
	{
		Debug.Log("Tapjoy: offer wall shown and closed at once");
	}

	public static void GetTapPoints()
	{
		Debug.Log("Tapjoy: points balance 0");
		if (TapPointsReceived != null)
			TapPointsReceived(0);
	}
}
