// Stand-in for the OneSignal push SDK (OneSignal, OSNotification, OSNotificationOpenedResult):
// logs what it is given; registration answers at once with a local player id and no push token.
// The tags sent are kept for the player (Tags), as the push service keeps them. No push ever
// arrives, so the handlers are never called.
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
	public string body;
	public Dictionary<string, object> additionalData;
	public bool contentAvailable;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}

public static class OneSignal
{
	public const string LOCAL_PLAYER_ID = "local-push-player";

	public delegate void NotificationReceived(OSNotification notification);

	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public delegate void IdsAvailableCallback(string playerID, string pushToken);

	/// <summary>The tags sent for the player, by key: the last value sent wins.</summary>
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	public class Builder
	{
		public Builder HandleNotificationReceived(NotificationReceived handler)
		{
			return this;
		}

		public Builder HandleNotificationOpened(NotificationOpened handler)
		{
			return this;
		}

		public void EndInit()
		{
			Debug.Log("OneSignal: init done");
		}
	}

	public static Builder StartInit(string appID, string googleProjectNumber)
	{
		Debug.Log("OneSignal: init app " + appID + ", project " + googleProjectNumber);
		return new Builder();
	}

	public static void IdsAvailable(IdsAvailableCallback callback)
	{
		Debug.Log("OneSignal: ids available, player " + LOCAL_PLAYER_ID);
		callback(LOCAL_PLAYER_ID, null);
	}

	public static void SendTag(string key, string value)
	{
		Debug.Log("OneSignal: tag " + key + " = " + value);
		Tags[key] = value;
	}
}
