// Stand-in for the video ad plugin (namespace Any.RepSys) through which the game's rewarded-video
// providers (VO_UnityAds, VO_SuperSonic) reach their ad networks. A network started with its app
// key has a video ready; showing it plays the video, which ends at once, watched to the end, and
// reports that to the caller; the next video is ready at once. Every call is logged.
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace Any.RepSys
{
	public static class VideoAds
	{
		static readonly HashSet<string> started = new HashSet<string>();

		public static void Init(string app_key)
		{
			started.Add(app_key);
			Debug.Log("VideoAds: network " + app_key + " started, a video is ready");
		}

		public static bool IsReady(string app_key)
		{
			return started.Contains(app_key);
		}

		/// <summary>Plays a video of the network; finished(true) when it was watched to the end.</summary>
		public static void Show(string app_key, string placement, Action<bool> finished)
		{
			if (!IsReady(app_key))
			{
				Debug.Log("VideoAds: network " + app_key + " has no video ready");
				finished(false);
				return;
			}
			Debug.Log("VideoAds: network " + app_key + " played video " + placement + " to the end");
			finished(true);
		}
	}
}
