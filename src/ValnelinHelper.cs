using System;
using UnityEngine;

/// <summary>
/// Device facts the game's server is told at registration and login: the Google advertising id
/// (empty when the device has none or the player limits ad tracking).
/// </summary>
public static class ValnelinHelper
{
	static string advertising_id;

	public static string GetAdvertisingId()
	{
		if (advertising_id != null)
			return advertising_id;
		advertising_id = string.Empty;
		if (Application.platform != RuntimePlatform.Android)
			return advertising_id;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
		{
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject info = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity);
			if (info != null && !info.Call<bool>("isLimitAdTrackingEnabled"))
			{
				string id = info.Call<string>("getId");
				advertising_id = id == null ? string.Empty : id;
			}
		}
		Debug.Log("ValnelinHelper: advertising id " + (advertising_id == string.Empty ? "none" : advertising_id));
		return advertising_id;
	}
}
