// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): logs each event it is given.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Debug.Log("GameAnalytics: design event " + eventName + " = " + eventValue);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Debug.Log("GameAnalytics: business event " + amount + " " + currency + ", item " + itemType + ":" + itemId + ", cart " + cartType);
		}
	}
}
