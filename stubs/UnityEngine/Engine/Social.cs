// Stand-in for the Unity engine's Social API (UnityEngine.SocialPlatforms): the interfaces a platform
// implements, and a local platform whose test user signs in at once and keeps reported progress and scores.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
	public enum UserScope { Global, FriendsOnly }
	public enum TimeScope { Today, Week, AllTime }

	public struct Range
	{
		public int from;
		public int count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
	}

	public interface IScore
	{
		void ReportScore(Action<bool> callback);
		string leaderboardID { get; set; }
		long value { get; set; }
		DateTime date { get; }
		string formattedValue { get; }
		string userID { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		void SetUserFilter(string[] userIDs);
		void LoadScores(Action<bool> callback);
		bool loading { get; }
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		TimeScope timeScope { get; set; }
		IScore localUserScore { get; }
		uint maxRange { get; }
		IScore[] scores { get; }
		string title { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	/// The engine's local platform: a test user, achievements and scores kept in memory.
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName => "Local User";
			public string id => "0";
			public bool isFriend => false;
			public UserState state => UserState.Online;
			public Texture2D image => null;
			public IUserProfile[] friends => new IUserProfile[0];
			public bool authenticated { get; set; }
			public bool underage => false;
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
			public void Authenticate(Action<bool, string> callback) { authenticated = true; callback?.Invoke(true, null); }
			public void LoadFriends(Action<bool> callback) => callback?.Invoke(true);
		}

		class Achievement : IAchievement
		{
			public Local owner;
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed => percentCompleted >= 100.0;
			public bool hidden => false;
			public DateTime lastReportedDate { get; set; }
			public void ReportProgress(Action<bool> callback) => owner.ReportProgress(id, percentCompleted, callback);
		}

		class Score : IScore
		{
			public Local owner;
			public string leaderboardID { get; set; }
			public long value { get; set; }
			public DateTime date { get; set; } = DateTime.Now;
			public string formattedValue => value.ToString();
			public string userID => "0";
			public int rank => 1;
			public void ReportScore(Action<bool> callback) => owner.ReportScore(value, leaderboardID, callback);
		}

		class Board : ILeaderboard
		{
			public Local owner;
			public void SetUserFilter(string[] userIDs) { }
			public void LoadScores(Action<bool> callback) => owner.LoadScores(this, callback);
			public bool loading => false;
			public string id { get; set; }
			public UserScope userScope { get; set; }
			public Range range { get; set; } = new Range(1, 10);
			public TimeScope timeScope { get; set; } = TimeScope.AllTime;
			public IScore localUserScore { get; set; }
			public uint maxRange => 1;
			public IScore[] scores { get; set; } = new IScore[0];
			public string title => id;
		}

		readonly User m_User = new User();
		/// Reported achievement progress by id.
		public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
		/// Reported best scores by leaderboard id.
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public ILocalUser localUser => m_User;
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback?.Invoke(new IUserProfile[0]);
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Progress[achievementID] = Math.Max(progress, Progress.TryGetValue(achievementID, out double p) ? p : 0.0);
			callback?.Invoke(m_User.authenticated);
		}
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback?.Invoke(new IAchievementDescription[0]);
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var r = new List<IAchievement>();
			foreach (var kv in Progress) r.Add(new Achievement { owner = this, id = kv.Key, percentCompleted = kv.Value });
			callback?.Invoke(r.ToArray());
		}
		public IAchievement CreateAchievement() => new Achievement { owner = this };
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!Scores.TryGetValue(board, out long s) || score > s) Scores[board] = score;
			callback?.Invoke(m_User.authenticated);
		}
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) =>
			callback?.Invoke(Scores.TryGetValue(leaderboardID, out long s) ? new IScore[] { new Score { owner = this, leaderboardID = leaderboardID, value = s } } : new IScore[0]);
		public ILeaderboard CreateLeaderboard() => new Board { owner = this };
		public void ShowAchievementsUI() => Debug.Log("Social: achievements UI");
		public void ShowLeaderboardUI() => Debug.Log("Social: leaderboard UI");
		public void Authenticate(ILocalUser user, Action<bool> callback) => user.Authenticate(callback);
		public void Authenticate(ILocalUser user, Action<bool, string> callback) => user.Authenticate(callback);
		public void LoadFriends(ILocalUser user, Action<bool> callback) => callback?.Invoke(true);
		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			if (board is Board b) LoadScores(b.id, s => { b.scores = s; b.localUserScore = s.Length > 0 ? s[0] : null; });
			callback?.Invoke(true);
		}
		public bool GetLoading(ILeaderboard board) => false;
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;

		public static ISocialPlatform Active { get => s_Active ??= new Local(); set => s_Active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Active.LoadUsers(userIDs, callback);
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => Active.LoadAchievementDescriptions(callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
		public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
		public static IAchievement CreateAchievement() => Active.CreateAchievement();
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

		internal static void ResetAll() => s_Active = null;
	}
}
