using System;
using UnityEngine;

/// <summary>
/// Deep links: reads the address the app was opened with (the launching Android intent's data)
/// and acts on it through the callbacks DeepLinking sets. A link whose path is "bank" opens the
/// bank; one that carries a ref code ("ref/CODE" as path, or "ref=CODE" in the query) uses the
/// code; any other link is reported to Failed. A link is handled once.
/// </summary>
public static class ValneLinURIHelper
{
	public static Action BankOpen;
	public static Action<string> RefCodeUse;
	public static Action<string> Failed;

	static string last_uri = string.Empty;

	public static void Process()
	{
		string uri = GetLaunchURI();
		if (string.IsNullOrEmpty(uri) || uri == last_uri)
			return;
		last_uri = uri;
		Debug.Log("ValneLinURIHelper: link " + uri);
		Process(uri);
	}

	static void Process(string uri)
	{
		Uri u;
		if (!Uri.TryCreate(uri, UriKind.Absolute, out u))
		{
			Fail("not a link: " + uri);
			return;
		}
		// A custom scheme's "host" is the first part of the path ("scheme://bank").
		string path = (u.Host + u.AbsolutePath).Trim('/');
		string[] parts = path.Split('/');
		string code = GetQueryValue(u.Query, "ref");
		if (parts.Length >= 2 && parts[parts.Length - 2] == "ref")
			code = parts[parts.Length - 1];
		if (!string.IsNullOrEmpty(code))
		{
			if (RefCodeUse != null)
				RefCodeUse(Uri.UnescapeDataString(code));
		}
		else if (parts[parts.Length - 1] == "bank")
		{
			if (BankOpen != null)
				BankOpen();
		}
		else
			Fail("unknown link: " + uri);
	}

	static string GetQueryValue(string query, string key)
	{
		foreach (string kv in query.TrimStart('?').Split('&'))
		{
			int i = kv.IndexOf('=');
			if (i > 0 && kv.Substring(0, i) == key)
				return kv.Substring(i + 1);
		}
		return null;
	}

	static void Fail(string error)
	{
		if (Failed != null)
			Failed(error);
	}

	/// <summary>
	/// The data of the intent that started the activity, or empty.
	/// </summary>
	static string GetLaunchURI()
	{
		if (Application.platform != RuntimePlatform.Android)
			return string.Empty;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity == null)
				return string.Empty;
			AndroidJavaObject intent = activity.Call<AndroidJavaObject>("getIntent");
			if (intent == null)
				return string.Empty;
			string data = intent.Call<string>("getDataString");
			return data == null ? string.Empty : data;
		}
	}
}
