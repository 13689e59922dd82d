/*
 * Each frame drives every production building in its one type group that is not ignored,
 * unavailable, charmed or disabled. CheckProduct advances order and upgrade state and picks the
 * bubble. The build animation is drawn after that. TryCollectProduct then turns a tap into
 * collecting a product, showing a hint or opening the orders window.
 */
using System;
using UnityEngine;

[Serializable]
public partial class R_COProduct : GJGameRule {

    private int co_prod_count;
    
    public R_COProduct(int[] ge_types)
    {
        GJGameObjectTypeGroup got = new GJGameObjectTypeGroup(ge_types);
        this.groups.Add(got);
    }
    
    public override void Update() {
        R_COProduct me = this;
        int cur_ts = GJCommon.current_timestamp;
        
        for( int i = 0;i < this.groups[0].objects.Count;i++ ) {
            GJGameObject objg = this.groups[0].objects[i] ;
            
            if (objg.ignore_rules) continue;
            
            COProduct cur_prod = (objg as COProduct) ;
            
            if (!cur_prod.is_object_available) continue;
            
            if (cur_prod.is_charmed) continue;
            if (cur_prod.temporary_disabled) continue;
            
            me.CheckProduct(cur_prod, cur_ts);
            cur_prod.DrawBuildPhaseAnimation();
            me.TryCollectProduct(cur_prod, cur_ts);
        }
    }
    
    private void CheckProduct(COProduct cur_prod, int now) {
            // If the key is absent the value defaults to 1, and only 1 counts as enabled.
            int orb_is_enabled = PlayerPrefs.GetInt("zzzOrbEnabled", 1);
            
            // A craft building is handled only while some order is in progress; when none is left
            // and it is built, the sleep orb may show.
            if (cur_prod.is_craft) {
                    if (cur_prod.SomeOrderInProgress()) {
                            cur_prod.CheckReadyOrder();
                            if (cur_prod.BuildAndNoOrder()) 
                                    if (orb_is_enabled == 1) cur_prod.SetBubble("orb_sleep");
                                    else cur_prod.SetBubble(String.Empty);
                    }
            }
            else if (cur_prod.product_in_progress) {
                // A start time of -1 means none has been set yet, so timing begins at the first
                // frame that sees the order.
                if (cur_prod.product_start_time == -1) cur_prod.product_start_time = now;
                
                cur_prod.SetBubble( String.Empty );
                // The comparison is strict: an order with order_time 60 that starts at 1000 first
                // completes at 1061.
                if (now - cur_prod.product_start_time > cur_prod.order_in_production.order_time) {
                    cur_prod.product_in_progress = false;
                    cur_prod.DrawOrderCompleteBubble();
                }
                else if (cur_prod.is_avtofasted != 0) {
					// Autofast halves the wait using integer division, so with order_time 61 the
					// order completes once more than 30 has passed.
					if (now - cur_prod.product_start_time > cur_prod.order_in_production.order_time/ 2) {
						Debug.LogWarning("AvtofastOrder");
						cur_prod.product_in_progress = false;
						cur_prod.DrawOrderCompleteBubble();
					}
                }
                else cur_prod.SetBubble( String.Empty );
            }
            else if (cur_prod.upgrading) {
                    // While upgrading, the bubble is cleared every frame, and the upgrade finishes
                    // as soon as it reports ready.
                    if (cur_prod.is_upgrade_ready) cur_prod.FinishUpgrade();
                    
                    cur_prod.SetBubble( String.Empty );
            }
            else if (cur_prod.product_is_ready && cur_prod.no_orb) cur_prod.DrawOrderCompleteBubble();
            else if (cur_prod.BuildAndNoOrder()) 
                    if (orb_is_enabled == 1) cur_prod.SetBubble("orb_sleep");
                    else cur_prod.SetBubble(String.Empty);
    }

    /// <summary>
    /// A tap on a working building: a finished order is collected, otherwise its orders window
    /// (or, while it produces, its hint) opens.
    /// </summary>
    private void TryCollectProduct(COProduct cur_prod, int now) {
        if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN)) {
            cur_prod.UnClick();
            return;
        }
        // A click on an object that is not built stays unconsumed here.
        if (!cur_prod.is_clicked || !cur_prod.is_build) return;
        cur_prod.UnClick();
        // The click is consumed before this check, so a tap on an unavailable object is dropped.
        if (!cur_prod.IsObjectAvailable()) return;
        if (cur_prod.product_is_ready) cur_prod.CollectProduct();
        else if (cur_prod.is_craft && cur_prod.CollectReadyCraftOrders()) { }
        else if (cur_prod.upgrading || cur_prod.product_in_progress) new CityObjectHint(cur_prod);
        else new OrdersWindow(cur_prod);
    }
}
