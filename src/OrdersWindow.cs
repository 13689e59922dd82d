/*
 * Shows a paged, horizontally scrollable grid of order cards for one producing object, two rows by
 * two columns at a time, built by cloning a card template scene and filling each card from an
 * order. A single open instance is kept in me; the static Update and static helpers act on it and
 * do nothing once CloseDone clears it. Mouse drags and page kicks feed the xpos inertia value, and
 * ScrollPane turns that offset into whole-column page switches plus a pixel offset for every card,
 * with extra cards parked just outside the visible columns. Starting an order or upgrading hands
 * the choice to co and closes, unless order-only mode blocks closing.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public partial class OrdersWindow : BigDialog {

public static bool visible = false;
/// <summary>
/// Cards of the visible grid; ScrollPane places card i in column i/ITEM_ROWS.
/// </summary>
protected List<SOLRADORScene> items;
protected List<CityObjectOrder> ordersTemp;
private static SOLRADORScene co_order_item;
private COProduct co;
public static OrdersWindow me = null;
/// <summary>
/// Id of the order the window is held on; -1 means none, and any other value makes Close return
/// without closing.
/// </summary>
private int order_only = -1;
private static List<CityObjectOrder> objs;
private bool was_dragged;
private Vector2 mouse_down_pos;
private bool mouse_down;
/// <summary>
/// Horizontal scroll offset with inertia; its pos is the pixel offset ScrollPane works from.
/// </summary>
private GJInertia xpos;
private int xshift;
private int minxshift;
/// <summary>
/// Extra cards placed outside the visible columns: even indices to the right, odd ones to the left.
/// </summary>
private List<SOLRADORScene> ditems;
private float x0;
private float y0;
private bool scene_info_visible;
public SOLRADORScene scene_info;
private int page;
private int firs_lock;

private static SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();

/// <summary>
/// Two rows by two columns gives four visible cards, which is why ScrollPane does nothing for four
/// or fewer orders.
/// </summary>
private static int ITEM_ROWS = 2,ITEM_COLS = 2;

public static int ITEM_WIDTH = 295;
public static int ITEM_HEIGHT = 244;
public static int ITEMS_X = 22;
public static int ITEMS_Y = 92;
public static int ITEMS_CLIP_PADDING_X = 15;
public static int ITEMS_CLIP_DX = 5;


private void HideIcon (SOLRADORScene item) { // because we have to reattach to clipping for it to appear rendered
        SOLRADORElement spr1 = item.GetElementByName("icon_order");
        SOLRADORElement spr2 = item.GetElementByName("icon_improve");

        if(all_items.exclipping != null) {
            all_items.RemoveSpriteFromClipping(spr1.spr);
            all_items.RemoveSpriteFromClipping(spr2.spr);
        }

        spr1.SetSprite("coi_400");
        spr2.SetSprite("coi_400");

        if(all_items.exclipping != null) {
            all_items.AddSpriteToClipping(spr1.spr);
            all_items.AddSpriteToClipping(spr2.spr);
        }

        tk2dSprite cld = spr1.spr.gameObject.GetComponentInChildren(typeof(tk2dSprite)) as tk2dSprite;
        if (cld) cld.gameObject.GetComponent<Renderer>().enabled = false;
        tk2dSprite cld2 = spr2.spr.gameObject.GetComponentInChildren(typeof(tk2dSprite)) as tk2dSprite;
        if (cld2) cld2.gameObject.GetComponent<Renderer>().enabled = false;
}

// -------------------

private void OnPageRight() {
    // ITEM_WIDTH/8 is integer division, so with 295 the kick is -36 pixels; a negative offset
    // moves toward later columns, as ScrollPane raises the column shift for negative offsets.
    xpos.Kick((float)(- ITEM_WIDTH/8));
}

// -------------------

private void OnPageLeft() {
    xpos.Kick((float)(ITEM_WIDTH/8));
}

// -------------------------

public virtual void OnMouseMove(float x, float y) {
        // Dragging is ignored while scene info is shown.
        if(scene_info_visible) return;
    Vector2 mouse_pos = new Vector2(x,y);
    Vector2 dv = mouse_pos-mouse_down_pos;

    if (mouse_down && (!MainGame.player.tutorial_active)) {

        // A press becomes a drag only after moving MOVE_TRESHOLD from its start, so small jitter
        // leaves the pane still.
        if(dv.magnitude>=GJMouseInput.MOVE_TRESHOLD) was_dragged = true;

        if (!was_dragged) return;


        // OnMouseDown already subtracted the previous scroll offset from mouse_down_pos, so dv.x
        // is the new absolute offset rather than this drag's distance; storing it in xpos lets
        // inertia continue from there.
        ScrollPane((int)dv.x);
        xpos.pos = dv.x;        
    }

}

// ---------------------

public virtual void OnMouseDown() {
    Vector2 m = SOLRADOREngine.MousePos();

        if (dlg_rect.Contains(m)) {
            mouse_down = true;
            was_dragged = false;
            // Subtracting xpos.pos makes a new drag resume from the current offset instead of
            // snapping back to zero.
            mouse_down_pos = new Vector2(Input.mousePosition.x-xpos.pos,Input.mousePosition.y);
        }

}

// ----------------------

public static void Update() {
    if (!visible || me == null) return;

    // Inertia drives the pane only while the mouse is up; during a drag OnMouseMove positions it
    // directly.
    if ((!me.mouse_down) && me.xpos.Update()) {
        me.ScrollPane((int)me.xpos.pos);
    }

}


// ---------------------

public virtual void OnMouseUp() {
    mouse_down = false;
    was_dragged = false;
    xpos.MouseUp();
}

// ----------------------
private Rect dlg_rect,dlg_clip_rect;

/// <summary>
/// Converts a pixel offset into a whole-column shift plus a remainder under one column, then
/// repositions every card. With 295-wide columns, xx = -700 becomes shift 2 and remainder -110.
/// </summary>
private void ScrollPane(int xx) {

if (objs.Count<=4) return;
		// Shadows the field; comparing with this.xshift below decides whether the page changed.
		int xshift = 0;

while (xx>=ITEM_WIDTH) {
xx-=ITEM_WIDTH;
xshift--;
}

while (xx<=-ITEM_WIDTH) {
xx+=ITEM_WIDTH;
xshift++;
}

if (xshift!=this.xshift) SwitchPage(xshift, false);



// x of the column just right of the visible cards; items.Count/ITEM_ROWS divides in integers
// before Floor. With four cards, x0 = 100 and xx = -110 this is 2*295+100-110 = 580.
int delta = (int)(Mathf.Floor((float)(items.Count/ITEM_ROWS))*ITEM_WIDTH+x0+xx);

for (int i = 0; i<items.Count+ditems.Count; i++) {
    SOLRADORScene it = (i>=items.Count)?ditems[i-items.Count]:items[i];
    int r = (int)Mathf.Floor((float)(i/ITEM_ROWS));
    // Visible card i goes to column i/2 plus the offset (card 3 above: 295+100-110 = 285); extra
    // cards go to delta if even and one column left of the first visible column if odd. y is kept.
    int x1 = (i>=items.Count)?(int)(((i-items.Count)%2!=1)?delta:(-ITEM_WIDTH+x0+xx)):(int)(ITEM_WIDTH*r+x0+xx);
    it.FastMoveTo(x1,it.draw_offset_y);
}

}

protected override void ShowDone() {
    base.ShowDone();
    GameScriptEngine.TextIDEvent("orders");
}

// ---------------

private SOLRADORScene SetItem(bool improve, int x, int y) {

// Clones the card template into the dialog scene at grid cell (x, y), measured from the back
// element plus ITEMS_X/ITEMS_Y; cell (1,1) sits 317 and 244+92 = 336 pixels from back's corner.
SOLRADORScene scl = null; 

int x0 = (int)(scene.GetElementByName("back").x+ITEMS_X);
int y0 = (int)(scene.GetElementByName("back").y+ITEMS_Y);


{

scl = co_order_item.Clone();
scene.LinkScene(scl); 
SOLRADOREngine.DrawScene(scl,ITEM_WIDTH*x+x0, ITEM_HEIGHT*y+y0,0.5f);
scl.CopyIndexCacheToPrefabScene(co_order_item);

}
		
return scl;
}

// --------------------

private SOLRADORScene SetDItem(bool isUpgrade, int i) {

// Clones the template for extra card i; placement uses the fields this.x0 and this.y0, not the
// like-named locals below.
SOLRADORScene scl = null; 

int x0 = (int)(scene.GetElementByName("back").x+ITEMS_X);
int y0 = (int)(scene.GetElementByName("back").y+ITEMS_Y);

scl = co_order_item.Clone();
scene.LinkScene(scl);

// As in SwitchPage and ScrollPane, even extra items go to the right of the visible columns and odd
// ones to the left, two to a row, one z step behind the dialog.
if (i%2!=1) SOLRADOREngine.DrawScene(scl,ITEM_WIDTH*ITEM_COLS+this.x0, this.y0+ITEM_HEIGHT*(i/2),scene.scene_z_offset-1); else SOLRADOREngine.DrawScene(scl,-ITEM_WIDTH+this.x0, this.y0+ITEM_HEIGHT*(i/2),scene.scene_z_offset-1);

scl.CopyIndexCacheToPrefabScene(co_order_item);

return scl;
}

public virtual void ShowLockHint(int n, object o) {
    // Picks the hint from the last lock case type: castle level gets a bubble whose button opens
    // the castle upgrade, player level a bubble with the needed amount, type 0 points the tutorial
    // arrow at "order_"+n; other types show nothing.
    UnlockData ud = o as UnlockData;
int type = ud.last_lock_case.type;
if (type==LockDesc.T_CASTLE_LVL) new SideFairyBubble(GJL.L("ORDER_LOCK_HINT_TXT"),string.Empty,GJL.L("FAIRY_BTN_CASTLE_UP"), new CallableAction(this.ShowCastle), false); else if (type==LockDesc.T_LVL) new SideFairyBubble(GJL.L("ORDER_LOCK_LVL_HINT_TXT",ud.last_lock_case.need_amount),string.Empty,GJL.L("OK"), null, false); else if (type==0) GameGUI.ShowTutorialArrowGUI(("order_"+n));
}

// --------------

public virtual void ShowCastle() {
    // Closes any open bubble, including a lock hint that offered this button, before opening the
    // castle upgrade.
    SideFairyBubble.CloseAny();
    CastleBook.OpenCastleUpgradeQuest();
}

// -----------
private void OnRandomItemClick(string random_items) {
    new SideFairyBubble(GJL.L("RANDON_DROP_DESC"),random_items,GJL.L("OK"),null,true);
}
// -------------------------

public virtual void FillOrder(SOLRADORScene item, CityObjectOrder order, bool locked, UnlockData u_data) {

        // Fills one card from order: lock overlay, income, up to four price slots, name, icon,
        // time and random-drop icons.
        List<GameResDescription> ord_res = order.order_income.GetResourcesDescription();
        List<GameResDescription> nd_res = order.order_cost.GetResourcesDescription();


	 // locked stuff
	 SOLRADORElement lock_obj = item.GetElementByName("lock_obj_txt");
	 SOLRADORElement lock_txt2 = item.GetElementByName("lock_txt");
	 // Back, tape and both lock texts show exactly when locked; the order button below copies
	 // tape's visibility, so a locked card has no start button.
	 lock_txt2.visible = item.GetElementByName("back_2").visible = item.GetElementByName("tape").visible = lock_obj.visible = locked;
	 
	 // Set dialog to order
     item.SetGroupVisible("order_group",true);
	 item.SetGroupVisible("improve_group",false);

		// filling order
		if (ord_res.Count>0) {
		
		    // An income_value longer than one character replaces the icon and amount with
		    // localized text; otherwise the first income resource's amount and shop icon are
		    // shown.
		    if (order!=null && order.income_value!=null && order.income_value.Length>1) {
		    item.GetElementByName("income_val").visible = true;
		    item.GetElementByName("txt_income2").visible = false;
		    item.GetElementByName("icon_income").visible = false;
		    item.GetElementByName("income_val").SetText(GJL.L(order.income_value));
		    } else {
		    item.GetElementByName("income_val").visible = false;
		    item.GetElementByName("icon_income").visible = true;
		item.GetElementByName("txt_income2").SetText(""+ord_res[0].need_amount);
		SOLRADORElement ii = item.GetElementByName("icon_income");
if (all_items.exclipping!=null) {
all_items.RemoveSpriteFromClipping(ii.spr);
}
		
		ii.SetSprite(ord_res[0].GetShopIconName());

if (all_items.exclipping!=null) {
all_items.AddSpriteToClipping(ii.spr);
}
}

if (order!=null && order.income_name!=null && order.income_name.Length>1) {
    item.GetElementByName("txt_income").SetText(GJL.L(order.income_name));
    } else {
item.GetElementByName("txt_income").SetText(GJL.L("INCOME"));
}
		} else {

// With no income resources the amount and icon are cleared and only a text income_value, if any,
// is shown.
item.GetElementByName("txt_income2").SetText("");
item.GetElementByName("income_val").visible = false;
item.GetElementByName("icon_income").visible = false;

		    if (order!=null && order.income_value!=null && order.income_value.Length>1) {
		    item.GetElementByName("income_val").visible = true;
		    item.GetElementByName("income_val").SetText(GJL.L(order.income_value));
}


if (order!=null && order.income_name!=null && order.income_name.Length>1) {
    item.GetElementByName("txt_income").SetText(GJL.L(order.income_name));
}

		}

        item.GetElementByName("txt_price").SetText(GJL.L("PRICE"));

        List<SOLRADORElement> sprs = new List<SOLRADORElement>();


// Price icons 1 to 4 are taken out of clipping while DrawNeedOnSmallIconDialog changes them, then
// put back.
for (int i = 1;i<5;i++) {
  SOLRADORElement gg = item.GetElementByName("price_i_"+i);
  sprs.Add(gg);
                if(all_items.exclipping != null) {
                    all_items.RemoveSpriteFromClipping(gg.spr);
                }
}

        int max_r = order.order_cost.DrawNeedOnSmallIconDialog(item,"price_",false);

for (int i = 0;i<4;i++) {
    if(all_items.exclipping != null) {
        all_items.AddSpriteToClipping(sprs[i].spr);
    }
}
// Slots from max_r to 4 are hidden; max_r = 3 hides slots 3 and 4.
while (max_r<5) {
    SOLRADORElement ii = item.GetElementByName("price_i_"+max_r), tt = item.GetElementByName("price_txt_"+max_r);
    tt.visible = false;
    ii.visible = false;
    max_r++;
}


SOLRADORElement sdf = item.GetElementByName("txt_button_order");
SOLRADORElement fbn = item.GetElementByName("button_order");

fbn.visible = sdf.visible = !item.GetElementByName("tape").visible;
item.GetElementByName("txt_name").SetText(GJL.L(order.name));
// temp_id lets ShowTutorialArrowAtOrderID find this card by order id.
item.temp_id = order.id;

SOLRADORElement ddd = item.GetElementByName("icon_order");

if (all_items.exclipping!=null) {
all_items.RemoveSpriteFromClipping(ddd.spr);
}

ddd.SetSprite(order.icon_tid, SOLRADOREngine.atlas_dict);

if (all_items.exclipping!=null) {
all_items.AddSpriteToClipping(ddd.spr);
}

// Runs after the earlier income branch and sets txt_income again: any non-empty income_name is
// used, otherwise "INCOME".
if (order.income_name!=string.Empty) {
item.GetElementByName("txt_income").SetText(GJL.L(order.income_name));
} else {
item.GetElementByName("txt_income").SetText(GJL.L("INCOME"));
}

item.GetElementByName("txt_button_order").SetText(GJL.L("START_ORDER"));
item.GetElementByName("txt_clock_order").SetText(GameGUI.FormatTime(order.order_time));

		
		
SetRandomItemIcons(item, order.icon_chance);

// Lock texts come from the unlock data's last lock case, or are blanked when none was passed.
if (locked) {
if (u_data != null) {
item.GetElementByName("lock_obj_txt").SetText(u_data.last_lock_case.lock_obj_text);
item.GetElementByName("lock_txt").SetText(u_data.last_lock_case.lock_text);
} else {
item.GetElementByName("lock_obj_txt").SetText(string.Empty);
item.GetElementByName("lock_txt").SetText(string.Empty);
}
}

item.UpdatePosition();
}
		

private void OnImprove() {
    co.Upgrade();
    Close();
}

private void OnOrderStart(object o) {
        CityObjectOrder order = o as CityObjectOrder;
		co.ChooseOrderToProduct(order);
		co.particle_fx_enabled = true;
		// Cleared before Close, which returns early while order_only is set; the close button is
		// re-enabled as well.
		order_only = -1;
		GameGUI.close_enabled = true;
		Close();
		Sound.Play(Sound.SND_START_ORDER);
}


/// <summary>
/// Does nothing when no window is open; otherwise Close ignores requests until an order starts.
/// </summary>
public static void SetOrderOnlyMode(int id) {
	if (me == null) return;
	me.order_only = id;
}

public override void Close() {

if (order_only!=-1) return;
                    firs_lock = 0;

    GameGUI.HideTutorialArrowGUI("close");
    GameGUI.HideTutorialArrowGUI("order");
    GameGUI.HideTutorialArrowGUI("ordern");    


    dialog_shown = true;
    closing_window = false;

    // Extra cards are removed here; then the tutorial arrow is taken out of the clipping group
    // before that group is destroyed.
    foreach(SOLRADORScene s in CollectionViews.GetArray(ditems)) {SOLRADOREngine.RemoveScene(s);}

all_items.RemoveSpriteFromClipping(GameGUI.tutorial_arrow_spr);
all_items.Destroy();

    base.Close();

}


// -------------------

public static void ShowTutorialArrowAtOrderID(int id) {
    // Puts the tutorial arrow at the start button of the first visible card whose temp_id matches,
    // half a button width right and 4*retina_factor down; extra cards are not searched.
    if (OrdersWindow.me == null || GameGUI.tutorial_arrow_spr == null) return;

    foreach(SOLRADORScene it in CollectionViews.GetArray(OrdersWindow.me.items))
    {
        if (it.temp_id==id) {
            GameGUI.tutorial_arrow_spr.GetComponent<Renderer>().enabled = true;
            exSprite g = it.GetElementByName("button_order").spr;
  GameGUI.tutorial_arrow_spr.transform.position = g.transform.position + new Vector3( g.width/2, -4*GlobalPrefs.retina_factor, 0);

  BlackHole.OnTutorialArrowShown();
            break;
        }
    }
    
}

 protected override   void CloseDone() {
     // Clearing visible and me afterwards turns the static Update, SetOrderOnlyMode and
     // ShowTutorialArrowAtOrderID into no-ops.
     GameGUI.scene_main.SetSingleInteractionMode (string.Empty);
 base.CloseDone();
    visible = false;
    me = null;
                        GameScriptEngine.TextIDEvent("orders_close");

}

}
