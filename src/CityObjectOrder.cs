/*
 * Serializable settings for one production order of a city object: cost, time, unlock rule and
 * reward. order_income reads and writes the res of universal_drop.
 */
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class CityObjectOrder
{
    public int id;
    
    public int upgrade;
    
    public UnlockData unlock_craft;
    
    public string name;
    
    public GameRes order_cost;

    public int order_time;
    
    public string order_desc;
    
    public UniversalDrop universal_drop;
    
    public GameRes fasten_price;
    
    public string orb_tid;
    
    public string icon_tid;
    
    public string icon_chance;
    
    public string income_name;
    
    public string income_value;
    
    /// <summary>
    /// Reading needs universal_drop to be set; writing first creates an empty UniversalDrop when it
    /// is null.
    /// </summary>
    public virtual GameRes order_income
    {
        get
        {
            return universal_drop.res;
        }
        set
        {
            if (RuntimeServices.EqualityOperator(universal_drop, null))
            {
                universal_drop = new UniversalDrop();
            }
            universal_drop.res = value;
        }
    }
}
