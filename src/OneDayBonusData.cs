using System;
using System.Collections.Generic;

/// <summary>
/// Balance data: one day of the daily bonus, one prize per week of the streak.
/// </summary>
[Serializable]
public class OneDayBonusData
{
	public List<GameRes> bonuses_list = new List<GameRes>();

	/// <summary>
	/// The prize of the current week (DailyBonusData.week_in_list, 1-based); past the end of the
	/// list the last one.
	/// </summary>
	public virtual GameRes GetBonus()
	{
		if (bonuses_list.Count == 0)
			return new GameRes();
		int w = MainGame.game_data.daily_bonuses.week_in_list - 1;
		if (w >= bonuses_list.Count)
			w = bonuses_list.Count - 1;
		if (w < 0)
			w = 0;
		return bonuses_list[w];
	}
}
