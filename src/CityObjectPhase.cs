/*
 * Data for one build or upgrade phase of a city object: price, time, drops, and fields that only
 * some object kinds use. The friend helpers treat a null or empty all_friend_build_list as needing
 * no friends. AddFriendToResDescription turns each listed friend into a requirement entry in a
 * resource description list. The write-only reward property stores into universal_drop and creates
 * it on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class CityObjectPhase
{
    /// <summary>
    /// Keeps the int default of 0, which the constructor writes into phase_type; PHASE_UPGRADE is
    /// 1.
    /// </summary>
    [NonSerialized]
    public static int PHASE_BUILDING;
    
    [NonSerialized]
    public static int PHASE_UPGRADE = 1;
    
    [NonSerialized]
    public static int PARAM_NEED_BUILDER_DWARF = 1;
    
    public GameRes price;
    
    public UniversalDrop universal_drop;
    
    public UniversalDrop uni_pre_drop;
    
    public GameRes fasten_price;
    
    public int phase_time;
    
    public string animation_name;
    
    public int custom_param;
    
    public int phase_type;
    
    public bool is_usable;
    
    public string all_name;
    
    public int all_charm_start_time;
    
    public GameRes all_uncharm_price;
    
    public UniversalDrop all_uncharm_drop_income;
    
    public int all_uncharm_time;
    
    public int all_uncharm_fast_price;
    
    public UnlockData all_unlock_data;
    
    public UniversalDrop all_universal_drop;
    
    public UniversalDrop all_sell_drop_income;
    
    public List<BuildByFriendData> all_friend_build_list;
    
    public int house_rent_time;
    
    public int house_population;
    
    public GameRes house_rent_fasten;
    
    public int pophouse_period;
    
    public int pophouse_variation;
    
    public List<CityObjectMiniEvent> pophouse_events;
    
    /// <summary>
    /// Each phase starts as a building phase, and _name becomes its animation name.
    /// </summary>
    public CityObjectPhase(string _name)
    {
        phase_type = PHASE_BUILDING;
        pophouse_events = new List<CityObjectMiniEvent>();
        animation_name = _name;
    }
    
    /// <summary>
    /// True only when the list exists and has at least one entry.
    /// </summary>
    public virtual bool friends_requared
    {
        get
        {
            var fr_req = Equals(all_friend_build_list, null);
            if (!fr_req)
            {
                fr_req = all_friend_build_list.Count == 0;
            }
            return !fr_req;
        }
    }
    
    public virtual int friends_need_count
    {
        get
        {
            return !Equals(all_friend_build_list, null) ? all_friend_build_list.Count :  0 ;
        }
    }
    
    /// <summary>
    /// Does nothing unless friends are required; each friend adds a T_FRIENDS entry that needs 1,
    /// has 0, and carries that friend's price. Inserting at index 0 puts these before existing
    /// entries in reverse order, so with two friends the second one ends up first.
    /// </summary>
    public virtual void AddFriendToResDescription(List<GameResDescription> desc)
    {
        UnityEngine.Debug.Log(RuntimeServices.op_Addition("friends_requared ", (object)friends_requared));
        if (!friends_requared)
        {
            return;
        }
        for (int i = 0; i < all_friend_build_list.Count; i = i + 1)
        {
            UnityEngine.Debug.Log("Add");
            var gd = new GameResDescription(GameResDescription.T_FRIENDS);
            gd.cur_amount = 0;
            gd.need_amount = 1;
            gd.fr_price = all_friend_build_list[i].cri_price;
            desc.Insert(0, gd);
        }
        UnityEngine.Debug.Log((object)desc.Count);
    }
    
    /// <summary>
    /// Write-only; the value is coerced to GameRes with RuntimeServices.Coerce and replaces
    /// universal_drop.res.
    /// </summary>
    public virtual object reward
    {
        set
        {
            if (Equals(universal_drop, null))
            {
                universal_drop = new UniversalDrop();
            }
            universal_drop.res = (GameRes)RuntimeServices.Coerce(value, typeof(GameRes));
        }
    }
    
    /// <summary>
    /// Has no effect, because the private method it calls is empty.
    /// </summary>
    public virtual void DummyFunction()
    {
        DummyPvtFunction();
    }
    
    private void DummyPvtFunction()
    {
    }
}
