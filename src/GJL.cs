using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localisation: one asset per language (Resources/Locales/lng_CODE) holding keys and their texts
/// in two parallel lists. L looks a key up in the loaded language and returns the key itself when
/// the language or the key is missing. "{0}", "{1}", ... in a text are replaced by the arguments.
/// </summary>
[Serializable]
public class GJL : ScriptableObject
{
	public List<string> keys = new List<string>();
	public List<string> values = new List<string>();

	[NonSerialized]
	private Dictionary<string, string> dict;

	[NonSerialized]
	public static string[] AVAILABLE_LOCALES = new string[] { "en", "ru" };
	[NonSerialized]
	public static Dictionary<string, GJL> langs = new Dictionary<string, GJL>();
	[NonSerialized]
	public static GJL cur_lang;
	[NonSerialized]
	public static string cur_locale;

	// Characters of the game fonts that draw the coin, crystal and leaderboard token icons.
	[NonSerialized]
	public static string CHAR_COINS = "\u00A2";
	[NonSerialized]
	public static string CHAR_CRI = "\u00A4";
	[NonSerialized]
	public static string CHAR_LB_TOKEN = "\u00A7";

	/// <summary>
	/// The text of key, or null when this language has none.
	/// </summary>
	public string GetText(string key)
	{
		if (dict == null)
		{
			dict = new Dictionary<string, string>();
			int n = Mathf.Min(keys.Count, values.Count);
			for (int i = 0; i < n; i++)
				dict[keys[i]] = values[i];
		}
		string s;
		return dict.TryGetValue(key, out s) ? s : null;
	}

	public static string L(string key)
	{
		if (key == null)
			return string.Empty;
		string s = cur_lang != null ? cur_lang.GetText(key) : null;
		return s ?? key;
	}

	public static string L(string key, params object[] args)
	{
		string s = L(key);
		if (args != null)
		{
			for (int i = 0; i < args.Length; i++)
				s = s.Replace("{" + i + "}", args[i] == null ? string.Empty : args[i].ToString());
		}
		return s;
	}

	/// <summary>
	/// The locale of the device language when the game has it, else "en".
	/// </summary>
	public static string GetLocaleCode()
	{
		if (cur_locale != null)
			return cur_locale;
		string code = "en";
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Russian:
			case SystemLanguage.Ukrainian:
			case SystemLanguage.Belarusian:
				code = "ru";
				break;
		}
		if (Array.IndexOf(AVAILABLE_LOCALES, code) == -1)
			code = "en";
		return code;
	}

	/// <summary>
	/// Makes the device language current. A language not loaded yet (by AssetsVer) is loaded from
	/// Resources; when it cannot be found English is used.
	/// </summary>
	public static void LoadLangugage()
	{
		string code = GetLocaleCode();
		GJL l = GetLang(code);
		if (l == null && code != "en")
		{
			code = "en";
			l = GetLang(code);
		}
		cur_locale = code;
		cur_lang = l;
		if (l == null)
			Debug.LogError("GJL.LoadLangugage: no language data for '" + code + "'");
	}

	private static GJL GetLang(string code)
	{
		GJL l;
		if (langs.TryGetValue(code, out l) && l != null)
			return l;
		l = GJCommons.LoadResource<GJL>("Locales/lng_" + code);
		if (l != null)
			langs[code] = l;
		return l;
	}

	// The texts below are shown by the preloader before any language data is loaded.

	public static string GetLoadingContentString()
	{
		return GetLocaleCode() == "ru" ? "Загрузка..." : "Loading...";
	}

	public static string GetTryingToConnectString()
	{
		return GetLocaleCode() == "ru" ? "Подключение к серверу..." : "Trying to connect...";
	}

	public static string GetAndroidLowMessage()
	{
		return GetLocaleCode() == "ru" ? "Низкое разрешение экрана: игра может выглядеть хуже." : "Your screen resolution is low: the game may look worse.";
	}

	public static string GetNeedToDownloadMessage()
	{
		return GetLocaleCode() == "ru" ? "Для загрузки данных игры нужен интернет." : "An internet connection is needed to download the game data.";
	}
}
