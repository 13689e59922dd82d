/*
 * Mini event whose readiness depends on its start triggers: is_ready_to_start joins trigger states
 * with OR when use_or_trigers is set and with AND otherwise, and treats an empty list as ready.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class CityObjectMiniEvent
{
    public int id;
    
    public string txt;
    
    public GameRes need;
    
    public UniversalDrop drop_uni;
    
    public string icon;
    
    public string orb_tid;
    
    public string orb_read_tid;
    
    public List<GameTrigger> start_triggers;
    
    public bool use_or_trigers;
    
    public int life_time;
    
    public CityObjectMiniEvent()
    {
        orb_tid = string.Empty;
        orb_read_tid = string.Empty;
        start_triggers = new List<GameTrigger>();
    }
    
    public virtual bool is_ready_to_start
    {
        get
        {
            var result = true;
            if (start_triggers.Count == 0)
            {
                return true;
            }
            // OR mode starts from false, so at least one trigger must be on; with three triggers
            // and one on, OR mode gives true and AND mode gives false.
            if (use_or_trigers)
            {
                result = false;
            }
            foreach (GameTrigger curStartTrigger in CollectionViews.GetArray(start_triggers))
            {
                if (use_or_trigers)
                {
                    result = (result) || (curStartTrigger.is_on);
                    continue;
                }
                else
                {
                    result = (result) && (curStartTrigger.is_on);
                    continue;
                }
            }
            return result;
        }
    }
}
