using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The orders window of a production building (scene "orders", one "co_order_item" tile per
/// order of the building, ITEM_ROWS x ITEM_COLS on a page, scrolled sideways): a tile shows what
/// the order costs and gives, and its "button_order" pays and starts it. Orders still locked for
/// the building's upgrade or the player show their lock and, on a tap of the tile's "lock_btn",
/// the reason. "btn_left"/"btn_right" scroll by a page. "btn_improve" upgrades the building.
/// </summary>
public partial class OrdersWindow
{
	public OrdersWindow(COProduct co)
	{
		me = this;
		this.co = co;
		items = new List<SOLRADORScene>();
		ditems = new List<SOLRADORScene>();
		xpos = new GJInertia(2);
		xshift = 0;

		DrawScene("orders", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		if (co_order_item == null)
			co_order_item = SOLRADOREngine.GetSceneByName("co_order_item");

		SOLRADORElement back = scene.GetElementByName("back");
		x0 = back.x + ITEMS_X;
		y0 = back.y + ITEMS_Y;
		dlg_rect = new Rect(back.x, back.y + ITEMS_Y, back.width, ITEM_ROWS * ITEM_HEIGHT);

		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		scene.AddListener("btn_left", new CallableAction(OnPageLeft));
		scene.AddListener("btn_right", new CallableAction(OnPageRight));
		bool can_up = co.CanUpgrade();
		scene.GetElementByName("btn_improve").visible = can_up;
		scene.GetElementByName("txt_improve").visible = can_up;
		if (can_up)
		{
			scene.GetElementByName("txt_improve").SetText(GJL.L("IMPROVE"));
			scene.AddListener("btn_improve", new CallableAction(OnImprove));
		}

		objs = new List<CityObjectOrder>();
		if (co.data.product_order_list != null)
			objs.AddRange(co.data.product_order_list);

		for (int i = 0; i < ITEM_ROWS * ITEM_COLS; i++)
			items.Add(SetItem(false, i / ITEM_ROWS, i % ITEM_ROWS));
		if (objs.Count > ITEM_ROWS * ITEM_COLS)
			for (int i = 0; i < 2 * ITEM_ROWS; i++)
				ditems.Add(SetDItem(false, i));

		all_items = new SOLRADORScenesGroup();
		foreach (SOLRADORScene s in items)
			all_items.Add(s);
		foreach (SOLRADORScene s in ditems)
			all_items.Add(s);
		dlg_clip_rect = new Rect(back.go.transform.position.x + ITEMS_CLIP_DX - ITEMS_CLIP_PADDING_X, back.go.transform.position.y - ITEMS_Y,
			ITEM_COLS * ITEM_WIDTH + 2 * ITEMS_CLIP_PADDING_X, ITEM_ROWS * ITEM_HEIGHT);
		all_items.SetClipRect(dlg_clip_rect);

		int columns = (objs.Count + ITEM_ROWS - 1) / ITEM_ROWS;
		xpos.SetQuant(ITEM_WIDTH, 6);
		xpos.SetRangeAndPos(-Mathf.Max(0, columns - ITEM_COLS) * ITEM_WIDTH, 0, 0);

		SwitchPage(0, true);
		StartAppearAnimation();
		visible = true;
	}

	/// <summary>
	/// Fills the tiles for the page that starts xshift columns in; the spare tiles take the
	/// columns just outside it.
	/// </summary>
	private void SwitchPage(int xshift, bool redraw_anyway)
	{
		if (!redraw_anyway && xshift == this.xshift)
			return;
		int pos_offset = xshift * ITEM_ROWS;
		for (int i = 0; i < items.Count + ditems.Count; i++)
		{
			int pos = i + pos_offset;
			SOLRADORScene item = i >= items.Count ? ditems[i - items.Count] : items[i];
			if (i >= items.Count)
			{
				int i1 = i - items.Count;
				pos = items.Count + i1 / 2 + pos_offset;
				if (i1 % 2 == 1)
					pos = pos_offset - ITEM_ROWS + i1 / 2;
			}
			if (pos < 0 || pos >= objs.Count)
			{
				item.visible = false;
				continue;
			}
			item.visible = true;
			CityObjectOrder order = objs[pos];
			bool locked = order.upgrade > co.cur_upgrade || (order.unlock_craft != null && order.unlock_craft.IsLocked(MainGame.player));
			UnlockData ud = order.unlock_craft;
			FillOrder(item, order, locked, ud);
			int n = pos;
			item.AddListener("button_order", new CallableAction(delegate { OnOrderStart(order); }));
			if (locked && ud != null)
				item.AddListener("lock_btn", new CallableAction(delegate { ShowLockHint(n, ud); }));
		}
		this.xshift = xshift;
	}

	/// <summary>
	/// icon_chance lists the icons of the order's random extras ("icon" or "icon:chance", comma
	/// separated); the first is shown, and tapping it tells about the random drop.
	/// </summary>
	private void SetRandomItemIcons(SOLRADORScene item, string icon_chance)
	{
		string icon = MarketDialog.FirstIcon(icon_chance);
		item.GetElementByName("rnd_icon").visible = icon != string.Empty;
		if (icon == string.Empty)
			return;
		if (all_items != null && all_items.exclipping != null)
			all_items.RemoveSpriteFromClipping(item.GetElementByName("rnd_icon").spr);
		item.GetElementByName("rnd_icon").SetSprite(icon);
		if (all_items != null && all_items.exclipping != null)
			all_items.AddSpriteToClipping(item.GetElementByName("rnd_icon").spr);
		item.AddListener("rnd_icon", new CallableAction(delegate { OnRandomItemClick(icon); }));
	}
}
