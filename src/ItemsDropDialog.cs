using System;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using ex2D;
using UnityEngine;
using ex2D.detail;
/// <summary>
/// Static modal dialog shown when storage is full. Show stores a take callback and a close
/// callback, hides the HUD and wires three buttons: the upgrade button opens the castle book and
/// closes with the zoom-out animation, the close button just closes that way, and the take-anyway
/// button closes at once and then runs the take callback. OnCloseDone undoes Show's state and
/// clears both callbacks.
/// </summary>
[Serializable]
public class GetOverStorageDlg
{
	[NonSerialized]
	private static  SOLRADORScene scene;
	[NonSerialized]
	public static  Boolean shown;
	[NonSerialized]
	private static  Boolean hud_was_visible;
	[NonSerialized]
	private static  ICallable on_close_function;
	[NonSerialized]
	private static  ICallable on_take_function;
	public GetOverStorageDlg()
	{
		return;
	}
	public static  void Show(ICallable take, ICallable f)
	{
		// A second Show while the dialog is up is ignored, and its callbacks are dropped.
		if(shown)
			return;
		if((object)GameShop.me != (object)null)
			GameShop.me.CloseShop();
		SOLRADOREngine.CheckModal();
		// OnCloseDone is handed over as the modal's close handler, so closing the modal from
		// outside also resets this dialog.
		SOLRADOREngine.SetModal(new CompilerGenerated.bx(OnCloseDone));
		on_close_function = f;
		on_take_function = take;
		shown = true;
		hud_was_visible = GameGUI.hud_visible;
		GameGUI.HideHUD();
		scene = SOLRADOREngine.DrawScene("delete_co_dlg",0.0f,(Single)0,(Single)1);
		scene.GetElementByName("saving_text").visible = false;
		scene.AddListener("button",new CompilerGenerated.bx(OnYes));
		scene.AddListener("button_no",new CompilerGenerated.bx(OnNo));
		// The close button still runs the close callback, because DoNothing calls it before
		// animating out.
		scene.AddListener("close",new CompilerGenerated.bx(DoNothing));
		scene.GetElementByName("header").SetText(GJL.L("STORAGE_FULL"));
		scene.GetElementByName("text").SetText(GJL.L("STORAGE_FULL_TXT"));
		scene.GetElementByName("txt_button").SetText(GJL.L("UPGR_CASTLE_BOT_BTN"));
		scene.GetElementByName("txt_button_no").SetText(GJL.L("TAKE_ANYWAY"));
		scene.GetElementByName("close").visible = true;
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN,GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
	}
	/// <summary>
	/// Runs at the end of the zoom-out animation, or directly from OnNo. It clears both callbacks,
	/// so a later button press cannot run them again.
	/// </summary>
	public static  void OnCloseDone()
	{
		Debug.Log("Close GetOverStorageDlg");
		shown = false;
		if((UnityEngine.Object)scene != (UnityEngine.Object)null)
		{
			SOLRADOREngine.RemoveScene(scene);
		}
		scene = (SOLRADORScene)null;
		SOLRADOREngine.UnsetModal();
		GJGameEngine.is_enabled = true;
		GameGUI.ShowHUD();
		on_close_function = null;
		on_take_function = null;
	}
	private static  void DoNothing()
	{
		// The close callback fires before the zoom-out starts, while the scene is still on screen.
		if((object)on_close_function != (object)null)
			on_close_function.Call(new  object[]{});
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT,GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME,new CompilerGenerated.bx(OnCloseDone));
	}
	private static  void OnYes()
	{
		OnStorageOverloadShowUpgrade();
		DoNothing();
	}
	private static  void OnNo()
	{
		// The take callback is copied first because OnCloseDone nulls the field. It runs after the
		// scene is removed and the modal is unset, with no zoom-out.
		ICallable func = on_take_function;
		OnCloseDone();
		if((object)func != (object)null)
			func.Call(new  object[]{});
	}
	private static  void OnStorageOverloadShowUpgrade()
	{
		new   CastleBook();
		// Names the element that CastleBook is told to point its tutorial arrow at.
		CastleBook.show_tutorial_arrow_after_open = "storage_up_button";
	}

}
[Serializable]
public partial class GiftItemsDialog:BigDialog
{
	[NonSerialized]
	private static  SOLRADORScene item_scene_prefab;
	[NonSerialized]
	public static  GiftItemsDialog me;
	[NonSerialized]
	public static  Boolean visible;
	/// <summary>
	/// items holds the main grid scenes; ditems holds extra scenes used for the columns just before
	/// and just after the grid; objs holds the gift data being paged through.
	/// </summary>
	private  System.Collections.Generic.List<SOLRADORScene> items;
	private  SOLRADORScenesGroup all_items;
	private  System.Collections.Generic.List<SOLRADORScene> ditems;
	/// <summary>
	/// Column offset in whole item widths; ScrollPane makes it negative when dragging right.
	/// </summary>
	private  Int32 xshift;
	private  Int32 minxshift;
	private  Vector2 mouse_down_pos;
	private  Boolean was_dragged;
	private  Boolean mouse_down;
	private  System.Collections.Generic.List<GiftData> objs;
	[NonSerialized]
	public static  Int32 ITEM_ROWS = 2;
	[NonSerialized]
	public static  Int32 ITEM_COLS = 4;
	[NonSerialized]
	public static  Int32 ITEMS_X_RECT_PADDING;
	[NonSerialized]
	public static  Int32 CUT_RECT_PADDING = 26;
	[NonSerialized]
	public static  Int32 ITEMS_X = 9;
	[NonSerialized]
	public static  Int32 ITEMS_Y = 30;
	private  Rect clip_rect;
	private  Single x0;
	private  Single y0;
	private  GJInertia xpos;
	private  Rect dlg_rect;
	private  Rect cat_rect;
	[NonSerialized]
	private static  Int32 last_x_pos;
	public static  void ShowGiftItemsDialog()
	{
		new   GiftItemsDialog();
	}
	private  void SwitchPage(Int32 xshift, Boolean redraw_anyway)
	{
		if(!redraw_anyway && xshift == this.xshift)
			return;
		GiftItemsDialog.last_x_pos = - xshift*InventoryDialog.ITEM_WIDTH;
		Debug.Log(RuntimeServices.op_Addition("SwitchPage ",xshift));
		// Example with ITEM_ROWS 2, 8 items, 4 ditems and xshift 1: pos_offset is 2, so items show
		// objs[2..9]. The even ditems (i1 0 and 2) get positions 10 and 11, the column after. The
		// odd ditems (i1 1 and 3) get 0 and 1, the column before.
		Int32 pos_offset = xshift * GiftItemsDialog.ITEM_ROWS;
		{
			
			for(int i = 0; i < items.Count + ditems.Count; ++i)
			{
				Int32 pos = i + pos_offset;
				SOLRADORScene item = i >= items.Count?ditems[i-items.Count]:items[i];
				Int32 i1 = i - items.Count;
				if(i >= items.Count)
				{
					pos = (Int32)((Single)(items.Count + Mathf.Floor((Single)(i1 / 2)) + pos_offset));
					if((i1 % 2) == 1)
						pos = (Int32)((Single)(pos_offset - GiftItemsDialog.ITEM_ROWS + Mathf.Floor((Single)(i1 / 2))));
				}
				// Slots past either end of objs are hidden, together with the GJSprite under their
				// icon.
				if(pos >= objs.Count || pos < 0)
				{
					item.visible = false;
					SOLRADORElement item_el =  (SOLRADORElement)item.GetElementByName("icon");
					GJSprite spr =  (GJSprite)((Component)item_el.spr).GetComponentInChildren(typeof(GJSprite));
					if((UnityEngine.Object)spr != (UnityEngine.Object)null)
						spr.SetVisible(false);
					continue;
				}
				item.visible = true;
				this.DrawGiftItem(objs[pos],item);
			}
		}
		// Stored only after redrawing, so the early-return check compares against the page
		// actually drawn.
		this.xshift = xshift;
	}
	private  void DrawGiftItem(GiftData d, SOLRADORScene scene)
	{
		scene.temp_id = d.id;
		GameItem item = MainGame.game_data.GetItem(d.item_id);
		// An empty custom name falls back to the catalogue item's name.
		String name = !(d.name == String.Empty)?GJL.L(d.name):GJL.L(item.name);
		scene.GetElementByName("txt_header").SetText(name);
		scene.SetGroupVisible("price",false);
		// Scenes are reused across pages, so the icon's plane is removed from the group's clipping
		// before SetItemIcon registers the new icon with it.
		all_items.exclipping.RemovePlane(scene.GetElementByName("icon").plane);
		SOLRADORElement el =  (SOLRADORElement)scene.GetElementByName("icon");
		el.SetItemIcon(item.icon,d.item_id,all_items.exclipping,true);
		scene.GetElementByName("txt_timer").SetText(GJL.L("SEND_GIFT"));
		scene.GetElementByName("txt_use").visible = true;
		scene.GetElementByName("txt_use").SetText(GJL.L("FREE"));
		scene.temp_id = d.id;
	}
	public static  void CloseGifts()
	{
		if((object)me != (object)null)
			me.Close();
	}
	public override  void Close()
	{
		base.Close();
	}
	private  void ScrollPane(Int32 xx)
	{
		int xshift = 0;
		// Reduces the drag offset into (-ITEM_WIDTH, ITEM_WIDTH), counting whole columns with
		// opposite sign. With a width of 100, xx 250 becomes 50 and xshift -2.
		while(xx >= InventoryDialog.ITEM_WIDTH)
		{
			xx -= InventoryDialog.ITEM_WIDTH;
			--xshift;
		}
		while(xx <= - InventoryDialog.ITEM_WIDTH)
		{
			xx += InventoryDialog.ITEM_WIDTH;
			++xshift;
		}
		if(xshift != this.xshift)
			this.SwitchPage(xshift,false);
		// left2 is the x just past the last main column (for 8 items, 4 columns: x0 + 4 widths).
		// The even ditems sit at left2 plus the leftover offset.
		Int32 left2 = (Int32)(Mathf.Floor((Single)(items.Count / GiftItemsDialog.ITEM_ROWS)) * InventoryDialog.ITEM_WIDTH + this.x0);
		Int32 left1 = left2 +xx;
		Int32 i = 0;
		while(i < items.Count + ditems.Count)
		{
			SOLRADORScene item = i >= items.Count?ditems[i-items.Count]:items[i];
			Int32 a_ = (Int32)Mathf.Floor((Single)(i / GiftItemsDialog.ITEM_ROWS));
			if(i >= items.Count)
				item.x = (i-items.Count) % 2 == 1?-InventoryDialog.ITEM_WIDTH+this.x0+xx:left1;
			else
				item.x = InventoryDialog.ITEM_WIDTH * a_ + this.x0 + xx;
			// Anything at or past left2 is pushed 1000 further right. The trailing column
			// therefore only stays in place when the leftover offset is negative.
			if(item.x >= left2)
				item.x = item.x + 1000;
			++i;
		}
	}
	protected override  void ShowDone()
	{
		base.ShowDone();
	}
	public virtual  void OnMouseMove(Single x, Single y)
	{
		Vector2 pos = new  Vector2(x,y);
		Vector2 drag_delta = pos - mouse_down_pos;
		if(mouse_down)
		{
			// Movement under MOVE_TRESHOLD is treated as a click and does not scroll.
			if(drag_delta.magnitude >= GJMouseInput.MOVE_TRESHOLD)
				was_dragged = true;
			if(was_dragged == false)
				return;
			this.ScrollPane( (Int32)drag_delta.x);
			// Keeps the inertia in step with the finger so a release continues from here.
			xpos.pos = drag_delta.x;
		}
	}
	public virtual  void OnMouseUp()
	{
		mouse_down = false;
		was_dragged = false;
		xpos.MouseUp();
	}
	public virtual  void OnMouseDown()
	{
		Vector2 pos = SOLRADOREngine.MousePos();
		if(dlg_rect.Contains(pos))
		{
			mouse_down = true;
			was_dragged = false;
			// Subtracting the current inertia offset makes drag_delta.x continue from the present
			// scroll position rather than jump back to zero.
			mouse_down_pos = new  Vector2(Input.mousePosition.x - xpos.pos,Input.mousePosition.y);
		}
	}
	protected override  void CloseDone()
	{
		base.CloseDone();
		visible = false;
		// The tutorial arrow sprite is taken out of the group's clipping before the group is
		// destroyed.
		all_items.RemoveSpriteFromClipping(GameGUI.tutorial_arrow_spr);
		all_items.Destroy();
		GameGUI.inv = null;
	}
	public static  void Update()
	{
		if(!visible || (object)me == (object)null || me.closing_window)
			return;
		// Inertia only drives scrolling while no button is held; during a drag OnMouseMove scrolls
		// instead.
		if(!me.mouse_down)
		{
			if(me.xpos.Update())
				me.ScrollPane((Int32)me.xpos.pos);
		}
	}

}
