/*
 * Signs in to Google Play Games with saved games enabled, first installing it as the Social
 * platform. The gpgs_enabled preference is reset to 0 before the asynchronous sign-in and set to 1
 * only on success. Success is also the only case that sets IsAuthenticated true and runs the
 * callback.
 */
using System;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class GpgsHelper
{
	public static bool IsAuthenticated {get; private set;}

	public static void Authenticate(Action callback)
	{
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
			.Build();
		
		PlayGamesPlatform.InitializeInstance(config);
		
		PlayGamesPlatform.DebugLogEnabled = true;
		
		PlayGamesPlatform.Activate ();

		
		PlayerPrefs.SetInt("gpgs_enabled", 0);
		Social.localUser.Authenticate((bool success) => {
			IsAuthenticated = success;

			if(success) 
			{
				PlayerPrefs.SetInt("gpgs_enabled", 1);
				Debug.Log("[gpgs] Play games platform: signed in. gpgs_enabled = " + PlayerPrefs.GetInt("gpgs_enabled"));

				if (callback != null)
				{
					callback();
				}
			}
			else 
			{
				PlayerPrefs.SetInt("gpgs_enabled", 0);
				Debug.Log("[gpgs] Play games platform: authentication error. gpgs_enabled = " + PlayerPrefs.GetInt("gpgs_enabled"));
			}
		});
	}
}
