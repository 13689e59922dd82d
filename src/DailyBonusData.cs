/*
 * Configures a daily bonus cycle of five days and four weeks from the player's streak counters on
 * MainGame.player. day_in_week and week_in_list fold these counters into 1-based positions.
 * GetCurDayBonuses and GetThisWeekBonus index the configured lists with a position or the day
 * counter and clamp indexes past the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class DailyBonusData
{
    [NonSerialized]
    public static int DAY_IN_ROW = 5;
    
    [NonSerialized]
    public static int WEEK_IN_ROW = 4;
    
    public List<OneDayBonusData> daily_bonuses;
    
    public List<GameRes> weeks_bonuses;
    
    public List<string> week4_left_icon_ids;
    
    public List<GameRes> week4_mega_bonuses;
    
    public DailyBonusData()
    {
        daily_bonuses = new List<OneDayBonusData>();
        weeks_bonuses = new List<GameRes>();
        week4_left_icon_ids = new List<string>();
        week4_mega_bonuses = new List<GameRes>();
    }
    
    public virtual int day_n
    {
        get
        {
            return MainGame.player.days_in_row;
        }
    }
    
    public virtual int week_n
    {
        get
        {
            return MainGame.player.weeks_in_row;
        }
    }
    
    public virtual int day_in_week
    {
        get
        {
            // Folds the streak into 1 to 5: day 7 gives 2, and day 10 gives 5 rather than 0.
            int _dnext = day_n % DAY_IN_ROW;
            if (RuntimeServices.EqualityOperator(_dnext, 0))
            {
                _dnext = DAY_IN_ROW;
            }
            return _dnext;
        }
    }
    
    public virtual int week_in_list
    {
        get
        {
            // Folds weeks the same way: week 4 and week 8 both give 4.
            int _week_n = week_n % WEEK_IN_ROW;
            if (RuntimeServices.EqualityOperator(_week_n, 0))
            {
                _week_n = WEEK_IN_ROW;
            }
            return _week_n;
        }
    }
    
    /// <summary>
    /// Days beyond the configured list reuse the last day's bonus; daily_bonuses needs at least one
    /// entry.
    /// </summary>
    public virtual GameRes GetCurDayBonuses()
    {
        int dnext = day_in_week;
        if (dnext > daily_bonuses.Count)
        {
            UnityEngine.Debug.Log(RuntimeServices.op_Addition("No prize for dat n = ", (object)dnext));
            dnext = daily_bonuses.Count;
        }
        
        return daily_bonuses[dnext - 1].GetBonus();
    }

    /// <summary>
    /// The week index comes from the day counter: day 7 gives (7-1)/5 = 1. The fifth day's
    /// bonuses_list serves as the weekly list, so at least five days must be configured, and weeks
    /// past its end reuse its last entry.
    /// </summary>
    public virtual GameRes GetThisWeekBonus()
    {
        var week_n = (int)Mathf.Floor((day_n - 1) / DAY_IN_ROW);
        if (week_n >= daily_bonuses[4].bonuses_list.Count)
        {
            UnityEngine.Debug.Log(RuntimeServices.op_Addition("No prize for dat n = ", (object)week_n));
            week_n = daily_bonuses[4].bonuses_list.Count - 1;
        }
        return daily_bonuses[4].bonuses_list[week_n];
    }
    /// <summary>
    /// Appends a day built from the given list; always returns null.
    /// </summary>
    public virtual GameRes AddDayBonus(List<GameRes> list)
    {
        var dayData = new OneDayBonusData();
        dayData.bonuses_list = list;
        daily_bonuses.Add(dayData);
        return null;
    }
}
