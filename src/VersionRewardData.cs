/*
 * Holds reward lists per platform and returns the rewards for builds newer than the player's last
 * recorded build, up to and including the current build. GetRewByVersion reads only the android
 * list, filters it by version and fills a new list, so the stored lists stay unchanged.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class VersionRewardData 
{
	public List<OneVersionRewData> ver_rew_ios;
	public List<OneVersionRewData> ver_rew_android;
	public List<OneVersionRewData> ver_rew_amazon;
	public List<OneVersionRewData> ver_rew_wp;
	public VersionRewardData()
	{
		ver_rew_ios = new List<OneVersionRewData>();
		ver_rew_android = new List<OneVersionRewData>();
		ver_rew_amazon = new List<OneVersionRewData>();
		ver_rew_wp = new List<OneVersionRewData>();
	}

	public virtual void ClearAll()
	{
		ver_rew_ios.Clear();
		ver_rew_android.Clear();
		ver_rew_amazon.Clear();
		ver_rew_wp.Clear();
		return;
	}

	public virtual List<OneVersionRewData> GetRewByVersion()
	{
		List<OneVersionRewData> reward_list = null;

		List<OneVersionRewData> filtered_rew_datas = new List<OneVersionRewData>();

		reward_list = ver_rew_android;

		// A stored build of zero is first set to the current build, which makes the range empty
		// and returns no rewards.
		if(0 == MainGame.player.last_build_version)
			MainGame.player.last_build_version = MainGame.cfg.build_ver;

		foreach(OneVersionRewData plans in CollectionViews.GetArray<OneVersionRewData>(reward_list))
		{
			// With last build 5 and current build 7, entries with ver 6 and 7 pass and ver 5 is
			// skipped.
			if (plans.ver <= MainGame.player.last_build_version)
				continue;

			if( plans.ver > MainGame.cfg.build_ver)
				continue;

			filtered_rew_datas.Add(plans);
		}
		return filtered_rew_datas;
	}
}
