using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Install attribution through AppsFlyer: the start, the first-run registration, purchases and
/// named events.
/// </summary>
public static class GJAppsFlyer
{
	static string DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

	/// <summary>
	/// PlayerPrefs key: 1 once the registration has been reported.
	/// </summary>
	static string REGISTRATION_KEY = "af_registration_sent";

	static bool inited;

	public static void Init()
	{
		if (inited)
			return;
		inited = true;
		AppsFlyer.init(DEV_KEY, Application.bundleIdentifier);
	}

	/// <summary>
	/// Reports the registration once per install.
	/// </summary>
	public static void StartTrackRegistration()
	{
		if (PlayerPrefs.GetInt(REGISTRATION_KEY, 0) == 1)
			return;
		PlayerPrefs.SetInt(REGISTRATION_KEY, 1);
		Dictionary<string, string> values = new Dictionary<string, string>();
		values["af_registration_method"] = "device";
		AppsFlyer.trackRichEvent("af_complete_registration", values);
	}

	public static void Purchase(float revenue, string currency, string type, string id)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		values["af_revenue"] = revenue.ToString(CultureInfo.InvariantCulture);
		values["af_currency"] = currency;
		values["af_content_type"] = type;
		values["af_content_id"] = id;
		values["af_quantity"] = "1";
		AppsFlyer.trackRichEvent("af_purchase", values);
	}

	public static void TrackEvent(string name)
	{
		AppsFlyer.trackRichEvent(name, new Dictionary<string, string>());
	}
}
