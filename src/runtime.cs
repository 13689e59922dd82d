/*
 * Two full-screen UI pieces driven by static singletons. The achievements window clones one row
 * scene per quest into a clipped pane and scrolls it by dragging, with a `GJInertia` offset that
 * the static `Update` applies once the finger lifts. Its static `me` is set in the constructor and
 * cleared only in `CloseDone`, so the window cannot be reopened until the close animation ends.
 * The cut-scene background shows a picture and a text panel, and blocks map clicks and all other
 * on-screen scenes while it lives. `DoDestroy` gives those inputs back, restoring the map-click
 * flag it saved in `Show`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

#region "runtime/Achievements.cs"
[Serializable]
public class Achievements : BigDialog
{
	/// <summary>
	/// Set by the constructor and cleared only in `CloseDone`, so a constructor call while a window
	/// is open or still closing returns at once and leaves the new object empty.
	/// </summary>
	[NonSerialized] public static Achievements me;
	
	private SOLRADORElement back;
	
	[NonSerialized] public static bool visible;
	
	private List<SOLRADORScene> items = new List<SOLRADORScene>();
	
	[NonSerialized] private static SOLRADORScene item_prefab;
	
	/// <summary>
	/// Row layout in scene units: the first row's offset from the top-left of `back`, and the
	/// vertical spacing from one row to the next.
	/// </summary>
	[NonSerialized] public static int ITEMS_X = 22;
	[NonSerialized] public static int ITEMS_Y = 120;
	[NonSerialized] public static int ITEMS_INTERVAL = 140;
	
	/// <summary>
	/// -1 means no tutorial arrow. Any other value blocks presses in `OnMouseDown`, so the list
	/// cannot be dragged away from the arrow, and makes `ShowDone` show the arrow named
	/// "achievearrow_" plus this value.
	/// </summary>
	[NonSerialized] public static int qfind_arrow_at_ach = -1;
	
	private Rect items_area;
	
	private Rect click_area;

	/// <summary>
	/// Adapts a C# `Action` to the Boo `ICallable` the scene listener takes; it ignores the
	/// arguments and returns null.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable
	{
		private readonly Action action;

		public ActionCallable(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// `scrollto_id` is a quest id; its row is scrolled to the top of the pane, or the list stays
	/// at the top when no quest has that id.
	/// </summary>
	public Achievements(int scrollto_id)
	{
		// this code ensures that only one Achievements window will be opened
		if( me  != null )
			return;
		me = this;
		
		DrawScene("achievement", false);
		back = scene.GetElementByName("back");
		if(item_prefab==null)
			item_prefab = SOLRADOREngine.GetSceneByName("achieve_obj");
		
		// Presses count only inside the window below the first `ITEMS_Y` units of `back`.
		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);
		
		FillMainWindow(MainGame.player.achievments);
		int draw_pos = RedrawItems(MainGame.player.achievments, scrollto_id);
		
		// A one-unit placeholder clip, replaced straight away by the real band that
		// `OnWindowMoved` computes.
		all_items.SetClipRect(new Rect(0,0,1,1));
		
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new ActionCallable(OnWindowMoved));
		
		// Scrolls one interval per row, so a quest at index 4 gives an offset of 560.
		ScrollPane(ITEMS_INTERVAL * draw_pos);
		
		StartAppearAnimation();
		visible = true;
		
		pos.SetQuant(ITEMS_INTERVAL, 6);
		// The largest offset leaves the last three rows in view; for example, 10 quests give
		// (10-3)*140 = 980.
		pos.SetRange(0, (MainGame.player.achievments.quests.Count-3) * ITEMS_INTERVAL);
		
		GameGUI.HideTutorialArrowGUI("social_window_fb_login");
		GameGUI.HideTutorialArrowGUI("social_window_ref_use");
	}
	
	/// <summary>
	/// Returns the index of the last quest whose id matches, or 0 when none does.
	/// </summary>
	public virtual int RedrawItems(PlayerAch ach, int searching_id)
	{
		items.Clear();
		
		int draw_pos = 0;
		int i = 0;
		// Iterates over a snapshot of the quest list.
		foreach(Quest q in ach.quests.ToArray())
		{
			if(q.id == searching_id)
				draw_pos = i;
			
			DrawItemToPos(i, q);
			i++;
		}

		return draw_pos;
	}
	
	/// <summary>
	/// `items.Insert(n, ...)` needs exactly n rows already present; `RedrawItems` ensures this by
	/// clearing first and counting up from 0.
	/// </summary>
	public virtual void DrawItemToPos(int n, Quest p)
	{
		SOLRADORScene it = (SOLRADORScene)item_prefab.Clone();
		items.Insert(n, it);

		// Row 2, for example, starts at `back.y + 120 + 2*140 = back.y + 400`.
		SOLRADOREngine.DrawScene(it, back.x + ITEMS_X, back.y + ITEMS_Y + n * ITEMS_INTERVAL, 0.5f);
		scene.LinkScene(it);
				
		FillItem(n, p);
		
		// Rows join `all_items`, so they share the clip rect that `OnWindowMoved` sets.
		all_items.Add(it);
	}
	
	public virtual void FillMainWindow(PlayerAch ach)
	{
		scene.GetElementByName("txt_header").SetText(GJL.L("ACHIEVEMENTS_HDR"));
		scene.GetElementByName("txt_achieve").SetText(GJL.L("ACHIEV_TXT"));
		scene.GetElementByName("txt_ic_achieve").SetText(ach.ready_ach + "/" + ach.total_ach);
	}
	
	public virtual void FillItem(int n, Quest p)
	{
		// On a null description the cloned row keeps the prefab's content.
		if( p.description == null )
		{
			Debug.LogError("p.descriptions in null");
			return;
		}
		SOLRADORScene s = items[n];
		
		s.GetElementByName("txt_header").SetText(GJL.L(p.description.name));
		s.GetElementByName("txt_main").SetText(GJL.L(p.description.main_text));
		s.GetElementByName("icon").SetSprite(p.description.icon_tid);

		s.GetElementByName("info").visible = false;
		s.GetElementByName("crown_gold").visible = false;
		
		// Lets `GetTutorialItemPos` find this row by quest id.
		s.temp_id = p.id;
		
		// A value from 0 to 3 hides the crowns above that count; -1 and 4 swap them for a single
		// gold sprite, each with its own image. Any other value leaves the prefab crowns as they
		// are.
		int stars = p.GetAchStars();
		switch(stars)
		{
		case -1:
			s.GetElementByName("crown_1").visible = s.GetElementByName("crown_2").visible = s.GetElementByName("crown_3").visible = false;
			s.GetElementByName("crown_grey").visible = false;
			s.GetElementByName("crown_gold").SetSprite("achievement_back_crown1");
			s.GetElementByName("crown_gold").visible = true;
			break;
		case 0:
			s.GetElementByName("crown_1").visible = s.GetElementByName("crown_2").visible = s.GetElementByName("crown_3").visible = false;
			break;
		case 1:
			s.GetElementByName("crown_2").visible = s.GetElementByName("crown_3").visible = false;
			break;
		case 2:
			s.GetElementByName("crown_3").visible = false;
			break;
		case 3:
			break;
		case 4:
			s.GetElementByName("crown_1").visible = s.GetElementByName("crown_2").visible = s.GetElementByName("crown_3").visible = false;
			s.GetElementByName("crown_grey").visible = false;
			s.GetElementByName("crown_gold").SetSprite("achievement_crown_gold_big");
			s.GetElementByName("crown_gold").visible = true;
			break;
		}

		Vector2 progres = p.GetAchProgres();
		
		// Clamps overshoot, so 12 of 10 shows "10 / 10" with a full bar.
		if(progres.x>progres.y)
			progres.x=progres.y;
		
		s.GetElementByName("txt_pb").SetText(progres.x + " / " + progres.y);
		// For example, 3 of 10 scales the bar to 0.3 of its width.
		float pro = progres.x*1.0f/progres.y;
		
		if(pro>1)
			pro = 1;
		
		s.GetElementByName("pb_I").scale_x = pro;
	}
	
	private GJInertia pos = new GJInertia(2);
	
	public virtual void OnMouseDown()
	{
		if( closing )
		    return;

		if( qfind_arrow_at_ach != -1 )
		    return;
		
		Vector2 mouse = SOLRADOREngine.MousePos();
		if(click_area.Contains(mouse))
		{
			mouse_down = mouse_down_items = true;
			// Stores the press point minus the current scroll, so `delta.y` in `OnMouseMove` is
			// the new scroll offset directly. A press at y=300 with scroll 140 stores 160, and
			// moving to 350 gives an offset of 190.
			mouse_down_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y-pos.pos);
		}
	}
	
	public virtual void OnMouseUp()
	{
		mouse_down_items = mouse_down = false;
		was_dragged = false;
		
		this.pos.MouseUp();
	}
	
	private bool was_dragged;
	private bool mouse_down;
	private bool mouse_down_items;
	
	private bool closing = false;

	private Vector2 mouse_down_pos;
	
	public virtual void OnMouseMove(float x, float y)
	{
	    if( closing )
	        return;

		var curr_pos = new Vector2(x, y);
		
		Vector2 delta = curr_pos-mouse_down_pos;
		
		if(mouse_down_items)
		{
			// Movement below the threshold never scrolls, so a tap is not treated as a drag; once
			// past it, the drag stays on until mouse up.
			if(delta.magnitude >= GJMouseInput.MOVE_TRESHOLD)
				was_dragged = true;
			
			if(!was_dragged)
				return;
			
			ScrollPane((int)delta.y);
			this.pos.pos = delta.y;
		}		
	}
	
	/// <summary>
	/// Polled statically; while nothing is being dragged, it advances the inertia and applies its
	/// offset.
	/// </summary>
	public new static void Update()
	{
		if(!visible || me==null)
			return;
		
		if(!me.mouse_down_items)
			if(me.pos.Update())
				me.ScrollPane((int)me.pos.pos);
	}
	
	private void OnWindowMoved()
	{
		// A band three rows tall, spanning the full screen width centred on x=0. It starts
		// `ITEMS_Y` below the world y of `back`, so it follows the window when it moves.
		items_area = new Rect(-GlobalPrefs.screen_width/2, back.go.transform.position.y-ITEMS_Y, GlobalPrefs.screen_width, ITEMS_INTERVAL*3);
		
		all_items.ChangeClipRect(items_area);
	}
	
	[NonSerialized] private SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();
	
	private void ScrollPane(int yy)
	{
		int i = 0;
		foreach(SOLRADORScene it in items.ToArray())
		{
			// Row i sits at `back.y + 120 + i*140 - yy`. Rows that reach `back.y - 20` or above, a
			// full interval above the first slot, are moved 10000 further away. For example,
			// yy=300 and i=1 gives `back.y - 40`, so that row is moved.
			it.draw_offset_y = (int)(back.y + ITEMS_Y - yy + i*ITEMS_INTERVAL);
			
			// damn hack
			if(it.draw_offset_y <= back.y + ITEMS_Y - ITEMS_INTERVAL)
				it.draw_offset_y -= 10000;
			
			i++;
			it.UpdatePosition();
		}
		
		scene.UpdatePosition();
	}
	
	public override void Close()
	{
		// Stops mouse input during the close animation; `me` stays set until `CloseDone`.
		closing = true;
		base.Close();
		
		visible = false;
		
		GameGUI.HideAllTutorialArrows();
		GameScriptEngine.TextIDEvent("achievementclose");
	}
	
	protected override void CloseDone()
	{
		base.CloseDone();
		
		// don't call this before animation end, or there will be nullref on animator
		me = null;
		visible = false;
		
		all_items.Destroy();
		
		// Resets the arrow state so the next window opened accepts drags.
		qfind_arrow_at_ach = -1;
	}
	
	public virtual Vector2 GetTutorialItemPos(int id)
	{
		foreach(SOLRADORScene it in items.ToArray())
		{
			if(it.temp_id == id)
			{
				// The icon's world position, moved 45 units down and scaled by the retina factor;
				// `Vector2.zero` is returned when no row has the id.
				return (Vector2)it.GetElementByName("icon").spr.transform.position + new Vector2(0, -45 * GlobalPrefs.retina_factor);
			}
		}
		
		Debug.LogWarning("Tutorial arrow place not found for achievement id = " + id);
		return Vector2.zero;
	}

	// called when animation ends
	protected override void ShowDone()
	{
		GameScriptEngine.TextIDEvent("achievementwindow");
		base.ShowDone();
		
		if(qfind_arrow_at_ach != -1)
			GameGUI.ShowTutorialArrowGUI("achievearrow_" + qfind_arrow_at_ach);
	}
}
#endregion

#region "runtime/BackgroundPicture.cs"
[Serializable]
public class BackgroundPicture : BackgroundPictureCS
{
    private exSprite spr;
    private GameObject go;
    private exAtlas atlas;

    /// <summary>
    /// The last text passed to `DoSetText`.
    /// </summary>
    [NonSerialized] private static string cur_text = string.Empty;
    [NonSerialized] private static SOLRADORScene scene;
    [NonSerialized] private static SOLRADORElement text;

    /// <summary>
    /// Set by `ShowSkipButton`; `OnMouseClick` does nothing while it is null.
    /// </summary>
    [NonSerialized] protected static Boo.Lang.ICallable skip_listener;

    /// <summary>
    /// Result of completed appear animation
    /// </summary>
    private static void OnFadeInDone()
    {
        Debug.Log("OnFadeInDone");
        GameScriptEngine.TextIDEvent("back");
    }

    private static void DoSetText(string t)
    {
        // Ignored when no cut-scene is showing. `ResetTime` restarts the three-second wait before
        // the next button blinks.
        if (me == null || !visible)
            return;

        cur_text = t;

        me.ResetTime();

        text.SetText(t);
        scene.PlayAnimationByName("show");
    }

    /// <summary>
    /// Opens a cut-scene: the picture Backgrounds/pic_name fades in over the town (then the script
    /// hears the text id "back"), under the text panel (GUI scene "back_maskot_text") whose next
    /// button is a tap for the script; the map and the other scenes take no taps meanwhile.
    /// </summary>
    public static void Show(string pic_name)
    {
        // Only one cut-scene at a time; a second `Show` is ignored.
        if (me != null)
            return;
        BackgroundPicture bp = new BackgroundPicture();
        me = bp;
        visible = true;
        // Saved so that `DoDestroy` can restore the map-click setting that was in force before.
        map_enabled_before = GJIsoMouseInput.map_clicks_enabled;
        GJIsoMouseInput.map_clicks_enabled = false;
        SOLRADOREngine.SetAllOnscreenScenesInteraction(false);
        scene = SOLRADOREngine.DrawScene("back_maskot_text");
        text = scene.GetElementByName("text");
        scene.GetElementByName("skip_txt").SetText(GJL.L("SKIP"));
        scene.AddListener("next_btn", new CallableAction(GameScriptEngine.Tap));
        HideSkipButton();
        bp.pic = new DynamicPicture("Backgrounds/" + pic_name, string.Empty, true, txtr_size);
        bp.ResetTime();
        GJGameEngine.GetMe().AddTimer(0.3f, bp.pic.OnFadeIn, OnFadeInDone);
    }

    /// <summary>
    /// A line of the cut-scene: its speaker's portrait (on the right when flipped) and its text.
    /// </summary>
    public static void SetText(string maskot, bool flipped, string text_id)
    {
        ShowMaskot(maskot, flipped);
        DoSetText(GJL.L(text_id));
    }

    public static new void Hide()
    {
        Debug.Log("Hide");
        if (me != null)
            me.DoHide();
    }

	/// <summary>
	/// With an instance open, the mascot disappears first and `OnMaskotDisappearedFinal` runs
	/// afterwards; otherwise this calls `Hide`, which does nothing when `me` is null.
	/// </summary>
	public static new void BackgroundFinalHide()
    {
        Debug.Log("BackgroundFinalHide, me = " + me);
        if (me != null)
            DissappearMaskot(me.OnMaskotDisappearedFinal);
        else
            Hide();
    }

    public static void HideSkipButton()
    {
        if (me == null || scene == null)
            return;

        SOLRADORElement skip_btn = scene.GetElementByName("skip_btn");
        SOLRADORElement skip_txt = scene.GetElementByName("skip_txt");
        skip_txt.visible = skip_btn.visible = false;
    }

    public static void ShowSkipButton(Boo.Lang.ICallable _skip_listener)
    {
        if (me == null || scene == null)
            return;

        Debug.Log("Showing skip button");
        SOLRADORElement skip_btn = scene.GetElementByName("skip_btn");
        SOLRADORElement skip_txt = scene.GetElementByName("skip_txt");
        skip_txt.visible = skip_btn.visible = true;
        skip_listener = _skip_listener;

        scene.AddListener("skip_btn", _skip_listener);
    }

    /// <summary>
    /// A manual hit test that fires only while the skip button is visible and has a listener.
    /// </summary>
    public static void OnMouseClick(float x, float y)
    {
        if (me == null || scene == null || !scene.GetElementByName("skip_btn").visible || skip_listener == null)
            return;

        SOLRADORElement e = scene.GetElementByName("skip_btn");
        SOLRADORElement e2 = scene.GetElementByName("next_btn");

        Debug.LogWarning("Click: " + x + ", " + y + "; e.spr.pos = " + e.spr.transform.position
            + " ;;;;; e.size: " + e.width + "x" + e.height
            + " ;;;; e.x = " + e.x + "; h-e.y = " + (Screen.height - e.y)
            + ", e2.x = " + e2.x);

        // Brings the click into the buttons' scale; a divider of 2 turns (400,100) into (200,50).
        if (MainGame.prefs.cam_size_divider != 0)
        {
            x /= MainGame.prefs.cam_size_divider;
            y /= MainGame.prefs.cam_size_divider;
        }

        // Hits between the skip button's x and the next button's x, and below the skip button
        // after flipping its y with `Screen.height - e.y`.
        if (x > e.x && x < e2.x)
            if (y < Screen.height - e.y)
                skip_listener.Call(new object[0]);
    }

    public override void Destroy()
    {
        DoDestroy();
        // Unlike `DoDestroy`, this also tells `WindowStacker` that the background closed.
        WindowStacker.OnClosedBackground();
        Debug.Log("Destroy, false");
        doing_animation = false;
    }

    public new static void Update()
    {
        if (me == null || scene == null)
            return;

        float l = GJCommon.GetTicksInSeconds();

        // The next button blinks after more than three seconds without `ResetTime`; with
        // `last_time` 10, it blinks at 13.5.
        bool show = l - me.last_time > 3;

        SOLRADORElement next_btn = scene.GetElementByName("next_btn");
        if (show)
            next_btn.blinking = true;
        else
            next_btn.SetBlinkingOff();
    }

    public override void ResetTime()
    {
        base.ResetTime();

        last_time = GJCommon.GetTicksInSeconds();

        if (scene == null)
            return;

        SOLRADORElement next_btn = scene.GetElementByName("next_btn");
        next_btn.blinking = false;
    }

    public override void DoDestroy()
    {
        base.DoDestroy();

        if (scene != null)
            SOLRADOREngine.RemoveScene(scene);
        // Gives the map and the other scenes their input back, undoing the changes made in `Show`.
        GJIsoMouseInput.map_clicks_enabled = map_enabled_before;

        Debug.Log("DoDestroy, false");
        doing_animation = false;
        SOLRADOREngine.SetAllOnscreenScenesInteraction(true);
    }
}
#endregion
