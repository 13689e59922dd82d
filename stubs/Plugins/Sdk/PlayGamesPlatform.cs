// Stand-in for Google Play Games' PlayGamesPlatform (namespace GooglePlayGames): a social platform
// built on the engine stand-in's local one, whose test user signs in at once and whose reported
// achievement progress is kept; Activate makes it the platform behind UnityEngine.Social. Adds
// incremental achievements (steps kept in memory) and saved games (SavedGameClient).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform instance;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				return instance;
			}
		}

		/// <summary>Steps added to each incremental achievement, by id.</summary>
		public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();

		readonly PlayGamesClientConfiguration configuration;
		readonly SavedGameClient saved_games = new SavedGameClient();

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("PlayGames: activated");
			Social.Active = Instance;
			return Instance;
		}

		public bool IsAuthenticated()
		{
			return localUser.authenticated;
		}

		/// <summary>Null until the player is signed in, and without EnableSavedGames.</summary>
		public ISavedGameClient SavedGame
		{
			get { return IsAuthenticated() && configuration.EnableSavedGames ? saved_games : null; }
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			int v;
			Steps.TryGetValue(achievementID, out v);
			if (ok)
				Steps[achievementID] = v + steps;
			Debug.Log("PlayGames: achievement " + achievementID + " + " + steps + " steps" + (ok ? "" : " refused: not signed in"));
			callback(ok);
		}
	}
}
