/*
 * Starts OneSignal push notifications, choosing the debug app id when MainGame.cfg.test_server is
 * set. Received and opened notifications both go to one handler, which only logs them. Init also
 * registers IdsAvailableDelegate, which stores the OneSignal player id that GetPushID returns.
 * Until that callback runs, GetPushID returns String.Empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Facebook;
using Facebook.MiniJSON;

[Serializable]
public class GJPushNotifications 
{
	[NonSerialized]
	private static String app_id_debug = "ONESIGNAL_DEBUG_APP_ID";

	[NonSerialized]
	private static String app_id      = "ONESIGNAL_APP_ID";

	[NonSerialized]
	private static String google_project_number = "GOOGLE_PROJECT_NUMBER";

	[NonSerialized]
	private static String id = String.Empty;

	public static void Init()
	{
		Debug.Log("GJPushNotifications: Init, google_project_number = " + google_project_number);

		OneSignal.StartInit( !MainGame.cfg.test_server ? app_id : app_id_debug, google_project_number)
			.HandleNotificationReceived(HandleRecieve)
				.HandleNotificationOpened(HandleOpen)
					.EndInit();


		
		Debug.Log("GJPushNotifications: IdsAvailableDelegate");
		OneSignal.IdsAvailable(IdsAvailableDelegate);
	}
	
	private static void HandleOpen(OSNotificationOpenedResult result) 
		{   
		
		Debug.Log("GJPushNotifications: HandleOpen");
		String message = result.notification.payload.body;
		Dictionary<String, object> additionalData = result.notification.payload.additionalData;
		
		HandleNotification(message, additionalData, result.notification.payload.contentAvailable);
	}
	
	private static void HandleRecieve(OSNotification result) {
		
		Debug.Log("GJPushNotifications: HandleRecieve");
		String message = result.payload.body;
		Dictionary<String, object> additionalData = result.payload.additionalData;
	
		HandleNotification(message, additionalData, result.payload.contentAvailable);
	}
	
	/// <summary>
	/// isActive carries the payload's contentAvailable flag; the message and additionalData are not
	/// acted on.
	/// </summary>
	private static void HandleNotification(String message, Dictionary<String, object> additionalData, System.Boolean isActive) {

		Debug.Log("GJPushNotifications: HandleNotification, msg = " + message + ", isActive = "+ isActive);

	}

	
	/// <summary>
	/// OneSignal tag values are strings, so the integer is converted by concatenation with an empty
	/// string.
	/// </summary>
	public static void SetTag(String key, int v)
	{
		Debug.Log("GJPushNotifications: SendTag '" + key + "' = "+ v);
		OneSignal.SendTag(key, "" + v);
	}
	
	
	public static String GetPushID()
	{
		return id;
	}
	
	
	private static void IdsAvailableDelegate(String playerID, String pushToken) {
		Debug.Log("IdsAvailableDelegate. player id = " + playerID  + ", token = " + pushToken);
		id = playerID;
	}

}
