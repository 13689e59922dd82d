using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gift picker (scene "giftitems", one "gift_item" tile per gift of the balance data,
/// ITEM_ROWS x ITEM_COLS on a page, scrolled sideways): a tile's "button" picks its gift, and the
/// friend selection opens next in sending mode (FriendSelectDialog), which sends it.
/// </summary>
public partial class GiftItemsDialog
{
	public GiftItemsDialog()
	{
		me = this;
		items = new List<SOLRADORScene>();
		ditems = new List<SOLRADORScene>();
		xpos = new GJInertia(2);
		DrawScene("giftitems", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		if (item_scene_prefab == null)
			item_scene_prefab = SOLRADOREngine.GetSceneByName("gift_item");
		scene.GetElementByName("txt_header").SetText(GJL.L("SEND_GIFT"));

		SOLRADORElement back = scene.GetElementByName("back");
		x0 = back.x + ITEMS_X;
		y0 = back.y + ITEMS_Y;
		dlg_rect = new Rect(back.x, y0, back.width, ITEM_ROWS * InventoryDialog.ITEM_HEIGHT);
		objs = new List<GiftData>(MainGame.game_data.gifts);

		// The tiles of a page go down a column, then on to the next one; the spare tiles, beside
		// the page, are there only when the gifts fill more than a page.
		for (int i = 0; i < ITEM_ROWS * ITEM_COLS; i++)
			items.Add(AddItem(InventoryDialog.ITEM_WIDTH * (i / ITEM_ROWS), InventoryDialog.ITEM_HEIGHT * (i % ITEM_ROWS)));
		if (objs.Count > ITEM_ROWS * ITEM_COLS)
			for (int i = 0; i < 2 * ITEM_ROWS; i++)
				ditems.Add(AddItem(-InventoryDialog.ITEM_WIDTH, InventoryDialog.ITEM_HEIGHT * (i / 2)));

		all_items = new SOLRADORScenesGroup();
		foreach (SOLRADORScene s in items)
			all_items.Add(s);
		foreach (SOLRADORScene s in ditems)
			all_items.Add(s);
		clip_rect = new Rect(back.go.transform.position.x - ITEMS_X_RECT_PADDING, back.go.transform.position.y - ITEMS_Y,
			back.width + 2 * ITEMS_X_RECT_PADDING, back.height - ITEMS_Y - CUT_RECT_PADDING);
		all_items.SetClipRect(clip_rect);

		int columns = (objs.Count + ITEM_ROWS - 1) / ITEM_ROWS;
		xpos.SetQuant(InventoryDialog.ITEM_WIDTH, 6);
		xpos.SetRangeAndPos(-Mathf.Max(0, columns - ITEM_COLS) * InventoryDialog.ITEM_WIDTH, 0, 0);
		SwitchPage(0, true);
		ScrollPane(0);
		StartAppearAnimation();
		visible = true;
	}

	private SOLRADORScene AddItem(float x, float y)
	{
		SOLRADORScene s = item_scene_prefab.Clone();
		scene.LinkScene(s);
		SOLRADOREngine.DrawScene(s, x0 + x, y0 + y, 0.5f);
		s.CopyIndexCacheToPrefabScene(item_scene_prefab);
		// The tile shows the gift of the page it is on (DrawGiftItem keeps its id in temp_id).
		s.AddListener("button", new CallableAction(delegate { OnGiftPicked(s.temp_id); }));
		return s;
	}

	private void OnGiftPicked(int gift_id)
	{
		Close();
		WindowStacker.OpenWindow(new CallableAction(() => FriendSelectDialog.ShowFriendSelectDialog(gift_id, GJSocial.fb_playing_friends)));
	}
}
