/*
 * Runs the game's main heads-up display and the panels and small dialogs that open from it,
 * keeping all of its state in static fields. InitMainScene draws the main scene and caches several
 * things: the HUD progress-bar clippers, the tutorial arrow sprite with its anchor points, the
 * fly-to targets for reward drops, and the offer and leaderboard counters. Every other member then
 * looks up elements of scene_main or moves tutorial_arrow_spr. ShowHUD and HideHUD play scene
 * animations and queue listeners until the show animation ends. The edit panel and the road panel
 * share obj_move_s, and each open path pairs with a close-done callback that removes the scene and
 * clears its field. Update moves the arrow's bob and the cinematic bar and fade animations forward
 * only when it is called, so those animations progress only while it is called repeatedly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class GameGUI
{
    /// <summary>
    /// Id of the HUD element the tutorial arrow points at. HideTutorialArrowGUI hides the arrow
    /// only when given this exact id, and then resets it to String.Empty.
    /// </summary>
    public static String tutorial_arrow_tid = String.Empty;
    /// <summary>
    /// The "move_menu" scene while the edit panel or the road panel is open, and null otherwise.
    /// ShowObjModifyMenu treats a non-null value as "already open" and closes it instead;
    /// OnMovePanelDisappeared removes the scene and sets this back to null.
    /// </summary>
    public static SOLRADORScene obj_move_s;
    /// <summary>
    /// The "move_co" overlay with ok, cancel and rotate buttons that follows an object being
    /// placed. MoveObjectManipulationInterface returns at once while this is null.
    /// </summary>
    public static SOLRADORScene obj_move_buttons;
    /// <summary>
    /// Created in InitMainScene. UpdateHeaderStats returns early while it is null, and HideHUD logs
    /// an error instead of animating.
    /// </summary>
    public static SOLRADORScene scene_main;
    protected static SOLRADORScene scene_build;
    protected static SOLRADORScene scene_delete_co;
    protected static SOLRADORScene scene_confirm;
    /// <summary>
    /// ShowExpansionDialog refuses to open while this is non-null; CloseExpansionDialogDone removes
    /// the scene and sets it back to null.
    /// </summary>
    protected static SOLRADORScene scene_expand;
    /// <summary>
    /// Non-null while a shop is open, so ShowShop and OnBuyFoodPressed return without building a
    /// second one.
    /// </summary>
    public static GameShop shop;
    /// <summary>
    /// Non-null while an inventory dialog exists, so ShowInventory returns without building a
    /// second one.
    /// </summary>
    public static InventoryDialog inv;
    
    protected static UnityEngine.GameObject header_numbers_prefab;
    public static int HOMEW_RES_DX = 60;
    
    /// <summary>
    /// The "quest_bar" element of the main scene, looked up once in InitMainScene.
    /// </summary>
    public static SOLRADORElement quest_bar_placeholder;
    
    /// <summary>
    /// True while the shared arrow sprite is shown as a HUD arrow. ShowShop passes
    /// tutorial_arrow_co_id to the shop only while this is set, and HideAllTutorialArrows clears
    /// it.
    /// </summary>
    protected static bool tutorial_arrow_hud;
    /// <summary>
    /// Selects the axis of the arrow's bob in UpdateTutorialArrowWaving: true moves the sprite
    /// offset along y, false along x.
    /// </summary>
    public static bool tutorial_arrow_hud_y = true;
    /// <summary>
    /// Sign applied to the bob value. For example, with a bob of 5 and a sign of -1 the vertical
    /// offset becomes -5, so the arrow bobs the other way.
    /// </summary>
    public static int tutorial_arrow_hud_y_sgn = 1;
    /// <summary>
    /// The single sprite made from GJIsoEngine.bubble_prefab in InitMainScene and reused for every
    /// HUD arrow. It is shown and hidden by toggling its renderer, not by destroying it.
    /// </summary>
    public static exSprite tutorial_arrow_spr;
    /// <summary>
    /// Object id recorded by ShowTutorialArrowShop; ShowShop passes it to the GameShop constructor
    /// while the HUD arrow is up.
    /// </summary>
    protected static int tutorial_arrow_co_id;
    /// <summary>
    /// Item id recorded by ShowTutorialArrowInventory when the arrow is moved to the inventory
    /// button.
    /// </summary>
    protected static int tutorial_arrow_inv_id;
    
    /// <summary>
    /// Arrow anchor points computed once in InitMainScene from element positions plus offsets
    /// scaled by retina_factor. Layout changes made afterwards do not move them.
    /// </summary>
    private static Vector3 pos_cri;
    private static Vector3 pos_shop;
    private static Vector3 pos_soffer;
    private static Vector3 pos_edit;
    private static Vector3 pos_castle;
    private static Vector3 pos_social;
    
    /// <summary>
    /// Durations passed to scene animations and AnimateFX. They are in the same units that the
    /// engine's animation calls take.
    /// </summary>
    public static float APPEAR_SLIDE_ANIMATION_TIME = 0.4f;
    public static float APPEAR_ZOOM_ANIMATION_TIME = 0.34f;
    public static float APPEAR_ZOOM_OUT_ANIMATION_TIME = 0.2f;
    /// <summary>
    /// Static initializers run in textual order, so this reads the value already set on the line
    /// above: 0.34 / 1.5 gives about 0.227, and the zoom-out variant below gives 0.2 / 1.5, about
    /// 0.133.
    /// </summary>
    public static float APPEAR_HINT_ZOOM_ANIMATION_TIME = APPEAR_ZOOM_ANIMATION_TIME/1.5f;
    public static float APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME = APPEAR_ZOOM_OUT_ANIMATION_TIME/1.5f;

    /// <summary>
    /// Flips as soon as a show or hide is requested; ShowHUD and HideHUD compare against it to
    /// avoid replaying an animation.
    /// </summary>
    public static bool hud_visible = true;
    /// <summary>
    /// True only after the show animation has finished (OnHUDShown), and false as soon as a hide
    /// starts. AddOnShowHUDListener decides between running a listener now and queueing it by this
    /// flag.
    /// </summary>
    public static bool hud_really_visible = true;
    /// <summary>
    /// Works out to 20/30 × 0.95, about 0.633.
    /// </summary>
    private static float HUD_PROGRESSBAR_SCALE = 20.0f/30.0f*0.95f;
    
    //cinematic
    private static float CINEMATIC_VIEW_PERCENT = 0.15f;
    /// <summary>
    /// Divisor for both the bar animation and the fade in Update. For example, 0.7 elapsed over 1.4
    /// gives progress 0.5.
    /// </summary>
    private static float CINEMATIC_VIEW_ANIM_DURATION = 1.4f;
    
    /// <summary>
    /// Number of available offers seen on the previous UpdateSpecialOfferCounters pass; the
    /// right-hand icons are re-laid out only when this number changes.
    /// </summary>
    private static int lastshown_offer_count;
    /// <summary>
    /// Object a dialog refers to; CloseExpansionDialogDone clears it.
    /// </summary>
    private static CityObject dialog_target;
    
    /// <summary>
    /// Set while the edit panel's "remove" animation plays, so repeated close presses do nothing.
    /// OnMovePanelDisappeared clears it, and ShowObjModifyMenu also resets it on open.
    /// </summary>
    private static bool closing_move_panel;
    
    //internal
    private static List<GJAnonymousFunction> on_hud_shown = new List<GJAnonymousFunction>();
    
    //special offer indication
    private static bool special_offer_blink = true;
    /// <summary>
    /// Whether the first right-hand slot currently shows a special offer. ShowSpecialOffer returns
    /// at once when asked for the state already held here.
    /// </summary>
    public static bool special_offer_shown;
    
	/// <summary>
	/// Minimum difference between current_timestamp and the saved reminder time before the
	/// free-crystal reminder may open again.
	/// </summary>
	private static int FREE_CRY_PERIOD = 172800;
	
    /// <summary>
    /// Order matters here. The scene is drawn first because every later step looks up its elements.
    /// The HUD bars and quest bar come next, then the arrow sprite and its anchors, then the drop
    /// targets, and the offer icons come last because they depend on the counters fetched just
    /// before.
    /// </summary>
    public static void InitMainScene()
    {  
        // Starting with the leaderboard icon off means the closing UpdateRightIconsVisibility lays
        // out the offer slots only.
        leaderboard_icon_visible = false;
    	
        scene_main = SOLRADOREngine.DrawScene("game_scene");
        quest_bar_placeholder = scene_main.GetElementByName("quest_bar");

        // Must follow DrawScene, because InitHUDProgressBar reads the "_l" and "_c" bar elements
        // of scene_main.
        InitHUD();
        QuestBar.Redraw();
        scene_main.AddListener("quest_bar", new CallableAction(QuestBar.OnClicked));
        scene_main.AddListenerMouseDown("quest_bar", new CallableAction(QuestBar.OnMouseDown));

        // The quest bar is repositioned whenever the main scene reports that its position changed.
        scene_main.SetOnPositionChangedListener(new CallableAction(OnMainInterfaceMoved));
        
        // The arrow is built from the speech-bubble prefab at z -20, then given the arrow frame
        // below.
        GameObject go = (GameObject) GameObject.Instantiate(GJIsoEngine.bubble_prefab, new Vector3(0, 0, -20), Quaternion.Euler(Vector3.zero));
        if(go == null)
        	Debug.LogError("GJIsoEngine.bubble_prefab couldn't be instantiated!");
        tutorial_arrow_spr = go.GetComponent("exSprite") as exSprite;
        
        // The atlas is found by sprite name, so the arrow frame can live in any atlas the
        // dictionary knows about. The sprite starts with its renderer off, and BlackHole is told
        // the arrow is hidden so the two stay in step.
        exAtlas atl = SOLRADOREngine.atlas_dict.GetAtlasForSprite(GJIsoCityObject.TUTORIAL_ARROW_NAME);
        tutorial_arrow_spr.SetSprite(atl, atl.GetIndexByName(GJIsoCityObject.TUTORIAL_ARROW_NAME), false);
        tutorial_arrow_spr.GetComponent<Renderer>().enabled = false;
        BlackHole.OnTutorialArrowHide();
        // Puts the arrow on the same layer as the GUI scene prefab.
        go.layer = SOLRADORScene.prefab.layer;
        
        // Each anchor is an element's position plus a pixel offset scaled by retina_factor, at z
        // -0.5. For example, with retina_factor 2 the shop anchor sits 172 right of and 94 below
        // the "shop" element.
        pos_soffer = scene_main.GetElementByName("so_icon_1").spr.transform.position + new Vector3(-6 * GlobalPrefs.retina_factor, -32 * GlobalPrefs.retina_factor, -0.5f);
        pos_shop = scene_main.GetElementByName("shop").spr.transform.position + new Vector3(86 * GlobalPrefs.retina_factor, -47 * GlobalPrefs.retina_factor, -0.5f);
        pos_cri = scene_main.GetElementByName("btn_cri").spr.transform.position + new Vector3(40 * GlobalPrefs.retina_factor, -47 * GlobalPrefs.retina_factor, -0.5f);
        pos_edit = scene_main.GetElementByName("edit").spr.transform.position + new Vector3(37 * GlobalPrefs.retina_factor, -10 * GlobalPrefs.retina_factor, -0.5f);
        pos_social = scene_main.GetElementByName("main_2").spr.transform.position + new Vector3(37 * GlobalPrefs.retina_factor, -10 * GlobalPrefs.retina_factor, -0.5f);
        // The castle anchor is shifted by half the element's width and pushed down by half its
        // height plus 28 × retina_factor. With width 100, height 80 and retina_factor 1, the
        // offset is (+50, -68).
        pos_castle = scene_main.GetElementByName("castle").spr.transform.position + new Vector3(scene_main.GetElementByName("castle").width/2, -scene_main.GetElementByName("castle").height/2-28*GlobalPrefs.retina_factor, -0.5f);
        pos_shop = scene_main.GetElementByName("shop").spr.transform.position + new Vector3(86 * GlobalPrefs.retina_factor, -47 * GlobalPrefs.retina_factor, -0.5f);
        
        InitCinemanicViewSprites();
        // Cached so that other code can reach the castle and "main_3" buttons without another
        // lookup.
        castle_button = scene_main.GetElementByName("castle");
        kf_button = scene_main.GetElementByName("main_3");

        // D2 = (18, -22), so each bar target is that bar element's origin moved 18 right and 22
        // down.
        const int D = 18;
        Vector2 D2 = new Vector2(D, -D-4);
        // A fresh dictionary is made on every call. Each key is then added exactly once per
        // branch, so Add never sees a duplicate key.
        DropObject.fly_targets = new Dictionary<int, Vector2>();
        DropObject.fly_targets.Add(DropObject.DO_XP, scene_main.GetElementByName("bar_xp").spr.transform.position + (Vector3)D2);
        Vector2 p_coins;
        // When "bar_money" exists, coins fly to it and crystals fly to "bar_cri". Without it,
        // coins go to "bar_cri", and crystals go 200 to the right of that, because subtracting
        // (-200, 0) adds 200 to x. For example, with bar_cri at (100, 300), coins go to (118, 278)
        // and crystals to (318, 278).
        if (scene_main.IsElementPresent("bar_money")) 
        {
	        p_coins = scene_main.GetElementByName("bar_money").spr.transform.position + (Vector3)D2;
	        DropObject.fly_targets.Add(DropObject.DO_CRI, scene_main.GetElementByName("bar_cri").spr.transform.position + (Vector3)D2);
        }
        else
        {
	        p_coins = scene_main.GetElementByName("bar_cri").spr.transform.position + (Vector3)D2 - (Vector3)new Vector2(0, 0);
	        DropObject.fly_targets.Add(DropObject.DO_CRI, scene_main.GetElementByName("bar_cri").spr.transform.position + (Vector3)D2 - (Vector3)new Vector2(-200, 0));
        }
        // All four coin drop kinds share the same target point.
        DropObject.fly_targets.Add(DropObject.DO_COINS,  p_coins);
        DropObject.fly_targets.Add(DropObject.DO_COINS1, p_coins);
        DropObject.fly_targets.Add(DropObject.DO_COINS2, p_coins);
        DropObject.fly_targets.Add(DropObject.DO_COINS3, p_coins);
        DropObject.fly_targets.Add(DropObject.DO_FOOD, scene_main.GetElementByName("bar_nrg").spr.transform.position + (Vector3)D2);
        // Collection items fly to a point 100 units below the castle element's centre.
        DropObject.fly_targets.Add(DropObject.DO_COLLECTION_ITEM, ((Vector2)scene_main.GetElementByName("castle").GetCenterPoint()) + new Vector2(0, -100));

        // In the minimalistic HUD, resources and population fly to the castle and items fly to
        // "inventory". Otherwise each has its own tab icon.
        if (MainGame.prefs.minimalistic_hud)
        {
	        DropObject.fly_targets.Add(DropObject.DO_AMBER, scene_main.GetElementByName("castle").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_ORE, scene_main.GetElementByName("castle").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_WOOD, scene_main.GetElementByName("castle").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_POPULATION, scene_main.GetElementByName("castle").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_ITEM, scene_main.GetElementByName("inventory").GetCenterPoint());
        }
        else
        {
	        DropObject.fly_targets.Add(DropObject.DO_AMBER, scene_main.GetElementByName("ingr_1").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_ORE, scene_main.GetElementByName("ingr_2").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_WOOD, scene_main.GetElementByName("ingr_3").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_POPULATION, scene_main.GetElementByName("ic_res_storage").GetCenterPoint());
	        DropObject.fly_targets.Add(DropObject.DO_ITEM, scene_main.GetElementByName("ic_right_hc").GetCenterPoint());
        }

        // The first counter shows the offer timer. The second shows the leaderboard timer when
        // both icons are visible.
        special_offer_counter = scene_main.GetElementByName("so_c_1");
        leaderbord_counter    = scene_main.GetElementByName("so_c_2");
        
        // The flag is set to true first so that the ShowSpecialOffer(false) call on the next line
        // is not skipped by that method's "state unchanged" check. That call then runs its hide
        // path and lays out the right-hand icons.
        special_offer_shown = true;
        
        ShowSpecialOffer(false, null);
        UpdateSpecialOfferCounters();
        UpdateRightIconsVisibility();
    }
    
    //cinematic
    private static void  InitCinemanicViewSprites (){
        // The top cinematic bar starts just above the screen's top edge, hidden. Its scale is
        // (screen_width + 40) / sprite width × 1.1 across and (screen_height + 40) / sprite height
        // × 1.4 down. For example, a 1024×768 screen with a 64×64 sprite gives scale (18.29,
        // 17.68).
        cinematic_top_spr = MainGame.me.cinematic_top;
        cinematic_top_spr.transform.position = new Vector3(0, GlobalPrefs.screen_height / 2 + 1, 0);
        cinematic_top_spr.GetComponent<Renderer>().enabled = false;
        cinematic_top_spr.scale = new Vector2(
                (GlobalPrefs.screen_width + 40) / cinematic_top_spr.width * 1.1f,
                (GlobalPrefs.screen_height + 40) / cinematic_top_spr.height * 1.4f);

        // The bottom bar mirrors the top one just below the screen and copies its scale.
        // StartCinematicFade also uses this same bar for full-screen fades.
        cinematic_bot_spr = MainGame.me.cinematic_bot;
        cinematic_bot_spr.transform.position = new Vector3(
                0,
                -GlobalPrefs.screen_height / 2 - 1,
                0);
        cinematic_bot_spr.GetComponent<Renderer>().enabled = false;
        cinematic_bot_spr.scale = cinematic_top_spr.scale;
    }
    private static GameObject cinematic_top_go, cinematic_bot_go;
    private static exSprite cinematic_top_spr, cinematic_bot_spr;
    /// <summary>
    /// The bar animation and the fade are advanced by separate branches of Update;
    /// StartCinematicFade clears cinematic_animating so that only the fade runs.
    /// </summary>
    public static bool cinematic_animating = false;
    public static bool cinematic_fade_animating = false;
    /// <summary>
    /// OnHUDShown redraws the quest bar once when this is set, then clears it.
    /// </summary>
    public static bool redraw_quest_on_show_hud = false;
    /// <summary>
    /// StartCinematicAnimation(false) consumes this flag once and calls WindowStacker.OnClosed.
    /// </summary>
    public static bool need_call_windowstacker_close_on_cinematic_fade_off;
    private static float cinematic_anim_start_time;
    private static int cinematic_easing_type;
    private static bool cinematic_appearing;
    private static bool cinematic_fade_to_black;
    
    private static void SetDialogTarget(CityObject target) {
        dialog_target = target;
    }
    
    /// <summary>
    /// Reads the bottom bar's renderer, so a running or finished fade also counts as "on".
    /// StartCinematicAnimation uses this to skip requests that match the current state.
    /// </summary>
    public static bool IsCinematicOn(){
        return cinematic_bot_spr.GetComponent<Renderer>().enabled;
    }
    
    private static void OnMainInterfaceMoved() {
        // Keeps the quest bar aligned with the main scene each time the scene moves.
        QuestBar.OnEveryFrameUpdatePosition();
    }
    ////////////////////////////////////

    ///////////////////////////////////
    // hud showing/hiding
    protected static void InitHUD(){
        // Each bar gets its own clipper; SetHUDProgressBar picks one by name, and any name other
        // than "bar_xp" selects the energy clipper.
        hud_progressbar_clip_nrg = InitHUDProgressBar("bar_nrg");
        hud_progressbar_clip_xp = InitHUDProgressBar("bar_xp");
    }
    
    //CANCEL BUILD OBJECT
    public static void ShowObjModifyMenu()
    {
        // Acts as a toggle. If the panel is already open, this call closes it and returns.
        if(obj_move_s != null)
        {
            OnMovePanelClosePressed();
            return;
        }
        
        // Any half-placed object is cancelled before edit mode starts.
        if(MainGame.building_object != null)
        	MainGame.me.CancelBuilding();

		// Cleared so that the close button of this new panel responds even if an earlier close
		// never reached OnMovePanelDisappeared.
		closing_move_panel = false;
        SOLRADOREngine.DrawScene("move_menu");
        
        // Removes the "edit_and_rotate" arrow only when it is the current HUD arrow target.
        HideTutorialArrowGUI("edit_and_rotate");
        
        obj_move_s = SOLRADOREngine.GetSceneByName("move_menu");
        
        obj_move_s.GetElementByName("inv").visible   = true;
        obj_move_s.GetElementByName("close").visible = true;
        
        obj_move_s.GetElementByName("move").SetSprite("icon_move");
        obj_move_s.GetElementByName("remove").SetSprite("icon_bulldozer");
        // The sleep-bubble preference lives in PlayerPrefs under "zzzOrbEnabled". When the key is
        // missing it is written as 1, so the setting defaults to on and the button shows the "on"
        // sprite.
        if (PlayerPrefs.HasKey("zzzOrbEnabled"))
        {
        	int zzzOrbEnabled = PlayerPrefs.GetInt("zzzOrbEnabled");
        	SetSleepBubbleSprite(zzzOrbEnabled);
        }
        else
        {
        	PlayerPrefs.SetInt("zzzOrbEnabled", 1);
        	SetSleepBubbleSprite(1);        
        }
        
        // The HUD hides while the edit panel is up; every close path calls ShowHUD again.
        HideHUD();
        
        obj_move_s.SetSingleInteractionMode(string.Empty);
        // When a tutorial object is pending, the arrow is placed on it only after the "appear"
        // animation finishes.
        if(edit_and_rotate_coid != -1)
        	obj_move_s.PlayAnimationByName("appear", new CallableAction(ShowTutuorialArrowOnRotateButton));
        else
        	obj_move_s.PlayAnimationByName("appear");
        	
        obj_move_s.AddListener("remove", new CallableAction(OnDelObjectPressed));
        obj_move_s.AddListener("move", new CallableAction(OnMoveObjectPressed));
        obj_move_s.AddListener("inv", new CallableAction(OnInvObjectPressed));
        obj_move_s.AddListener("close", new CallableAction(OnMovePanelClosePressed), true);
        obj_move_s.AddListener("zzzOrbEnabled", new CallableAction(OnzzzOrbEnabledPressed));
        
		// The panel opens in move mode: this call sets GSTATE_MAP_EDITING and marks the move
		// button as active.
		OnMoveObjectPressed();
    }

	/// <summary>
	/// Id of the object for the edit-and-rotate tutorial, or -1 for none. OnMovePanelDisappeared
	/// resets it to -1.
	/// </summary>
	public static int edit_and_rotate_coid = -1;
    /// <summary>
    /// An id of 0 returns null. An id not found on the map moves the arrow to the shop. Only when
    /// the object is found is the map scrolled to it.
    /// </summary>
    private static void ShowTutuorialArrowOnRotateButton(){
    	CityObject co = ShowTutorialArrowOnCOID(edit_and_rotate_coid);
    	if (co != null){
    		((GJIsoCityObject) co).ScrollMapToMe();
    	}
    }

    /// <summary>
    /// Runs f at once if the HUD is fully shown. Otherwise f is kept in on_hud_shown until
    /// OnHUDShown runs the queue once and empties it.
    /// </summary>
    public static void AddOnShowHUDListener(GJAnonymousFunction f)
    {
        if(hud_really_visible)
            f.Execute();
        else
            on_hud_shown.Add(f);
    }
    private static void OnHUDShown()
    {
        // If a hide was requested after this show animation started, the call does nothing and
        // queued listeners wait for the next completed show.
        if(!hud_visible)
            return;
        
        // Set before the loop, so a listener that registers another listener has it run
        // immediately rather than appended to a list that is about to be cleared.
        hud_really_visible = true;
        
        Debug.Log("Showing HUD. Listeners on_hud_shown: " + on_hud_shown.Count);
        for(int i = 0; i < on_hud_shown.Count; ++i)
        {
            GJAnonymousFunction f = on_hud_shown[i];
            f.Execute();
        }
        
        if(redraw_quest_on_show_hud)
        {
            QuestBar.Redraw();
            redraw_quest_on_show_hud = false;
        }
        
        // Every queued listener has run by now, so the queue is emptied.
        on_hud_shown.Clear();
        // The script engine receives the "hud" text event on every completed show.
        GameScriptEngine.TextIDEvent("hud");
        UpdateSpecialOfferVisibility();
    }
    public static void ShowHUD()
    {
        Debug.Log("Show hud");
        // The show animation plays only when the HUD is hidden; calling this while it is visible
        // just refreshes offer visibility.
        if(!hud_visible)
        {
            hud_visible = true;
            scene_main.PlayAnimationByName("show", new CallableAction(OnHUDShown));
        }
        UpdateSpecialOfferVisibility();
    }
    public static void HideHUD()
    {
        // Both flags drop at once. OnHUDHidden sets hud_really_visible to false again when the
        // animation ends.
        if(hud_visible)
        {
	        if(scene_main == null)
	        	Debug.LogError("HideHUD error: scene_main is null");
	        else
	        {
	            scene_main.PlayAnimationByName("hide", new CallableAction(OnHUDHidden));
	            hud_visible = false;
	            hud_really_visible = false;
	        }
        }
    }
    private static void OnHUDHidden()
    {
        hud_really_visible = false;
    }
    ////////////////////////////////////


    //close tab while building
    public static void CancelAllManipulation()
    {
        // Map editing, building and deleting close the edit panel, and road building closes the
        // road panel. Other states, including GSTATE_OBJ_TO_INVENTORY, leave both panels as they
        // are.
        if(MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING) ||
           MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING) ||
           MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_DELETING) )
        {
            OnMovePanelClosePressed();
        }
        else
        if(MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING_ROAD))
        {
            OnRoadPanelClosePressed();
        }
    }

    protected static void OnMovePanelClosePressed()
    {
        // The closing flag and the null check together make repeated presses and presses with no
        // panel open do nothing.
        if(closing_move_panel)
            return;

        if(obj_move_s == null)
            return;
        
        closing_move_panel = true;
        
        // The build is cancelled and the global state returned to main before the panel starts
        // animating away.
        if(MainGame.building_object != null)
            MainGame.me.CancelBuilding();
        MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
        MainGame.old_building_position = new Vector3(-777.77f,0,0);
        
        // The scene is removed only when the "remove" animation finishes, in
        // OnMovePanelDisappeared, while the HUD starts showing at the same time.
        obj_move_s.PlayAnimationByName("remove", new CallableAction(OnMovePanelDisappeared));
        
        ShowHUD();
    }
    
    //SLEEP BUBBLES ON/OFF
    protected static void OnzzzOrbEnabledPressed()
    {
    	// Toggles the stored value: 1 becomes 0, and any other value becomes 1. A missing key is
    	// treated as "on", so the first press stores 0. For example, a stored 0 becomes 1 and the
    	// "on" sprite is shown.
    	if (PlayerPrefs.HasKey("zzzOrbEnabled"))
    	{
        	int zzzOrbEnabled = PlayerPrefs.GetInt("zzzOrbEnabled");
        	int newValue = zzzOrbEnabled == 1 ? 0 : 1;
        	PlayerPrefs.SetInt("zzzOrbEnabled", newValue);
        	SetSleepBubbleSprite(newValue);
    	}
    	else
    	{
    		PlayerPrefs.SetInt("zzzOrbEnabled", 0);
        	SetSleepBubbleSprite(0);
    	}
    }
    
    	/// <summary>
    	/// A value of 0 shows the "off" sprite and any other value shows the "on" sprite. It needs
    	/// obj_move_s to be non-null.
    	/// </summary>
    	private static void SetSleepBubbleSprite(int isSleepBubbleEnabled)
	{
		if (isSleepBubbleEnabled == 0)
			obj_move_s.GetElementByName("zzzOrbEnabled").SetSprite("icon_sleep_button_off");
		else
			obj_move_s.GetElementByName("zzzOrbEnabled").SetSprite("icon_sleep_button");
	}
    
    /// <summary>
    /// The road panel has no close button of its own, so this is reached from road approval or
    /// cancel. It sets the closing flag without testing it, and OnMovePanelDisappeared clears it
    /// later.
    /// </summary>
    protected static void OnRoadPanelClosePressed()
    {
        closing_move_panel = true;
        
        MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
        obj_move_s.PlayAnimationByName("remove", new CallableAction(OnMovePanelDisappeared));

        ShowHUD();        
    }

    /// <summary>
    /// All three mode icons return to their normal art so that only the newly chosen mode's icon
    /// shows as "off". Any object being placed loses its overlay, its build is cancelled and the
    /// grid is hidden.
    /// </summary>
    private static void MoveObjectsMenuResetButtons()
    {
        obj_move_s.GetElementByName("remove").SetSprite("icon_bulldozer");
        obj_move_s.GetElementByName("move").SetSprite("icon_move");
        obj_move_s.GetElementByName("inv").SetSprite("icon_inventory");
        
        //end of building
        if(MainGame.building_object != null)
        {
            RemoveObjectManipulationInterface();
            MainGame.player.CancelObjectForBuild();
            
            BuildGrid.Hide();
        }
    }

    protected static void OnDelObjectPressed()
    {
    	Debug.Log("<color=\"#bd2e86\">OnDelObjectPressed</color>");
        // The buttons are reset, which may cancel a placement, before the deleting state is
        // entered.
        MoveObjectsMenuResetButtons();
        MainGame.SetGlobalState(MainGame.GSTATE_OBJ_DELETING);
        obj_move_s.GetElementByName("remove").SetSprite("icon_bulldozer_off");
    }

    protected static void OnInvObjectPressed()
    {
        MoveObjectsMenuResetButtons();
        
        // Enters GSTATE_OBJ_TO_INVENTORY after the same reset used by the delete handler.
        MainGame.SetGlobalState(MainGame.GSTATE_OBJ_TO_INVENTORY);
        obj_move_s.GetElementByName("inv").SetSprite("icon_inventory_off");
    }

    protected static void OnMoveObjectPressed()
    {
        Debug.Log("<color=\"#bd2e86\">OnMoveObjectPressed</color>");

        //start re-build
        MainGame.SetGlobalState(MainGame.GSTATE_MAP_EDITING);
        MoveObjectsMenuResetButtons();
        obj_move_s.GetElementByName("move").SetSprite("icon_move_off");
    }

    protected static void OnMovePanelDisappeared()
    {
        Debug.Log("OnMovePanelDisappeared");
        edit_and_rotate_coid = -1;
        HideAllTutorialArrows();
        SOLRADOREngine.RemoveScene(obj_move_s);
        obj_move_s = null;
        closing_move_panel = false;
    }
    ///////////////////////

    public static void ShowExpansionDialog(COExpansion co)
    {
        if(scene_expand != null)
            return;
        
        SOLRADOREngine.CheckModal();

        Quest q = null;
        // Scans all player quests for one whose description unlocks this expansion. Later matches
        // overwrite earlier ones, so the last match wins.
        foreach(Quest tq in CollectionViews.GetArray(MainGame.player.quests.quests))
        {
            // Quests without a description cannot unlock anything and are skipped.
            if(tq.description == null)  
                continue;
        
            if(tq.description.unlock_exp_id == co.expansion_id)
            {
                q = tq;
            }
        }
        
        // With no matching quest, a plain window opens with a text key built from the id; for
        // example, expansion 3 uses "TXT_EXPAND_NOT_AVAIL_3".
        if(q == null)
            new SimpleWindow(GJL.L("HDR_EXPAND_NOT_AVAIL"), GJL.L("TXT_EXPAND_NOT_AVAIL_"+co.expansion_id), String.Empty, null);
        else
            new ExpansionQuestDialog(q);
    }
    /// <summary>
    /// Removes the expansion scene, clears dialog_target and releases the modal lock. It does
    /// nothing when no expansion scene is open.
    /// </summary>
    private static void  CloseExpansionDialogDone (){
        if(scene_expand == null)
            return;
    
        SOLRADOREngine.RemoveScene(scene_expand);
        scene_expand = null;
        dialog_target = null;
        SOLRADOREngine.UnsetModal();
    }
    private static void CloseExpansionDialog()
    {
        if(scene_expand == null)
            return;
        
        // The scene zooms out first; CloseExpansionDialogDone removes it when the effect ends.
        scene_expand.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, APPEAR_ZOOM_OUT_ANIMATION_TIME, new CallableAction(CloseExpansionDialogDone));
    }

    public static void ShowStorage()
    {
        new CastleBook();
    }
    
    public static void ShowAch()
    {
        new Achievements(-1);
    }
    
    public static void ShowCollections()
    {
        // The collection arrow target is reset to -1 before the dialog is built.
        CollectionsDialog.qfind_arrow_at_collection = -1;
        new CollectionsDialog(-1);
    }

    public static void ShowFortuneWheel()
    {
        new FortuneWheel();
    }
    
    public static void ShowShop()
    {
        if(shop != null)
            return;
        
        SOLRADOREngine.CheckModal();
        // The shop receives the arrow's object id only while the HUD arrow is showing, and -1
        // otherwise.
        shop = new GameShop(tutorial_arrow_hud ? tutorial_arrow_co_id : -1);
    }

    public static void OnBuyFoodPressed()
    {
        if(shop != null)
            return;
        
        SOLRADOREngine.CheckModal();
        // ShowTutorialArrowShop records the fixed id 10026 and sets tutorial_arrow_hud, so the
        // ShowShop call below passes 10026 to the shop.
        ShowTutorialArrowShop(10026);
        ShowShop();
    }

    public static void  ShowDeleteCODialog (CityObject city_obj){
        // The "delete_co_dlg" scene acts on MainGame.building_object, not on the argument. The
        // modal's close action is OnDeleteCOCloseDone, so dismissing the modal runs the same
        // cleanup as the buttons.
        scene_delete_co = SOLRADOREngine.DrawScene("delete_co_dlg");
        scene_delete_co.AddListener("button", new CallableAction(OnDeleteCO));
        scene_delete_co.AddListener("button_no", new CallableAction(OnDeleteCOClose));
        scene_delete_co.AddListener("close", new CallableAction(OnDeleteCOClose));
        scene_delete_co.GetElementByName("header").SetText(GJL.L("HDR_DEL_CO"));
        scene_delete_co.GetElementByName("text").SetText(GJL.L("TEXT_DEL_CO"));
        scene_delete_co.GetElementByName("txt_button").SetText(GJL.L("DEL_YES"));
        scene_delete_co.GetElementByName("txt_button_no").SetText(GJL.L("DEL_NO"));
        scene_delete_co.GetElementByName("saving_text").visible = false;
        SOLRADOREngine.SetModal(new CallableAction(OnDeleteCOCloseDone));
        scene_delete_co.AnimateFX(SOLRADORScene.FX_ZOOM_IN, APPEAR_HINT_ZOOM_ANIMATION_TIME);
    }
    public static void ShowYesNoDialog(string header, string message, string yesButton, string noButton, Boo.Lang.ICallable yesFunction, Boo.Lang.ICallable noFunction)
    {
        scene_delete_co = SOLRADOREngine.DrawScene("delete_co_dlg");
        scene_delete_co.GetElementByName("saving_text").visible = false;
        // Caller callbacks are attached directly to the buttons. Without a noFunction, the no and
        // close buttons get no listener at all. Both this dialog and the delete dialog use
        // scene_delete_co.
        if (yesFunction != null) scene_delete_co.AddListener("button", yesFunction);
        if (noFunction != null)
        {
        	scene_delete_co.AddListener("button_no", noFunction);
        	scene_delete_co.AddListener("close", noFunction);
	    }
        scene_delete_co.GetElementByName("header").SetText(header);
        scene_delete_co.GetElementByName("text").SetText(message);
        scene_delete_co.GetElementByName("txt_button").SetText(yesButton);
        scene_delete_co.GetElementByName("txt_button_no").SetText(noButton);
        SOLRADOREngine.SetModal(new CallableAction(OnDeleteCOCloseDone));
        scene_delete_co.AnimateFX(SOLRADORScene.FX_ZOOM_IN, APPEAR_HINT_ZOOM_ANIMATION_TIME);
    }
    public static void ShowSpendCriConfirm(Boo.Lang.ICallable on_func, Boo.Lang.ICallable on_cansel)
    {
        // Drawn at z -5 and without SetModal. Every button runs the caller's callback and then
        // OnConirmCriClose; on_cansel is called only when it is non-null.
        scene_confirm = SOLRADOREngine.DrawScene("delete_co_dlg", 0, 0, -5);
        scene_confirm.GetElementByName("saving_text").visible = false;
        scene_confirm.AddListener("button",    new CallableAction(delegate(){ on_func.Call(new object[0]); OnConirmCriClose(); }) );
        scene_confirm.AddListener("button_no", new CallableAction(delegate(){ if(on_cansel != null) on_cansel.Call(new object[0]); OnConirmCriClose(); }) );
        scene_confirm.AddListener("close",     new CallableAction(delegate(){ if(on_cansel != null) on_cansel.Call(new object[0]); OnConirmCriClose(); }) );
        scene_confirm.GetElementByName("header").SetText(GJL.L("CRI_CHECK_HDR"));
        scene_confirm.GetElementByName("text").SetText(GJL.L("CRI_CHECK_TXT"));
        scene_confirm.GetElementByName("txt_button").SetText(GJL.L("YES"));
        scene_confirm.GetElementByName("txt_button_no").SetText(GJL.L("NO"));
        scene_confirm.AnimateFX(SOLRADORScene.FX_ZOOM_IN, APPEAR_HINT_ZOOM_ANIMATION_TIME);
    }
    static void  OnDeleteCO (){
        // The sell income is dropped first, while building_object is still on the map.
        MainGame.building_object.GetCurBuildPhase().all_sell_drop_income.ProcessDrop(MainGame.building_object);

        // The type is saved before removal, so the population check below still knows what was
        // removed.
        int co_type = MainGame.building_object.co_type;
        // A decoration is unlinked from the house, farm, product and pophouse maps, passing -1 to
        // each, before it is removed.
        if (MainGame.building_object.co_type == CityObject.T_DECOR) {
            MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(MainGame.building_object as CODecoration, MainGame.player.GetCurrentMap().map_house, -1);
            MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(MainGame.building_object as CODecoration, MainGame.player.GetCurrentMap().map_farm, -1);
            MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(MainGame.building_object as CODecoration, MainGame.player.GetCurrentMap().map_product, -1);
            MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(MainGame.building_object as CODecoration, MainGame.player.GetCurrentMap().map_pophouse, -1);
        }
        
        MainGame.player.GetCurrentMap().RemoveObject(MainGame.building_object);
        // Removing a population house changes the population, so both the population count and the
        // walking characters are recalculated.
        if (co_type == CityObject.T_POPHOUSE){
            MainGame.player.RecalcPopulation();
            WalkingChars.Recalc();
        }
        MainGame.building_object.KillCharacter();
        // Closing the dialog clears building_object, so it must come after every use of it above.
        OnDeleteCOClose();
    }

    static void  OnDeleteCOClose (){
        // The building object is cleared before the zoom-out. Scene removal and modal release
        // happen in OnDeleteCOCloseDone when the effect ends.
        MainGame.SetBuildingObject(null);
        scene_delete_co.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(OnDeleteCOCloseDone));
    }
    
    static void  OnConirmCriClose (){
        // Any pending build is cancelled whichever button was pressed.
        MainGame.me.CancelBuilding();
        scene_confirm.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(OnCriConfCloseDone));
    }

    /// <summary>
    /// Ends the delete and yes/no dialogs. It removes the scene if one exists, releases the modal
    /// lock and re-enables GJGameEngine.
    /// </summary>
    static void  OnDeleteCOCloseDone (){
        if(scene_delete_co != null)
            SOLRADOREngine.RemoveScene(scene_delete_co);
        scene_delete_co = null;
        SOLRADOREngine.UnsetModal();
        GJGameEngine.is_enabled = true;
    }
    /// <summary>
    /// Same cleanup for the crystal-spend confirm, which also brings the HUD back.
    /// </summary>
    static void  OnCriConfCloseDone (){
        if(scene_confirm != null)
            SOLRADOREngine.RemoveScene(scene_confirm);
        scene_confirm = null;
        SOLRADOREngine.UnsetModal();
        GJGameEngine.is_enabled = true;
        GameGUI.ShowHUD();
    }
    
    private static void  LoadGUIScene (string scene_name){
        // Uses GUI_SCENES_PATH when it is set and a scene exists under it; otherwise it falls back
        // to GUI_SCENES_PATH_ROOT. For example, if GUI_SCENES_PATH + "bank" loads nothing,
        // GUI_SCENES_PATH_ROOT + "bank" is loaded.
        if (MainGame.prefs.GUI_SCENES_PATH == String.Empty || (GJCommons.LoadResource<SOLRADORScene>(MainGame.prefs.GUI_SCENES_PATH + scene_name) == null))
            SOLRADOREngine.LoadScene(MainGame.prefs.GUI_SCENES_PATH_ROOT + scene_name);
        else
            SOLRADOREngine.LoadScene(MainGame.prefs.GUI_SCENES_PATH + scene_name);
    }
    
    /// <summary>
    /// Registers every GUI scene template that is later drawn by name, including game_scene,
    /// move_menu, move_co and delete_co_dlg, which this class draws.
    /// </summary>
    public static void  LoadGUIScenes (){
        LoadGUIScene("debug_console");

        LoadGUIScene("game_scene");
        LoadGUIScene("move_menu");
        LoadGUIScene("move_co");
        LoadGUIScene("scene_shop");
        LoadGUIScene("shop_item");
        LoadGUIScene("shop_info");
        LoadGUIScene("co_hint");
        LoadGUIScene("home_window");
        LoadGUIScene("build_co");
        LoadGUIScene("marketplace");
        LoadGUIScene("marketplace_item");
        LoadGUIScene("order_item");
        LoadGUIScene("co_order_item");
        LoadGUIScene("orders_improve");
        LoadGUIScene("orders");
        LoadGUIScene("quest");
        LoadGUIScene("quest_obj");
        LoadGUIScene("quest_complete");
        LoadGUIScene("level_up");

        LoadGUIScene("delete_co_dlg");
        LoadGUIScene("uncharm_dlg");
        LoadGUIScene("progress_bar");
        LoadGUIScene("inventory");
        LoadGUIScene("inventory_item");
        LoadGUIScene("craft");
        LoadGUIScene("craft_obj_1");
        LoadGUIScene("craft_obj_2");
        LoadGUIScene("castle_book");
        LoadGUIScene("sp_bubble_1");
        // The "_d" bubble variant is loaded only on retina phones.
        if (GlobalPrefs.retina_phone)
            LoadGUIScene("sp_bubble_1_d");
        LoadGUIScene("sp_bubble_2");
        LoadGUIScene("simple_window");
        LoadGUIScene("cry_reminder");
        LoadGUIScene("maskot_window");
        LoadGUIScene("ref_code");
        LoadGUIScene("bank");
        LoadGUIScene("back_maskot_text");
        LoadGUIScene("storage_up");
        LoadGUIScene("castle_up");
        LoadGUIScene("chest_up");
        LoadGUIScene("achieve_obj");
        LoadGUIScene("achievement");
        LoadGUIScene("achievement_new");
        LoadGUIScene("special_offer");
        LoadGUIScene("special_offer_item");
        LoadGUIScene("one_time_offer");
        LoadGUIScene("collection");
        LoadGUIScene("collection_obj");
        LoadGUIScene("fortune_wheel");
        LoadGUIScene("daily_bonus");
        LoadGUIScene("banner");
        LoadGUIScene("rate_us");
        LoadGUIScene("storage_dialog");
        LoadGUIScene("social_dialog");
        LoadGUIScene("leaderboard");
        LoadGUIScene("leaderboard_row");
        LoadGUIScene("leaderboard_order");
        LoadGUIScene("leaderboard_prize_row");
        LoadGUIScene("friend_buy_req");
        LoadGUIScene("friend_request_confirm");
        LoadGUIScene("fb_connect");
        LoadGUIScene("bank_new");
        LoadGUIScene("giftitems");
        LoadGUIScene("gift_item");
        LoadGUIScene("friendselection");
        LoadGUIScene("gift_friend");
    }

    public static void  RemoveObjectManipulationInterface (){
        // Removes the placement overlay and sets the field to null, so
        // MoveObjectManipulationInterface stops moving it.
        SOLRADOREngine.RemoveScene(obj_move_buttons);
        obj_move_buttons = null;
    }

    public static void  DrawObjectManipulationInterface (){
        // The overlay's ok, cancel and rotate buttons call MainGame's building actions directly.
        obj_move_buttons = SOLRADOREngine.DrawScene("move_co");
        obj_move_buttons.AddListener("ok", new CallableAction(MainGame.me.FinishBuilding));
        obj_move_buttons.AddListener("cancel", new CallableAction(MainGame.me.CancelBuilding));
        obj_move_buttons.AddListener("rotate", new CallableAction(MainGame.me.RotateBuilding));
    }

    public static void  DrawRoadManipulationInterface (){
        // Reuses the "move_menu" scene. The inventory and close buttons are hidden, and the move
        // and remove buttons become accept-road and delete-road; both paths end in
        // OnRoadPanelClosePressed.
        SOLRADOREngine.DrawScene("move_menu");
        obj_move_s = SOLRADOREngine.GetSceneByName("move_menu");
        HideHUD();
        obj_move_s.PlayAnimationByName("appear");
        
        //disable unneeded buttons
        obj_move_s.GetElementByName("inv").visible   = false;
        obj_move_s.GetElementByName("close").visible = false;
        
        obj_move_s.GetElementByName("move").SetSprite("hud_icon_road_accept");
        obj_move_s.GetElementByName("remove").SetSprite("hud_icon_road_delete");
        
        obj_move_s.AddListener("move", new CallableAction(OnApproveRoad));
        obj_move_s.AddListener("remove", new CallableAction(OnCancelRoad));
    }
    
    /// <summary>
    /// Each new road cell costs the road's road_price; the roads are built once it is paid.
    /// </summary>
    public static void OnApproveRoad()
    {
        RoadBuilder rb = MainGame.player.GetCurrentMap().road_builder;
        GameRes price = new GameRes();
        // Cells where a road is already in place add nothing. For example, a five-cell path
        // crossing two existing road cells costs three times road_price.
        foreach (BuildingRoad road in rb.building_roads)
            foreach (CORoad cell in road.road_way)
                if (road.map.IsItNeedToPlaceNewRoadAtCoord((int)cell.x, (int)cell.y))
                    price.Add(MainGame.game_data.GetCOD(rb.road_id).road_price);
        // Nothing is built or closed unless SpendRes runs this callback.
        MainGame.player.SpendRes(null, price, new CallableAction(delegate
        {
            // After the roads are built, the builder is dropped, the panel closes and the grid is
            // hidden.
            rb.BuildAllRoads();
            MainGame.player.GetCurrentMap().road_builder = null;
            OnRoadPanelClosePressed();
            BuildGrid.Hide();
        }));
    }
    public static void OnCancelRoad()
    {
        // Drops all pending roads and then runs the same cleanup as approval, without spending
        // anything.
        MainGame.player.GetCurrentMap().road_builder.ClearAllRoads();
        MainGame.player.GetCurrentMap().road_builder = null;
        OnRoadPanelClosePressed();
        BuildGrid.Hide();
    }
    
    public static void  MoveObjectManipulationInterface (CityObject to_object){
        if (obj_move_buttons == null) {
            Debug.LogWarning("obj_move_buttons is null in MoveObjectManipulationInterface!");
            return;
        }

        // The object's graphic coordinates are divided by the zoom, the floored camera position is
        // removed, and half the screen size is added. y adds the camera term where x subtracts it.
        // For example, with point (300, 200), zoom 1, camera (100, -50) and a 1024×768 screen, the
        // result is x = 712, y = 534.
        Vector2 to_graph_point = ((GJIsoCityObject)to_object).GetGraphicCoords();
        float zoom_factor = GJIsoEngine.GetZoomFactor();
        float  target_x = (to_graph_point.x) / zoom_factor - Mathf.Floor(Camera.main.transform.position.x) / zoom_factor + GlobalPrefs.screen_width / 2;
        float  target_y =  (to_graph_point.y) / zoom_factor + Mathf.Floor(Camera.main.transform.position.y) / zoom_factor + GlobalPrefs.screen_height / 2;        
        // The buttons are raised above the object by half the height of its first sprite plus its
        // buttons_y, both divided by the zoom.
        obj_move_buttons.MoveTo(
            (int)target_x,
            (int)(target_y +
                  (to_object.spr[0].height / 2 + to_object.co.buttons_y) / zoom_factor)
        );
        // The footprint grid follows the object. It sits 15 below the sprite offset and at a z 0.5
        // greater than the object's first sprite.
        if (floating_house_grid != null) {
            floating_house_grid.transform.position =
                new Vector3(to_graph_point.x, -to_graph_point.y + ((GJIsoCityObject)to_object).spr_0_offset.y - 15, to_object.spr[0].transform.position.z + 0.5f);
        }
    }
    
    public static void  ShowBuildCOWindow (CityObject co, GameRes gameres){
        SOLRADOREngine.CheckModal();
        BuildCOWindow cow = new BuildCOWindow(co, gameres);
        // The window's own OnClose becomes the modal close action.
        SOLRADOREngine.SetModal(new CallableAction(cow.OnClose));
    }
    
    public static string FormatTime(int secs)
    {
        // Passes localized day, hour, minute and second labels; the variant below passes "-" as
        // the day label.
        return GJCommon.FormatTime(secs, GJL.L("d."), GJL.L("hr"), GJL.L("min"), GJL.L("sec"));
    }
    public static string FormatTimeNoDays(int secs)
    {
        return GJCommon.FormatTime(secs, "-", GJL.L("hr"), GJL.L("min"), GJL.L("sec"));
    }

    public static void ShowNotEnoughResDialog()
    {
        new BankWindowNew();
    }

    /// <summary>
    /// Mouse-down is forwarded to every dialog flagged visible, so more than one can receive the
    /// same press. The object hint always gets it.
    /// </summary>
    public static void OnMouseDown(){
        if (GiftItemsDialog.visible) GiftItemsDialog.me.OnMouseDown();
        if (FriendSelectDialog.visible) FriendSelectDialog.me.OnMouseDown();
        if (GameShop.shop_visible)          GameShop.me.OnMouseDown();
        if (QuestDialog.dlg_visible)        QuestDialog.me.OnMouseDown();
        if (InventoryDialog.visible)        InventoryDialog.me.OnMouseDown();
        if (CraftWindow.visible)            CraftWindow.me.OnMouseDown();
        if (Achievements.visible)           Achievements.me.OnMouseDown();
        if (CollectionsDialog.visible)      CollectionsDialog.me.OnMouseDown();
        if (SpecialOfferDialog.visible)     SpecialOfferDialog.me.OnMouseDown();
        if (LeaderboardDialog.visible)      LeaderboardDialog.me.OnMouseDown();
        if (OrdersWindow.visible)           OrdersWindow.me.OnMouseDown();
            
        CityObjectHint.OnMouseDown();
    }

    public static CityObject ShowTutorialArrowOnCOID(int id){
        if (id == 0) {
            return null;
        }
        else
        {
            CityObject co = null;
            // Searches the current map for an object of any type with this id.
            co = (MainGame.player.GetCurrentMap() as PlayerMap).FindObjectOfType(CityObject.T_ANY_TYPE, id);

            if (co == null)
                ShowTutorialArrowShop(id);
            else
                ((GJIsoCityObject)co).ShowTutorialArrow();
            
            return co;
        }
    }
    
    public static void  UpdateSoundOnTriggers (){
        // Each sound and music pair shows exactly one icon: the "off" icon when the flag is false,
        // and the button when it is true.
        scene_main.GetElementByName("music_off").visible = !Sound.music_on;
        scene_main.GetElementByName("sound_off").visible = !Sound.sound_on;

        scene_main.GetElementByName("b_music").visible = Sound.music_on;
        scene_main.GetElementByName("b_snd").visible = Sound.sound_on;
    }
    
    public static void  UpdateHeaderStats (){
        // Does nothing before InitMainScene has created the main scene.
        if(scene_main == null) return;
        
        scene_main.GetElementByName("txt_money").SetText(GJCommon.FormatInt(MainGame.player.coins));
        scene_main.GetElementByName("txt_nrg").SetText(GJCommon.FormatInt(MainGame.player.food));        
        int nextlevelxp = MainGame.player.GetNextLevelXP();
        // When the next-level XP is 0, raw XP is shown with an empty bar. Otherwise progress is
        // measured within the current level. For example, with prev 100, next 300 and xp 160, the
        // bar is (160 - 100) / (300 - 100) = 0.3.
        if (nextlevelxp == 0){
            scene_main.GetElementByName("txt_xp").SetText(GJCommon.FormatInt(MainGame.player.xp));
            SetHUDProgressBar("bar_xp", 0);
        } else {
            scene_main.GetElementByName("txt_xp").SetText(GJCommon.FormatInt(MainGame.player.xp) + "/" + GJCommon.FormatInt(nextlevelxp));
            SetHUDProgressBar("bar_xp", (MainGame.player.xp - MainGame.player.GetPrevLevelXP()) * 1f / (MainGame.player.GetNextLevelXP() - MainGame.player.GetPrevLevelXP()));
        }
        scene_main.GetElementByName("txt_cri").SetText(GJCommon.FormatInt(MainGame.player.cri));
        scene_main.GetElementByName("txt_btn_xp").SetText(GJCommon.FormatInt(MainGame.player.level));
        GameRes res = MainGame.player.GetCurStorageCapacity();
        // A zero capacity gives +Infinity or NaN here. SetHUDProgressBar clamps these to 1 and 0
        // respectively.
        SetHUDProgressBar("bar_nrg", MainGame.player.food * 1f / res.food);
        
        // The ingredient texts are filled only on layouts that contain the "txt_tab_ingr_1"
        // element.
        if(scene_main.IsElementPresent("txt_tab_ingr_1"))
        {
            scene_main.GetElementByName("txt_tab_ingr_1").SetText(GJCommon.FormatInt(MainGame.player.amber));
            scene_main.GetElementByName("txt_tab_ingr_2").SetText(GJCommon.FormatInt(MainGame.player.ore));
            scene_main.GetElementByName("txt_tab_ingr_3").SetText(GJCommon.FormatInt(MainGame.player.wood));
        }
        
        // Skips repositioning while the main scene is playing an animation or is hidden.
        if (hud_visible && !scene_main.is_playing){
           scene_main.UpdatePosition();
        }
    }
    
    //PROGRESS BARS ON HUD
    private static List<GameObject> anti_gc_go = new List<GameObject>();
    private static exClipping hud_progressbar_clip_xp; 
    private static exClipping hud_progressbar_clip_nrg;
    /// <summary>
    /// The clipper's x lines up with the right edge of the "_l" cap, in screen-centred coordinates.
    /// For example, a cap at x 40 with width 10 on a 1024-wide screen gives 40 + 10 - 512 - 1 =
    /// -463. It is a quarter of the screen tall, starts 50 wide, and clips only the "_c" plane.
    /// </summary>
    private static exClipping InitHUDProgressBar(String obj_name){
        GameObject go = new GameObject("HUD ProgressBar Clipping");
        // Each clipper's GameObject is also added to anti_gc_go, so that list holds a reference to
        // every clipper made.
        anti_gc_go.Add(go);
        exClipping clip = go.AddComponent<exClipping>() as exClipping;
        clip.anchor = exPlane.Anchor.TopLeft;
        clip.height = GlobalPrefs.screen_height / 4;
        clip.width = 50;
        // y is set first so that the next statement can keep it while replacing x.
        go.transform.position = new Vector3(0, GlobalPrefs.screen_height / 2, 0);
        go.transform.position = new Vector3(
                  scene_main.GetElementByName(obj_name + "_l").x + scene_main.GetElementByName(obj_name + "_l").width - GlobalPrefs.screen_width / 2 - 1,
                  go.transform.position.y,
                  0);
        exPlane plane = scene_main.GetElementByName(obj_name + "_c").plane;
        if (plane == null)
        {
            Debug.LogError("Not found plane of object " + obj_name + "_c in scene scene_main");
            // Without the plane, null is returned and the bar is left unclipped.
            return null;
        }
        clip.AddPlane(plane);
        return clip;
    }
    
    private static void SetHUDProgressBar(String name, float percent){
        // The comparisons are negated so that NaN fails both tests and becomes 0, while values
        // above 1 become 1.
        if (!(percent >= 0))
            percent = 0;
        else if (!(percent <= 1))
            percent = 1;
        exClipping clip = (name == "bar_xp" ? hud_progressbar_clip_xp : hud_progressbar_clip_nrg);
        float width = scene_main.GetElementByName(name + "_c").width;
        // The clip shows percent of the centre piece, and the right cap moves left by the hidden
        // width divided by the engine multiplier, truncated. For example, width 200, percent 0.3
        // and multiplier 2 give a clip width of 60 and a user_dx of -70, or -71 for bar_nrg.
        clip.width = width * percent;
        SOLRADORElement r_el = scene_main.GetElementByName(name + "_r");
        r_el.user_dx = (int)(-width * (1 - percent) / SOLRADOREngine.multiplier);
        if (SOLRADOREngine.multiplier == 2)
            if (name != "bar_xp")
                r_el.user_dx -= 1;
        r_el._UpdatePosition();
    }
    
    public static void ShowCraftWindow(COProduct co)
    {
        new CraftWindow(co);
    }
    
    public static void OnChangedCameraZoom(float dzoom){
        // Cloud alpha follows the zoom factor clamped to 0..1: a zoom of 1.6 gives alpha 1 and a
        // zoom of 0.4 gives alpha 0.4. NaN becomes 0.
        float rz = GJIsoEngine.GetZoomFactor();
        float alp = rz;
        if (!(alp >= 0))
            alp = 0;
        else if (!(alp <= 1))
            alp = 1;
        
        Clouds.SetAlpha(alp);
    }
    
    public static void ShowInventory()
    {
        // -1 means the inventory opens without a tutorial item.
        GameGUI.ShowInventory(-1);
    }
    
    public static void ShowInventory(int tutorial_id)
    {
        if(inv != null)
            return;
        
        // The quest bar is redrawn and the arrow is placed on the inventory button before the
        // dialog is built.
        QuestBar.Redraw();
        if(tutorial_id != -1)
            ShowTutorialArrowInventory(tutorial_id);
        inv = new InventoryDialog(tutorial_id);
    }
    
    public static void  ShowTutorialArrowShop (int co_id){
        // Clears every other arrow, points at the shop button and records the id that ShowShop
        // passes on.
        Debug.Log("ShowTutorialArrowShop co_id = " + co_id);
        HideAllTutorialArrows();
        ShowTutorialArrowGUI("shop");
        tutorial_arrow_co_id = co_id;
    }

    static void  ShowTutorialArrowInventory (int id){
        Debug.Log("ShowTutorialArrowInventory id = " + id);
        HideAllTutorialArrows();
        ShowTutorialArrowGUI("inventory");
        tutorial_arrow_inv_id = id;
    }

    public static void  HideTutorialArrowGUI (String element){
        // Only the arrow owning this id is hidden. The renderer is disabled and BlackHole is
        // notified even when HideAllTutorialArrows found the HUD flag already off.
        if (tutorial_arrow_tid == element) {
            tutorial_arrow_tid = String.Empty;
            HideAllTutorialArrows();
            tutorial_arrow_spr.GetComponent<Renderer>().enabled = false;
            BlackHole.OnTutorialArrowHide();
        }
    }

    private static void  ShowTutorialArrow (){
        // Shared start for every HUD arrow. It marks the arrow as shown, enables its renderer, and
        // zeroes the bob offset and rotation so each caller sets only its own.
        tutorial_arrow_hud = true;
        tutorial_arrow_spr.GetComponent<Renderer>().enabled = true;
        BlackHole.OnTutorialArrowShown();
        tutorial_arrow_spr.offset = new Vector2(0, 0);
        tutorial_arrow_spr.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    public static void  ShowTutorialArrowCoords (Vector2 pos, String dir){
        ShowTutorialArrow();
        tutorial_arrow_hud_y_sgn = 1;
        tutorial_arrow_hud_y = true;
        // Outside the tutorial, every arrow hides itself through a timer of 10.
        if (!MainGame.player.tutorial_active)
            GJTimer.AddTimer(10, new CallableAction(HideAllTutorialArrows));
        
        tutorial_arrow_spr.transform.position = pos;
        
        // "l" rotates by -90, "r" by 90 and "d" by 180; any other direction leaves the arrow
        // unrotated.
        switch (dir)
        {
        case "l":
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
            break;
        case "r":
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            break;
        case "d":
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
            break;
        default:
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            break;
        }
        
        // z is forced to -16 regardless of the z in pos, and the bob offset is applied at once.
        tutorial_arrow_spr.transform.position = new Vector3(tutorial_arrow_spr.transform.position.x, tutorial_arrow_spr.transform.position.y, -16);
        UpdateTutorialArrowWaving();
    }
    
	public static void  ShowTutorialArrowAnyGUI (string element, string dir)
	{
		Debug.Log ("ShowTutorialArrowGUI(" + element + ")");
        // tutorial_active is forced on so that ShowTutorialArrowCoords sets no auto-hide timer,
        // and ignore_black_hole is forced off so the hole can show. Both are restored at the end.
        bool saved_tutorial_active = MainGame.player.tutorial_active;
		MainGame.player.tutorial_active = true;
		bool saved_ignore_black_hole = BlackHole.ignore_black_hole;
		BlackHole.ignore_black_hole = false;
		// The replacements run in this order, so "bank_icon_of" becomes "prot_of" before the
		// broader "bank_icon_" rule can turn it into "cri_prot_of". For example, "bank_icon_5"
		// becomes "cri_prot_5".
		element = element.Replace("bank_icon_of", "prot_of");
		element = element.Replace("btn_of", "btn_ofb");
		element = element.Replace("bank_icon_", "cri_prot_");
		SOLRADORElement e = BigDialog.cur_scene.GetElementByName (element);
		Vector2 pos = new Vector2 ();
		// Text fields use their text object's position as is. Sprites are shifted by direction:
		// "r" and "l" drop by half the height, "d" moves half the width right and drops a full
		// height, and other directions use the raw position.
		if (e.is_text_field) {
			pos = e.txt.go.transform.position;
		} else {
			pos = e.spr.transform.position;
			switch (dir) {
				case "r":
					pos -= new Vector2 (0, e.height / 2); 
					break;
				case "l":
					pos -= new Vector2 (0, e.height / 2); 
					break;
				case "d":
					pos += new Vector2 (e.width / 2, 0);
					pos -= new Vector2 (0, e.height);
					break;
			}
		}
		ShowTutorialArrowCoords (pos, dir);
		BlackHole.me.DoShowHole();
		MainGame.player.tutorial_active = saved_tutorial_active;
		// The stored id is the remapped name, so HideTutorialArrowGUI must be given that name to
		// hide this arrow.
		tutorial_arrow_tid = element;
		BlackHole.ignore_black_hole = saved_ignore_black_hole;
	}
        
    /// <summary>
    /// The arrow is enabled before the position is chosen. Cases that depend on a dialog being open
    /// return early, which leaves the previous position and skips the final z and bob update.
    /// </summary>
    public static void  ShowTutorialArrowGUI (String element){
        ShowTutorialArrow();
        
        tutorial_arrow_tid = element;
        Debug.Log("ShowTutorialArrowGUI(" + element + ")");
        tutorial_arrow_hud_y_sgn = 1;
        tutorial_arrow_hud_y = true;
        
        if (!MainGame.player.tutorial_active)
            GJTimer.AddTimer(10, new CallableAction(HideAllTutorialArrows));
        
        // The first cases use anchors cached in InitMainScene. A sign of -1 makes the bank and
        // castle arrows bob opposite to the others.
        switch (element)
        {
        case "shop":        
            tutorial_arrow_spr.transform.position = pos_shop;
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
        case "social_window_fb_login": case "social_window_ref_use":        
            tutorial_arrow_spr.transform.position = pos_social;
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
        case "bank_offerwall":      
            tutorial_arrow_spr.transform.position = pos_cri;
            tutorial_arrow_hud_y_sgn = -1;
            tutorial_arrow_hud_y = true;
            break;
        case "soffer":
            tutorial_arrow_spr.transform.position = pos_soffer;
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            break;
        case "edit_and_rotate": case "edit":
            tutorial_arrow_spr.transform.position = pos_edit;
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
        case "castle_tax": case "castle_up": case "storage_up":
            tutorial_arrow_spr.transform.position = pos_castle;
            tutorial_arrow_hud_y_sgn = -1;
            tutorial_arrow_hud_y = true;
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
            break;
        case "tax_button":      
			// Castle book buttons: subtracting (-width/2, 0) moves the arrow half the button's
			// width to the right of its position.
			if (CastleBook.me == null) return;
			tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName("take_away").spr.transform.position
				- ((Vector3)new Vector2(-CastleBook.me.scene.GetElementByName("take_away").spr.width / 2, 0));
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
        
        case "castle_up_button":
			if (CastleBook.me == null) return;
			tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName("improve").spr.transform.position 
				- ((Vector3)new Vector2(-CastleBook.me.scene.GetElementByName("improve").spr.width / 2, 0));
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;            
        
        case "storage_up_button":
			if (CastleBook.me == null) return;
			tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName("expansion").spr.transform.position 
				- ((Vector3)new Vector2(-CastleBook.me.scene.GetElementByName("expansion").spr.width / 2, 0));
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;            
                
        case "leaderboard":
            // The arrow moves only when the leaderboard icon is visible and cur_lb_icon_go is set.
            // It then sits 20 × retina_factor to the icon's left, rotated 90. Otherwise the
            // position is left unchanged.
            if (leaderboard_icon_visible && cur_lb_icon_go != null)
            {
                tutorial_arrow_spr.transform.position = cur_lb_icon_go.transform.position - (Vector3)new Vector2(20 * GlobalPrefs.retina_factor, 0);
                tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                tutorial_arrow_hud_y = true;
            } else {
                break;
            }
            break;
        
        case "qfind_1":     case "qfind_2":     case "qfind_3":
            if (QuestDialog.me == null) return;
            // "qfind_1" to "qfind_3" map to quest items 0 to 2. The arrow goes below each item's
            // "info" button by half its rounded height, and the dialog enters find mode for that
            // item.
            int n_quest_ui;
            if (element == "qfind_1") n_quest_ui = 0;
                else if (element == "qfind_2") n_quest_ui = 1;
                else if (element == "qfind_3") n_quest_ui = 2;
                else n_quest_ui = 0;
            SOLRADORScene scn1 = QuestDialog.me.GetItem(n_quest_ui);
            tutorial_arrow_spr.transform.position = scn1.GetElementByName("info").spr.transform.position
                - (Vector3)new Vector2(0, Mathf.Round(scn1.GetElementByName("info").height / 2));
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            QuestDialog.me.SetQFindMode(n_quest_ui);
            break;
        
        case "close":
            // current_window_close is the close button of whichever window last registered one;
            // without one the arrow stays where it was.
            Debug.Log("close = "+current_window_close);
            if (current_window_close == null) 
                break;
            tutorial_arrow_spr.transform.position = current_window_close.spr.transform.position
                - (Vector3)new Vector2(0, current_window_close.spr.height / 2);
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            tutorial_arrow_spr.transform.position = new Vector3(tutorial_arrow_spr.transform.position.x, tutorial_arrow_spr.transform.position.y, -15);
            break;
        
        case "uncharm":
            if (UncharmDialog.scene_uncharm == null) return;            
            // Placed under the bottom centre of the uncharm close element, offset by (width/2,
            // -height).
            tutorial_arrow_spr.transform.position = ((Vector3)UncharmDialog.uncharm_close_el.spr.transform.position)
                + new Vector3(UncharmDialog.uncharm_close_el.spr.width / 2, -UncharmDialog.uncharm_close_el.spr.height, -14);
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180));
            break;
        
        case "bank_special_offer":
            Debug.LogError("Old bank code, haven't done yet.");
            break;
            
        case "facebook_login":      
            if (SocialWindow.me == null) return;
            tutorial_arrow_spr.transform.position = SocialWindow.me.scene.GetElementByName("fr_btn_fb").spr.transform.position
                - ((Vector3)new Vector2(-SocialWindow.me.scene.GetElementByName("fr_btn_fb").spr.width / 2, 0));
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
        
        case "ref_use":             
            if (SocialWindow.me == null) return;
            tutorial_arrow_spr.transform.position = SocialWindow.me.scene.GetElementByName("btn_share").spr.transform.position
                - ((Vector3)new Vector2(-SocialWindow.me.scene.GetElementByName("btn_share").spr.width / 2, 0));
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            break;
            
        case "buy_cri": case "buy_coins":
            // "buy_cri" targets "btn_cri" and "buy_coins" targets "btn_money", offset by (20, -40)
            // × retina_factor and rotated -180.
            SOLRADORElement el_b = scene_main.GetElementByName(element == "buy_cri" ? "btn_cri" : "btn_money");
            tutorial_arrow_spr.transform.position = el_b.spr.transform.position + ((Vector3)new Vector2(20, -40) * GlobalPrefs.retina_factor);
            tutorial_arrow_hud_y_sgn = 1;
            tutorial_arrow_hud_y = true;
            tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -180));
            break;
        default:
            // A comma marks a literal "x,y,angle" target. For example, "120,-40,90" places the
            // arrow at (120, -40) rotated 90, and the whole string becomes the id.
            if (element.IndexOf(",") != -1) {
                string[] pts = element.Split(new char[]{","[0]});
                tutorial_arrow_tid = element;
                tutorial_arrow_spr.transform.position = new Vector3(int.Parse(pts[0]), int.Parse(pts[1]), -14);
                tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, int.Parse(pts[2])));
            }
            else
            {
                // Otherwise the name must be a "prefix_number" pair such as "order_12". Names with
                // any other number of underscore parts leave the arrow in place and keep the full
                // element as the id.
                string[] pr = element.Split(new char[]{"_"[0]});
                if(pr.Length == 2){
                String l_el = pr[0];
                switch (l_el)
                {
                case "order":
                    int o_id;
                    // An order id that is not a number is logged and the call returns.
                    try {
                        o_id = int.Parse(pr[1]);
                    } catch (Exception) {
                        Debug.LogError("Wrong order id: " + element);
                        return;
                    }
                    OrdersWindow.ShowTutorialArrowAtOrderID(o_id);
                    break;
            
                case "quest":
                    int q_id;
                    try {
                        q_id = int.Parse(pr[1]);
                    } catch (Exception) {
                        Debug.LogError("Wrong quest id: " + element);
                        return;
                    }
                    QuestDescription qd = MainGame.game_data.GetQuest(q_id);
                    // Achievement quests re-enter this method as "achievearrow_<id>" and return.
                    // Other quests hide the HUD arrow and hand the pointing to QuestBar, limiting
                    // main-scene input to the quest bar during the tutorial.
                    if (qd.is_achievment) {
                        ShowTutorialArrowGUI("achievearrow_" + q_id);
                        return;
                    }
                    else
                    {
                        tutorial_arrow_spr.GetComponent<Renderer>().enabled = false;
                        BlackHole.OnTutorialArrowHide();
                        if (MainGame.player.tutorial_active)
                            scene_main.SetSingleInteractionMode("quest_bar");
                        QuestBar.ShowTutorialArrowAtQuestID(q_id);
                    }

                    break;
            
                case "collectionarrow":
                    // Both dialogs compute the item position themselves; the arrow only takes that
                    // point and a fixed rotation.
                    Vector2 cpos = CollectionsDialog.me.GetTutorialItemPos(int.Parse(pr[1]));
                    tutorial_arrow_spr.transform.position = (Vector3)cpos;
                    tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                    break;
                
                case "achievearrow":
                    Vector2 apos = Achievements.me.GetTutorialItemPos(int.Parse(pr[1]));
                    tutorial_arrow_spr.transform.position = (Vector3)apos;
                    tutorial_arrow_spr.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    break;
                }
                // The id keeps only the prefix, so "order_12" is stored as "order" and
                // HideTutorialArrowGUI("order") hides it.
                tutorial_arrow_tid = pr[0];
            }
            }
            break;
        }
        // Every path that reaches here ends at z -16 with the bob offset refreshed.
        tutorial_arrow_spr.transform.position = new Vector3(tutorial_arrow_spr.transform.position.x, tutorial_arrow_spr.transform.position.y, -16);
        UpdateTutorialArrowWaving();
    }

    public static void  HideAllTutorialArrows (){
        Debug.Log("HideAllTutorialArrows()");
        // The map object's arrow is always hidden. The HUD arrow is hidden only if it is flagged
        // as shown, and tutorial_arrow_tid is left as it was.
        GJIsoCityObject.HideCurrentTutorialArrow();
        if (tutorial_arrow_hud) {
            tutorial_arrow_hud = false;
            tutorial_arrow_spr.GetComponent<Renderer>().enabled = false;
            BlackHole.OnTutorialArrowHide();
        }
    }

    private static void  UpdateTutorialArrowWaving (){
        if (tutorial_arrow_hud) {
            // The bob value comes from GJIsoCityObject.GetBubbleY and is multiplied by the sign;
            // the offset on the other axis is kept.
            if (tutorial_arrow_hud_y)
                tutorial_arrow_spr.offset = new Vector2(tutorial_arrow_spr.offset.x, GJIsoCityObject.GetBubbleY() * tutorial_arrow_hud_y_sgn);
            else
                tutorial_arrow_spr.offset = new Vector2(GJIsoCityObject.GetBubbleY() * tutorial_arrow_hud_y_sgn, tutorial_arrow_spr.offset.y);
        }
    }

    public static void  Update (){
        // The bar animation is checked before the fade, so only one of them advances in a single
        // call.
        UpdateTutorialArrowWaving();
        
        //cinematic
        if (cinematic_animating){
            // Progress is the time elapsed since the start divided by the duration; for example,
            // 0.35 elapsed gives 0.25.
            float ddelta = (GJCommon.ticks_in_seconds - cinematic_anim_start_time) / CINEMATIC_VIEW_ANIM_DURATION;
            
            // At the end the view snaps to exactly 1 or 0, so the last frame is not left at an
            // eased value short of the target.
            if (ddelta >= 1)
            {
                cinematic_animating = false;
                SetCinematicView(cinematic_appearing ? 1 : 0);
            }
            else
            {
                // Eases from 0 to 1 when appearing and from 1 to 0 when disappearing, using the
                // easing type chosen at start.
                SetCinematicView(GJTween.GetEasedParameter(cinematic_easing_type, 2, cinematic_appearing ? 0 : 1, cinematic_appearing ? 1 : 0, ddelta));
            }
            
        } else if (cinematic_fade_animating)
        {
            float ddelta = (GJCommon.ticks_in_seconds - cinematic_anim_start_time) / CINEMATIC_VIEW_ANIM_DURATION;
            if (ddelta >= 1)
            {
                cinematic_fade_animating = false;
                // A fade to black ends with the bar fully opaque. A fade back ends with the HUD
                // shown and the bar hidden. Either way the script engine is told the fade is done.
                if(cinematic_fade_to_black)
                {
                    Color c = cinematic_bot_spr.color;
                    c.a = 1;
                    cinematic_bot_spr.color = c;
                }
                else
                {
                    ShowHUD();
                    cinematic_bot_spr.GetComponent<Renderer>().enabled = false;
                }
                
                GameScriptEngine.FadeDone();
            }
            else
            {
                // Alpha eases from 0 to 1 toward black and from 1 to 0 away from it.
                float p = GJTween.GetEasedParameter(cinematic_easing_type, 2, cinematic_fade_to_black ? 0 : 1, cinematic_fade_to_black ? 1 : 0, ddelta);
                Color c = cinematic_bot_spr.color;
                c.a = p;
                cinematic_bot_spr.color = c;
            }
        }
    }
    
    public static void  StartCinematicFade (bool fade_to_black){
        Debug.Log("StartCinematicFade(" + fade_to_black + ")");
        // Only the bottom bar is used for a fade. It is moved to screen_height/2 + 10, while the
        // top bar is hidden.
        cinematic_bot_spr.GetComponent<Renderer>().enabled = true;
        cinematic_top_spr.GetComponent<Renderer>().enabled = false;
        
        cinematic_bot_spr.transform.position = new Vector3(cinematic_bot_spr.transform.position.x, GlobalPrefs.screen_height / 2 + 10, cinematic_bot_spr.transform.position.z);
        Color c = cinematic_bot_spr.color;
        c.a = fade_to_black ? 0 : 1;
        cinematic_bot_spr.color = c;
        
        // Fading to black hides the HUD at the start; fading back shows it only when the fade
        // ends, in Update.
        if (fade_to_black)
            HideHUD();
        
        cinematic_anim_start_time = GJCommon.ticks_in_seconds;
        cinematic_fade_animating = true;
        // Clearing cinematic_animating hands Update to the fade branch.
        cinematic_animating = false;
        cinematic_fade_to_black = fade_to_black;
    }

    /// <summary>
    /// Integer part of the last percent passed to SetCinematicView: 0 for any value below 1, and 1
    /// only when fully shown.
    /// </summary>
    public static int cinematic_view_value;
    public static void SetCinematicView(float percent)
    {
        cinematic_view_value = (int) percent;
        // At 0 both bars are hidden. Otherwise both are shown with the bottom bar at full alpha,
        // since a fade may have lowered it. Each bar slides in by screen_height × percent × 0.15.
        // For example, at 768 and percent 1, off = 115.2, so the top bar sits at 268.8 and the
        // bottom bar at -268.8.
        if (percent == 0)
            cinematic_bot_spr.GetComponent<Renderer>().enabled = cinematic_top_spr.GetComponent<Renderer>().enabled = false;
        else
        {
            cinematic_bot_spr.GetComponent<Renderer>().enabled = cinematic_top_spr.GetComponent<Renderer>().enabled = true;
            Color c = cinematic_bot_spr.color;
            c.a = 1;
            cinematic_bot_spr.color = c;
            float off = GlobalPrefs.screen_height * 1f * percent * CINEMATIC_VIEW_PERCENT;
            float y1 = GlobalPrefs.screen_height / 2 - off;
            cinematic_top_spr.transform.position = new Vector3(cinematic_top_spr.transform.position.x, y1, cinematic_top_spr.transform.position.z);
            float y2 = -GlobalPrefs.screen_height / 2 + off;
            cinematic_bot_spr.transform.position = new Vector3(cinematic_bot_spr.transform.position.x, y2, cinematic_bot_spr.transform.position.z);
        }
    }
    
    public static void  StartCinematicAnimation (bool appear){
        // Requests that match the current state are ignored. Otherwise the bars start from the
        // opposite end: easing type 2 when appearing and 1 when disappearing.
        if (IsCinematicOn() == appear){
            Debug.Log("Ignoring cinematic change");
            return;
        }

        Debug.Log("StartCinematicAnimation(" + appear + ")");
        
        cinematic_animating = true;
        SetCinematicView(appear ? 0 : 1);
        cinematic_anim_start_time = GJCommon.ticks_in_seconds;
        cinematic_easing_type = appear ? 2 : 1;
        cinematic_appearing = appear;
        
        // The HUD hides when bars appear but is not shown again here when they leave.
        if (appear)
            HideHUD();
                
        // The pending WindowStacker.OnClosed fires once, when bars leave, and its flag is cleared
        // first.
        if (!appear && need_call_windowstacker_close_on_cinematic_fade_off)
        {
            need_call_windowstacker_close_on_cinematic_fade_off = false;
            WindowStacker.OnClosed();
        }
    }
    
    //OPTIONS
    private static bool options_visible;
    public static void  OptionsShowHide (){
        // Only works while the HUD is visible. The flag flips as soon as the show or hide
        // animation starts.
        if (hud_visible)
        {
            scene_main.PlayAnimationByName(options_visible ? "hide_srv" : "show_srv", new CallableAction(UpdateOptionsHitzones));
            options_visible = !options_visible;
        }
    }

    private static void  UpdateOptionsHitzones (){
    }

    public static bool close_enabled = true;
    public static int only_build_id = -1;

    public static void UpdateSpecialOfferCounters()
    {
        // The offer is read before SwitchOffers runs. SwitchOffers may re-enter this method
        // through OnClickedSpecialOfferUp, which sets offer_switch_button_presed first, so the
        // inner SwitchOffers returns at once.
        SpecialOffer offer = MainGame.game_data.GetCurrentSpecialOffer();
        SwitchOffers();
        if (offer == null)
            UpdateRightIconsVisibility();

        if(offer != null && CanShowSpecialOffer())
        {
            int cntr = GameData.GetAvailableSpecialOffers().Count;
            // The icon layout is rebuilt only when the number of available offers changes.
            if (lastshown_offer_count != cntr)
                UpdateRightIconsVisibility();
            lastshown_offer_count = cntr;
            
            
            GameTrigger trig = null;
            if (offer.start_triggers.Count > 0)
                trig = offer.start_triggers[0];
            
            // A new offer id clears the flag first, so ShowSpecialOffer(true) is not skipped by
            // its "state unchanged" check and the new icon is drawn.
            if(offer.id != last_offer_icon_id)
            {
                special_offer_shown = false;
                ShowSpecialOffer(true, offer);
            }
            
            
            // A bank-first-opening trigger counts down the trigger's LeftToMax. The counter stays
            // empty until the bank has been opened, and the icon is hidden at 1 or less.
            if(trig != null && trig.type == GameTrigger.TR_BANK_FIRST_OPENING)
            {
                int left = trig.LeftToMax();
                if(BankWindowNew.first_bank_open == 0)
                    special_offer_counter.SetText(String.Empty);
                else if(left <= 1){
                    ShowSpecialOffer(false, offer);
                }
                else
                    special_offer_counter.SetText(FormatTime(left));
            } else {
                // Other offers count down their own seconds: 3700 left shows FormatTime(3700),
                // while 1 or fewer hides the icon.
                if(offer.GetSecondsLeft() <= 1){
                    ShowSpecialOffer(false, offer);
                }
                else
                    special_offer_counter.SetText(FormatTime(offer.GetSecondsLeft()));
            }
        }

        //leaderbord counter
        LeaderBoardInfo lb = MainGame.player.leaderbords.GetLiveLeaderbord();
        if (lb != null && leaderboard_icon_visible)
        {
            int secs = lb.GetSecondsLeft();
            // When the live leaderboard reaches 0, its dialog is closed and the boards are
            // reloaded and updated.
            if (secs == 0)
            {
                Debug.Log("try close leaderboard from gui");
                if (LeaderboardDialog.me != null)
                    LeaderboardDialog.me.Close();
                MainGame.player.leaderbords.OnLeaderBordsLoadFromServer();
                Leaderboards.Every10FramesUpdate();
            }
            // The leaderboard timer uses the second counter only while an offer holds the first
            // slot.
            if (special_offer_shown && leaderboard_icon_visible)
                leaderbord_counter.SetText(FormatTime(secs));
            else
                special_offer_counter.SetText(FormatTime(secs));
        } else if (MainGame.player.leaderbords.cur_leaderbord != null && MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.IsFinished()){
            if (LeaderboardDialog.me != null)
            {
                Debug.Log("close leaderboard dialog");
                LeaderboardDialog.me.Close();
            }
	        MainGame.player.leaderbords.OnLeaderBordsLoadFromServer();
	        Leaderboards.Every10FramesUpdate();
        }
    }
    public static void ShowSpecialOffer(bool show, SpecialOffer offer)
    {
        // Asking for the current state does nothing. Asking to show with a null offer also sets
        // the flag to true and then back to false below, and only the icon layout is refreshed.
        if(special_offer_shown == show)
            return;
        
        special_offer_shown = show;
        
        if(show && offer != null)
        {
            SOLRADORElement g = scene_main.GetElementByName("so_icon_1");
            last_offer_icon_id = offer.id;
            if(g == null)
                Debug.LogError("Strange error! so_icon_1 not found on the scene: " + scene_main.filename);
            else
            {
                // Balance offers use the named sprite and other offers use their atlas image. Bank
                // offers are scaled to 0.55.
                if(!offer.balance_offer)
                    g.SetSpriteFromAtlas(offer.icon_img);
                else
                    g.SetSprite(offer.icon);
                
                if((offer.type & SpecialOffer.BANK_OFFR) != 0)
                    g.spr.transform.localScale = Vector3.one * 0.55f;
                else
                    g.spr.transform.localScale = Vector3.one;
                
                g.blinking = special_offer_blink;
            }
        }
        else
            special_offer_shown = false;
        
        UpdateRightIconsVisibility();
    }
    
    public static void UpdateSpecialOfferVisibility()
    {
        bool should_show = true;
        // Each call schedules the next run with a timer of 10 before doing any work, so the check
        // repeats.
        GJTimer.AddTimer(10, new CallableAction(UpdateSpecialOfferVisibility));

        if(MainGame.game_data.offers == null || MainGame.game_data.offers.Count == 0)
            ShowSpecialOffer(false, null);
        else{
            // CheckLoaded is called on every offer, not only available ones, before visibility is
            // decided.
            foreach(SpecialOffer so in CollectionViews.GetArray(MainGame.game_data.offers))
            {
                so.CheckLoaded();
            }
            
            should_show = CanShowSpecialOffer();
            
			// Players below level 2 never see the offer icon.
			if(MainGame.player.level < 2)
				should_show = false;
            
            if(!should_show)
                ShowSpecialOffer(false, null);
            else
            {
                SpecialOffer offer = MainGame.game_data.GetCurrentSpecialOffer();
                ShowSpecialOffer(should_show, offer);
            }
        }
    }

    public static bool CanShowSpecialOffer()
    {
        bool all_loaded = true;
        
        List<SpecialOffer> offers = GameData.GetAvailableSpecialOffers();
        // No available offers means false.
        if(offers.Count == 0)
            return false;
        
        // Every entry is checked without stopping early, so each gets its CheckLoaded call. One
        // null or unloaded entry makes the result false.
        foreach(SpecialOffer so in CollectionViews.GetArray(offers)){
            if(so == null)
                all_loaded = false;
            else
            if(!so.CheckLoaded())
                all_loaded = false;
        }

        return all_loaded;
    }
    
    
    public static void OnSpecialOfferPressed()
    {
        // Stops the blinking and sets offer_switch_button_presed, which stops SwitchOffers from
        // rotating offers on its own.
        scene_main.GetElementByName("so_icon_1").SetBlinkingOff();
        offer_switch_button_presed = true;
        special_offer_blink = false;
    }
    
    //FREE CRI
	public static void CheckShowFreeCrystallsReminderWindow()
	{
		Debug.Log("CheckShowFreeCrystallsReminderWindow");
		// Checks are made in this order. Below level 62, retry after 15. Too soon since the last
		// reminder, stop with no retry. Offline, retry after 15. A SimpleWindow already open,
		// retry after 5. Only when all checks pass is the window queued.
		if (MainGame.player.level < 62)
		{
            GJTimer.AddTimer(15, new CallableAction(delegate { CheckShowFreeCrystallsReminderWindow(); }));
            return;
        }

        // This exit schedules no timer, so nothing checks again until the method is called anew.
        if(GJCommon.current_timestamp - MainGame.me.game_options.last_free_cry_reminder_time < FREE_CRY_PERIOD)
            return;
        
        if (!RefFactory.internet_connevtion_ok && !GJPing.internet_available){
            GJTimer.AddTimer(15, new CallableAction(delegate { CheckShowFreeCrystallsReminderWindow(); }));
            return;
        }
        
        if (SimpleWindow.me != null){
            GJTimer.AddTimer(5, new CallableAction(delegate { CheckShowFreeCrystallsReminderWindow(); }));
            return;            
        }
        
        ShowFreeCrystallsReminderWindowOnTime();
    }
    private static void ShowFreeCrystallsReminderWindowOnTime()
    {
        // WindowStacker decides when the window actually opens.
        WindowStacker.OpenWindow( new CallableAction(ShowFreeCrystallsReminderWindow) );
    }
    private static void ShowFreeCrystallsReminderWindow()
    {
        Debug.Log("last_free_cry_reminder_time = " + MainGame.me.game_options.last_free_cry_reminder_time + ", now = " + GJCommon.current_timestamp);
        new SimpleWindow("cry_reminder", GJL.L("FREE_CRY_REMINDER_HDR"), GJL.L("FREE_CRY_REMINDER_TXT"), GJL.L("FREE_CRY_REMINDER_BTN"), new CallableAction(ShowNotEnoughResDialog), false, true);
        
        // The reminder time is saved when the window opens, not when it is queued.
        MainGame.me.game_options.last_free_cry_reminder_time = GJCommon.current_timestamp;
        MainGame.me.game_options.Save();
    }
    
    //LEADERBOARD AND SPECIAL OFFER ICONS
    public static bool leaderboard_icon_visible = false;
    /// <summary>
    /// Close button of the current window; the "close" arrow case points below it.
    /// </summary>
    public static SOLRADORElement current_window_close;

    public static SOLRADORElement castle_button;
    
    public static SOLRADORElement special_offer_counter;
    public static SOLRADORElement leaderbord_counter;
    public static SOLRADORElement kf_button;
    public static void OnClickedRightIcon_1() {
        // Opens the current offer when one holds the slot. Otherwise it opens the leaderboard, but
        // only when online or when the current board allows offline viewing.
        if (special_offer_shown)
			SpecialOfferDialog.OpenCurrentOffer();
        else
        if(RefFactory.internet_connevtion_ok || GJPing.internet_available || (MainGame.player.leaderbords.cur_leaderbord != null && MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.show_ofline))
            ShowLeaderboard();
    }
    
    private static void OnSpecialOfferChanged()
    {
        offer_switch_button_presed = true;
        UpdateSpecialOfferCounters();
        UpdateSpecialOfferVisibility();

        // Hiding and then restoring the previous state forces ShowSpecialOffer past its
        // "unchanged" check, so the newly selected offer's icon is drawn.
        bool prev_state = special_offer_shown;
        ShowSpecialOffer(false, !CanShowSpecialOffer() ? null : MainGame.game_data.GetCurrentSpecialOffer());
        ShowSpecialOffer(prev_state, !CanShowSpecialOffer() ? null : MainGame.game_data.GetCurrentSpecialOffer());
    }
    
    public static void OnClickedSpecialOfferUp()
    {
        // Wraps below 0 to the last index; for example, with three offers, 0 moves to 2.
        MainGame.cur_offer_n--;
        if(MainGame.cur_offer_n < 0){
            List<SpecialOffer> offers = GameData.GetAvailableSpecialOffers();
            MainGame.cur_offer_n = offers.Count - 1;
        }
        
        OnSpecialOfferChanged();
    }
    public static void OnClickedSpecialOfferDown()
    {
        List<SpecialOffer> offers = GameData.GetAvailableSpecialOffers();
        // Wraps past the end to 0; for example, with three offers, 2 moves to 0.
        MainGame.cur_offer_n++;
        if(MainGame.cur_offer_n >= offers.Count)
            MainGame.cur_offer_n = 0;
        
        OnSpecialOfferChanged();
    }
    
    public static void ShowLeaderboard()
    {
        new LeaderboardDialog();
    }
    
    //buttons
    private static GameObject cur_lb_icon_go;
    
    public static void OnClickedRightIcon_2()
    {
        new LeaderboardDialog();
    }
    public static void UpdateRightIconsVisibility()
    {
        // The leaderboard icon counts only when it is flagged visible and the player is at least
        // level 2.
        bool lb_offline = leaderboard_icon_visible && MainGame.player.level >= 2;

        SOLRADORElement so_1_back = scene_main.GetElementByName("so_back_1");
        SOLRADORElement so_1_icon = scene_main.GetElementByName("so_icon_1");
        // Slot 1 shows if a loaded offer is up or the leaderboard icon counts.
        bool val = special_offer_shown && CanShowSpecialOffer() || lb_offline;
        so_1_icon.visible = val;
        so_1_back.visible = val;
        
        SOLRADORElement c_so_1 = scene_main.GetElementByName("so_c_1");
        SOLRADORElement b_so_1 = scene_main.GetElementByName("so_b_1");
        val = special_offer_shown && CanShowSpecialOffer() || lb_offline;
        b_so_1.visible = val;
        c_so_1.visible = val;
        
        // Slot 2 shows only when both do: the offer keeps slot 1 and the crown moves to slot 2.
        bool show_so_2 = special_offer_shown && CanShowSpecialOffer() && lb_offline;
        SOLRADORElement so_2_back = scene_main.GetElementByName("so_back_2");
        SOLRADORElement so_2_icon = scene_main.GetElementByName("so_icon_2");
        SOLRADORElement c_so_2 = scene_main.GetElementByName("so_c_2");
        SOLRADORElement b_so_2 = scene_main.GetElementByName("so_b_2");
        bool val1 = show_so_2;
        b_so_2.visible = val1;
        bool val2 = val1;
        c_so_2.visible = val2;
        bool val3 = val2;
        so_2_icon.visible = val3;
        so_2_back.visible = val3;
        
        List<SpecialOffer> offers = GameData.GetAvailableSpecialOffers();

        SOLRADORElement b_up = scene_main.GetElementByName("so_up");
        SOLRADORElement b_down = scene_main.GetElementByName("so_down");
        // The arrows for switching offers appear only with more than one available offer.
        bool val4 = special_offer_shown && offers.Count > 1 && CanShowSpecialOffer();
        b_down.visible = val4;
        b_up.visible = val4;
        
        if(leaderboard_icon_visible)
        {
            // The crown goes on slot 2 when both icons are up and on slot 1 otherwise, and that
            // sprite's GameObject becomes the leaderboard arrow's anchor.
            SOLRADORElement so_1_chose = scene_main.GetElementByName("so_icon_" + (show_so_2 ? "2" : "1"));
            
            so_1_chose.SetSprite("goldenCrown");
            cur_lb_icon_go = so_1_chose.spr.gameObject;
        }
        else
            cur_lb_icon_go = null;
    }
    
    //next/prev following
    public static int last_offer_switch = 0;
    /// <summary>
    /// Set by manual presses and by every switch, automatic or manual. SwitchOffers does nothing
    /// while it is true and clears it only after its own automatic switch, so one manual press
    /// stops automatic rotation. last_offer_switch holds the timestamp of the last automatic
    /// switch.
    /// </summary>
    public static bool offer_switch_button_presed = false;
    
    protected static void SwitchOffers()
    {
        // Automatic rotation runs only while the switch arrows are visible and no manual switch
        // has been made.
        if(!scene_main.GetElementByName("so_up").visible)
            return;
            
        if(offer_switch_button_presed)
            return;
        
        SOLRADORElement g = null;
        // More than 3 timestamp units after the last switch, the blinking stops.
        if(GJCommon.current_timestamp - last_offer_switch > 3 && special_offer_blink){
            g = scene_main.GetElementByName("so_icon_1");
            g.blinking = false;
            special_offer_blink = false;
            g.SetBlinkingOff();
        }
            
        // More than 10 units after the last switch, the offer moves up one, the icon gets a puff
        // and starts blinking, and the timer restarts.
        if(GJCommon.current_timestamp - last_offer_switch > 10)
        {
            last_offer_switch = GJCommon.current_timestamp;
            OnClickedSpecialOfferUp();
            offer_switch_button_presed = false;
            g = scene_main.GetElementByName("so_icon_1");
            Particles.NewGuiPuff(g);
            g.blinking = true;
            special_offer_blink = true;
        }
    }
    
    public static void  CreateBuildHouseGrid (CityObject co){
        // Any earlier grid is destroyed first.
        HideBuildHouseGrid();
        floating_house_grid = new GameObject("floating_house_grid");
        for (int ix = 0; ix < co.size_x; ++ix){
            for (int iy = 0; iy < co.size_y; ++iy){
                GameObject go;
                go = UnityEngine.Object.Instantiate<GameObject>(MainGame.me.grid_cell_prefab);
                go.transform.parent = floating_house_grid.transform;
                go.SetActiveRecursively(true);
                // Tiles are laid out as an isometric diamond: x = (iy - ix) × 30 and y = -(ix +
                // iy) × 15, minus the sprite's y offset. For example, ix 1 and iy 2 give (30, -45
                // - offset).
                go.transform.localPosition = new Vector2((-ix + iy) * 30, -(iy + ix) * 15 - ((GJIsoCityObject)co).spr_0_offset.y);
            }
        }
    }

    public static GameObject floating_house_grid;
    public static void  SetFloatingGridColorRed (bool is_red){
        // Red and green are the only two colours; the bool picks between them.
        SetFloatingGridColor(is_red ? Color.red : Color.green);
    }

    /// <summary>
    /// Tints every exSprite under the grid, and does nothing when no grid exists.
    /// </summary>
    private static void  SetFloatingGridColor (Color c){
        if (floating_house_grid == null)
            return;
        exSprite[] sps;
        sps = floating_house_grid.GetComponentsInChildren<exSprite>();
        foreach (exSprite sp  in sps ){
            sp.color = c;
        }
    }

    public static void  HideBuildHouseGrid (){
        if (floating_house_grid == null)
            return;
        // Destroys the whole grid with its tiles and sets the field to null.
        GameObject.Destroy(floating_house_grid);
        floating_house_grid = null;
    }

    /// <summary>
    /// Id of the offer whose icon was last drawn; UpdateSpecialOfferCounters compares against it to
    /// detect a new offer.
    /// </summary>
    public static int last_offer_icon_id = 0;
}
