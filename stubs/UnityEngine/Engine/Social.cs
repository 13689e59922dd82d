// Stand-in for the Unity engine's Social API (UnityEngine.SocialPlatforms): the interfaces a platform
// implements, and a local platform whose test user signs in at once and keeps reported achievement progress.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	/// The engine's local platform: a test user, and achievement progress kept in memory.
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		}

		readonly User m_User = new User();
		/// Reported achievement progress by id.
		public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public ILocalUser localUser => m_User;
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Progress[achievementID] = Math.Max(progress, Progress.TryGetValue(achievementID, out double p) ? p : 0.0);
			callback?.Invoke(m_User.authenticated);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;

		public static ISocialPlatform Active { get => s_Active ??= new Local(); set => s_Active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);

		internal static void ResetAll() => s_Active = null;
	}
}
