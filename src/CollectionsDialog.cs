/*
 * Shows a scrolling list of item collections: one cloned "collection_obj" scene per collection,
 * stacked ITEMS_INTERVAL apart under the "back" element and clipped to a window about two rows
 * tall. The static me allows only one dialog at a time. Dragging moves the pane directly once it
 * passes the move threshold; when not dragging, the static Update steps a GJInertia set to a step
 * of ITEMS_INTERVAL and applies its position. Closing destroys the item scenes and clears me in
 * CloseDone and raises a script event; ShowDone raises another and may show a tutorial arrow.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;

[Serializable]
public partial class CollectionsDialog : BigDialog
{
	public static CollectionsDialog me;
			
	public  static int ITEMS_X	= -30;
	public  static int ITEMS_Y	= 5;
	public  static int ITEMS_INTERVAL = 164;
	SOLRADORElement back;
	public static bool visible;
	
	/// <summary>
	/// Index in the tutorial arrow name "collectionarrow_N"; -1 means no arrow, and any other value
	/// turns off drag scrolling.
	/// </summary>
	public static int qfind_arrow_at_collection = -1;
	
	List<SOLRADORScene> items = new List<SOLRADORScene>();
	static SOLRADORScene item_prefab;
	
	Rect items_area;
	Rect click_area;
	
	SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();
	/// <summary>
	/// Returns the row to scroll to: the index of collection_id, 0 when it isn't found, and one
	/// less when it is the last of several, so two rows stay in view. Example: five collections
	/// with the target at index 4 give 3.
	/// </summary>
	public virtual int RedrawItems(int collection_id)
	{
		Debug.Log("Collction dialog RedrawItems "+collection_id);
		items.Clear();
		int i=0;
		int y =0;
		foreach(ItemsCollection c in CollectionViews.GetArray<ItemsCollection>(MainGame.game_data.collections))
		{
			DrawItemToPos(i,c);
			if(c.id == collection_id) y = i;
			
			i++;
		}
		if(y!=0 && y == i-1) y--;
		return y;
	}
	public virtual Vector2 GetTutorialItemPos(int id)
	{
		foreach(SOLRADORScene s in CollectionViews.GetArray<SOLRADORScene>(items))
		{
			// The item's "icon5" sprite position shifted by (80, -40) times the retina factor;
			// Vector2.zero when no item has that id.
			if(s.temp_id == id) return s.GetElementByName("icon5").spr.transform.position+new Vector3(80,-40)*GlobalPrefs.retina_factor;
		}
		return Vector2.zero;
	}
	public virtual void DrawItemToPos(int n, ItemsCollection p)
	{
		SOLRADORScene s = item_prefab.Clone();
		items.Insert(n,s);
		// With the default constants row n starts at back.y + 5 + n*164, so row 2 sits at back.y +
		// 333.
		SOLRADORScene os = SOLRADOREngine.DrawScene(s,back.x+ITEMS_X,back.y+ITEMS_Y+n*ITEMS_INTERVAL,0.5f);
		
		os.temp_id = p.id;
		scene.LinkScene(s);
		FillItem(n,p);
		all_items.Add(s);
	}
	
	void Pick(int colection_n, object obj)
	{
		ItemsCollection ic = obj as ItemsCollection;
		Debug.Log("Pick");
		
		// The reward name popup appears near the mouse only when all ingredients are available,
		// but Exchange runs either way and the row is refilled afterwards.
		if(ic.all_ingr_available)
		{
			PopupText popup = PopupText.DrawPopUp(GJL.L(ic.rew_name), Input.mousePosition.x-GJScreenCore.width/2,
				Input.mousePosition.y-GJScreenCore.height/2+45*GlobalPrefs.retina_factor, true);
			popup.z = -90;
		}
		ic.Exchange();
		
		FillItem(colection_n, ic);
	}
	void BuyIngr(int n, object o)
	{
		Debug.Log("BuyIngr"+n);
		GameRes g = o as GameRes;
		MainGame.player.AddRes(g);
		// n is used both as the row and as the collection index, so the two must match.
		FillItem(n, MainGame.game_data.collections[n]);
		
	}
	public CollectionsDialog(int collection_id) 
	{
		// A second construction while a dialog is open returns here, leaving that object without a
		// scene.
		if(me != null) return;
		me=this;
		
		DrawScene("collection",false);
		back = scene.GetElementByName("back");
		
		if(item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("collection_obj");	//to preload
		
		// Clicks count only below the top ITEMS_Y band of the back element.
		click_area = new Rect(back.x,back.y+ITEMS_Y,back.width,back.height - ITEMS_Y);

		
		scene.GetElementByName("header").SetText(GJL.L("COLLECTIONS_HDR"));
		int y = RedrawItems(collection_id);
		
		all_items.SetClipRect(new Rect(0,0,1,1));
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));
		this.ScrollPane(ITEMS_INTERVAL*y);
		
		StartAppearAnimation();
		visible = true;
		
		pos.SetQuant(ITEMS_INTERVAL, 6);
		// Scroll range runs from 0 to (count-2)*164, so the last stop shows the final two rows;
		// five collections give a maximum of 492.
		pos.SetRangeAndPos(0, (MainGame.game_data.collections.Count-2)*ITEMS_INTERVAL, ITEMS_INTERVAL*y);
		
	}
	
	bool was_dragged=false;
	bool mouse_down;
	bool mouse_down_items;
	Vector2 mouse_down_pos;
	bool closing;
	public virtual void OnMouseDown()
	{
		if(closing) return;
		if(qfind_arrow_at_collection != -1) return;	//using arrow no dragging
		
		
		Vector2 pos = SOLRADOREngine.MousePos();
		if(click_area.Contains(pos))
		{
			mouse_down = mouse_down_items = true;
			// The current scroll is subtracted so that in OnMouseMove delta.y is the new absolute
			// scroll position.
			mouse_down_pos = new Vector2(Input.mousePosition.x,Input.mousePosition.y-this.pos.pos);
		}
	}
	public virtual void OnMouseUp()
	{
		mouse_down_items = mouse_down = false;
		was_dragged = false;
		pos.MouseUp();
	}
	
	GJInertia pos= new GJInertia(2);
	public virtual void OnMouseMove(float x,float y)
	{
		if(closing) return;
		
		Vector2 cur_pos = new Vector2(x,y);
		
		Vector2 delta = cur_pos-mouse_down_pos;
		if(mouse_down_items)
		{
			// Movement below the threshold scrolls nothing, so a tap on a row isn't taken for a
			// drag.
			if(delta.magnitude >= GJMouseInput.MOVE_TRESHOLD)
				was_dragged = true;
			if(!was_dragged) return;
			
			this.ScrollPane((int)delta.y);
			this.pos.pos = delta.y;
		}
			
	}
	
	public static void Update()
	{
		if(!visible || me == null) return;
		// The inertia moves the pane only while the items aren't held.
		if(!me.mouse_down_items)
		if(me.pos.Update())
		{
			me.ScrollPane((int)me.pos.pos);
		}
	}
	
	
	void OnWindowMoved()
	{
		// The clip rect spans the full screen width, starts at back's y minus ITEMS_Y and is two
		// rows plus 40 scaled pixels tall; it is rebuilt whenever the window moves.
		items_area = new Rect(-GlobalPrefs.screen_width/2,back.go.transform.position.y-ITEMS_Y,
			GlobalPrefs.screen_width,2*ITEMS_INTERVAL+40*GlobalPrefs.retina_factor);
		all_items.ChangeClipRect(items_area);
	}
	
	void ScrollPane(int yy)
	{		
		int n=0;
		foreach(SOLRADORScene s in CollectionViews.GetArray<SOLRADORScene>(items))
		{
			// Every row is shifted up by yy, so yy = 164 puts row 1 where row 0 sat.
			s.draw_offset_y = (int)(back.y+ITEMS_Y-yy+n*ITEMS_INTERVAL);
			n++;
			s.UpdatePosition();
		}
		scene.UpdatePosition();
	}
	
	public virtual void  DoClose ()
	{
		Close();				
	}
	public override void Close()
	{
		closing = true;
		base.Close();
		visible = false;
		GameGUI.HideAllTutorialArrows();
	}
	/// <summary>
	/// Same as Close except that tutorial arrows stay on screen.
	/// </summary>
	public virtual void CloseKeepArrow()
	{
		closing = true;
		base.Close();
		visible = false;
		
	}
	protected override void CloseDone()
	{
		base.CloseDone();
		// me is cleared only here, so a new dialog can't open until the closing animation has
		// finished.
		me = null;
		visible = false;
		
		all_items.Destroy();
		GameScriptEngine.TextIDEvent("collectionclose");
		
	}
	protected override void ShowDone()
	{
		GameScriptEngine.TextIDEvent("collectionwindow");
		base.ShowDone();
		// The arrow is shown only after the appear animation has ended.
		if(qfind_arrow_at_collection != -1) GameGUI.ShowTutorialArrowGUI("collectionarrow_"+qfind_arrow_at_collection);
	}
}
