using System;
using UnityEngine;

/// <summary>
/// The player's Instagram access token, which the game's server hands over as an income once the
/// player has connected the account; kept in PlayerPrefs "instagram_token". waiting_token is set
/// while such an income is expected, and holds back the rest of the server's start-up chain.
/// </summary>
public static class GJInstagram
{
	public static string instagram_token = string.Empty;

	public static bool waiting_token;

	static string TOKEN_KEY = "instagram_token";

	public static void Load()
	{
		instagram_token = PlayerPrefs.GetString(TOKEN_KEY, string.Empty);
	}

	/// <summary>
	/// Keeps the token; the Instagram login quest counts it.
	/// </summary>
	public static void SetToken(string token)
	{
		Debug.Log("GJInstagram: token set");
		instagram_token = token == null ? string.Empty : token;
		waiting_token = false;
		PlayerPrefs.SetString(TOKEN_KEY, instagram_token);
		PlayerPrefs.Save();
		if (MainGame.player != null)
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_LOGIN_INSTAGRAM, -1);
	}
}
