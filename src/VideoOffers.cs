using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rewarded-video networks (VideoOfferSystem providers), started once the player is loaded,
/// and the cross-promotion ad shown after quests. A player sees at most MAX_DAILY_VIDEO_OFFERS
/// videos a day (the "shown_vo" count in the player's unistorage).
/// </summary>
public static class VideoOffers
{
	public static int MAX_DAILY_VIDEO_OFFERS = 5;

	public static List<VideoOfferSystem> systems = new List<VideoOfferSystem>();

	public static void Init()
	{
		if (systems.Count > 0)
			return;
		systems.Add(new VO_UnityAds());
		systems.Add(new VO_SuperSonic());
		foreach (VideoOfferSystem s in systems)
			s.Init();
	}

	/// <summary>
	/// The first network with a video ready, or null.
	/// </summary>
	public static VideoOfferSystem GetAvailable()
	{
		foreach (VideoOfferSystem s in systems)
			if (s.IsAvailable())
				return s;
		return null;
	}

	public static void ShowCrossPromoQuestAd()
	{
		VideoOfferSystem s = GetAvailable();
		if (s == null)
		{
			Debug.Log("VideoOffers: no cross-promo ad ready");
			return;
		}
		s.Show(new CallableAction(delegate
		{
			Debug.Log("VideoOffers: cross-promo ad done");
		}));
	}
}
