/*
 * Achievement form of the player quest list: the constructor flags it as achievements. The
 * counters report the total and how many currently pass their check. InitAchSystem adds quests for
 * achievement descriptions not yet held, then marks the player dirty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerAch : PlayerQuests {
	
	public PlayerAch () {
		is_achievments = true;	
	}
	[System.NonSerialized]
	static int _total_ach = -1;
	
	/// <summary>
	/// The count is cached in a static on first read, so later additions and other instances keep
	/// the first value.
	/// </summary>
	public virtual int total_ach { get { 
		if (_total_ach == -1)
            {
                _total_ach = quests.Count;
            }
            return _total_ach;
	 }}
	
	public virtual int ready_ach {get{ 
		int res = 0;
        foreach (Quest quest in CollectionViews.GetArray<Quest>(quests))
        {
            // Each read re-evaluates every achievement against the player.
            if (quest.CheckQuest(MainGame.player))
            {
                res++;
            }
        }
        return res; }}
	
	public virtual void InitAchSystem () {
		List<QuestDescription>new_achi = new List<QuestDescription>();
        foreach (var adesc in CollectionViews.GetArray<QuestDescription>(MainGame.game_data.achievments_desc))
        {
            if (!QuestIsAlreadyTake(adesc.id))
            {
                new_achi.Add(adesc);
                Quest q = new Quest(adesc);
                // New achievements go to the front of the list.
                quests.Insert(0, q);
            }
        }
        Debug.Log("!!!find new achievments count =" + new_achi.Count);
        MainGame.player.SetDirty();
	}

}
