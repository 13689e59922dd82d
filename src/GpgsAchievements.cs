/*
 * Reports achievement progress to Google Play Games, but only when GpgsHelper has signed in and
 * the saved gpgs_enabled preference is 1; otherwise it logs and does nothing. A stateCount of 1
 * unlocks the achievement at 100 percent. Any other value increments it, and the result callbacks
 * only log.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GpgsAchievements
{
	public static void SetAchievementProgress(string id, int stateCount, bool isAchievementDone)
	{
		Debug.Log("[gpgs] SetAchievement start");

		if (string.IsNullOrEmpty(id))
		{
			Debug.LogError("[gpgs] Achievement id is null");
			return;
		}

		if (GpgsHelper.IsAuthenticated && PlayerPrefs.GetInt("gpgs_enabled") == 1)
		{
			if (stateCount == 1)
			{
				Social.ReportProgress (id, 100.0f, 
                                       delegate(bool success) {
                                            if(success) 
                                                Debug.Log("[gpgs] Achievement \"" + id + "\" is reported");
                                            else
						                        Debug.LogError("[gpgs] Achievement \"" + id + "\" is not reported");
					                   });
			}
			else
			{
                // Increments by the full stateCount when isAchievementDone is true and by one step
                // otherwise: stateCount 5 adds 5 or 1.
                PlayGamesPlatform.Instance.IncrementAchievement(id, isAchievementDone ? stateCount : 1, 
                                                                delegate(bool success) {
                                                                    if(success) 
                                                                        Debug.Log("[gpgs] Achievement \"" + id + "\" is incremented");
						                                            else
                                                                        Debug.LogError("[gpgs] Achievement \"" + id + "\" is not incremented");
					                                           });
			}      
		}
		else
		{
			Debug.Log("[gpgs] SetAchievement: not authenticated");
		}
	}
	
	
}
