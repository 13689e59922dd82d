/*
 * Serializable holder for a list of day numbers and a list of GameRes rewards, both starting
 * empty.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class DayReward
{
    public List<int> day_list;
    
    public List<GameRes> day_reward;
    
    public DayReward()
    {
        day_list = new List<int>();
        day_reward = new List<GameRes>();
    }
}
