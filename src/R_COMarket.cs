/*
 * Each frame this rule runs through every object in its one type group. It skips objects that
 * ignore rules, are unavailable, are charmed or are temporarily disabled. For each remaining
 * market it shows an order-count bubble, draws the build animation and handles a tap.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COMarket : GJGameRule {
    public R_COMarket(int[] ge_types)
    {
            GJGameObjectTypeGroup got = new GJGameObjectTypeGroup(ge_types);
            this.groups.Add(got);
    }
    
    public override void Update() {
        R_COMarket me = this;
        int cur_ts = GJCommon.current_timestamp;

        for( int i = 0;i < this.groups[0].objects.Count;i++ )
        {
            GJGameObject objg = this.groups[0].objects[i];
            
            if (objg.ignore_rules) continue;
            
            COMarket cur_mark = (objg as COMarket);
            
            if (!cur_mark.is_object_available) continue;
            
            if (cur_mark.is_charmed) continue;
            if (cur_mark.temporary_disabled) continue;
            
            me.CheckProduct(cur_mark, cur_ts);
            cur_mark.DrawBuildPhaseAnimation();
            me.TryCollectProduct(cur_mark, cur_ts);
        }
    }
    
    private void CheckProduct(COMarket cur_mark, int now) {
        int orders = cur_mark.GetOrderCount();
        
        // The bubble name is built from the count, so 3 orders gives "orb_market_3"; a count of
        // zero or below clears the bubble.
        if (orders > 0) cur_mark.SetBubble("orb_market_"+orders);
        else cur_mark.SetBubble( String.Empty );
    }

    private void TryCollectProduct(COMarket cur_mark, int now)
    {
            // Outside the main state a click is dropped, so a tap made in another mode cannot open
            // the dialog later.
            if (!MainGame.IfGlobalStateIs( MainGame.GSTATE_MAIN )) {
                    cur_mark.UnClick();
                    return;
            }
        
            if (cur_mark.is_build_ready && cur_mark.is_clicked)
                new MarketDialog(cur_mark);
            
            // Once is_build is set, the click is consumed after the dialog check.
            if (cur_mark.is_build) {
                cur_mark.UnClick();
            }
    }
}
