using UnityEngine;

public static class GJAndroidWorkaround
{
/// <summary>
/// Needs an Android player. It returns the default locale's language, such as "en".
/// </summary>
public static string GetAndroidLocale(){
	AndroidJavaClass locale_class = new AndroidJavaClass ("java/util/Locale");
	AndroidJavaObject localObject = locale_class.CallStatic<AndroidJavaObject>("getDefault");	
	string language = localObject.Call<string>("getLanguage");
	return language;
}
}
