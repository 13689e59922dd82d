using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leaderboard window (scene "leaderboard"): three tabs, prizes ("btn_1"), top ("btn_2") and
/// orders ("btn_3"); the prize tab's lists "btn_rew_0" (rank prizes) and "btn_rew_1" (score
/// prizes); the join/refresh button "btn_take_part". The top list uses TOTAL_ITEMS
/// "leaderboard_row" rows, the prize list TOTAL_PRIZE_ITEMS "leaderboard_prize_row" rows, and the
/// orders tab four "leaderboard_order" tiles in two rows: a tile shows what the order asks
/// (its rew) and its "button" hands that in for the order's tokens.
/// </summary>
public partial class LeaderboardDialog
{
	public LeaderboardDialog()
	{
		if (me != null)
			return;
		Leaderboards lb = MainGame.player.leaderbords;
		lbi = lb.cur_leaderbord != null ? lb.cur_leaderbord.leaderbord_info : lb.GetLiveLeaderbord();
		if (lbi == null)
		{
			Debug.LogWarning("LeaderboardDialog: no leaderboard");
			WindowStacker.OnClosed();
			return;
		}
		me = this;
		items = new List<SOLRADORScene>();
		prize_items = new List<SOLRADORScene>();
		orders_items = new List<SOLRADORScene>();
		rewards_list = new List<LeadreBordRew>();
		all_items = new SOLRADORScenesGroup();
		top_pos = new GJInertia(2);
		prize_pos = new GJInertia(2);
		item_offset = 0;
		prize_item_offset = 0;
		closing = false;
		input_code = string.Empty;
		if (lb.cur_leaderbord != null)
		{
			top_items = lbi.top100;
			local_top_items = lbi.local_score;
		}

		DrawScene("leaderboard", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		back = scene.GetElementByName("back");
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("leaderboard_row");
		if (prize_item_prefab == null)
			prize_item_prefab = SOLRADOREngine.GetSceneByName("leaderboard_prize_row");
		if (order_prefab == null)
			order_prefab = SOLRADOREngine.GetSceneByName("leaderboard_order");

		for (int i = 0; i < TOTAL_ITEMS; i++)
			items.Add(AddRow(item_prefab, back.x + ITEMS_X, back.y + ITEMS_Y + (i + 1) * ITEMS_INTERVAL));
		for (int i = 0; i < TOTAL_PRIZE_ITEMS; i++)
			prize_items.Add(AddRow(prize_item_prefab, back.x + ITEMS_X, back.y + ITEMS_Y + i * PRIZE_ITEMS_INTERVAL));
		for (int i = 0; i < 4; i++)
		{
			SOLRADORScene o = order_prefab.Clone();
			scene.LinkScene(o);
			SOLRADOREngine.DrawScene(o, back.x + ORDERS_X + (i % 2) * ORDERS_W, back.y + ORDERS_Y + (i / 2) * ORDERS_H, 0.5f);
			o.CopyIndexCacheToPrefabScene(order_prefab);
			o.visible = false;
			int n = i;
			o.AddListener("button", new ActionCallable(delegate { OnOrderButtonPressed(n); }));
			orders_items.Add(o);
		}

		scene.AddListener("btn_1", new ActionCallable(delegate { OnTabPressed(TAB_PRIZES); }));
		scene.AddListener("btn_2", new ActionCallable(delegate { OnTabPressed(TAB_TOP); }));
		scene.AddListener("btn_3", new ActionCallable(delegate { OnTabPressed(TAB_ORDERS); }));
		scene.AddListener("btn_rew_0", new ActionCallable(delegate { SwitchPrizesList(LIST_RANK_REW); }));
		scene.AddListener("btn_rew_1", new ActionCallable(delegate { SwitchPrizesList(LIST_PROGR_REW); }));
		scene.AddListener("btn_take_part", new ActionCallable(OnMainButttonPressed));

		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);
		all_items.SetClipRect(new Rect(0, 0, 1, 1));
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new ActionCallable(OnWindowMoved));

		waiting = !IsLeaderboardLoaded();
		StartAppearAnimation();
		visible = true;
	}

	private SOLRADORScene AddRow(SOLRADORScene prefab, float x, float y)
	{
		SOLRADORScene s = prefab.Clone();
		scene.LinkScene(s);
		SOLRADOREngine.DrawScene(s, x, y, 0.5f);
		s.CopyIndexCacheToPrefabScene(prefab);
		all_items.Add(s);
		s.visible = false;
		return s;
	}

	private void OnTabPressed(int tab)
	{
		if (!dialog_shown || waiting)
			return;
		SwitchTab(tab);
	}

	/// <summary>
	/// Hands the order in: what it asks (rew) is spent, then its tokens are added.
	/// </summary>
	private void OnOrderButtonPressed(int i)
	{
		if (!dialog_shown || MainGame.player.leaderbords.cur_leaderbord == null)
			return;
		if (MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] != -1)
			return;
		LeaderOrder order = GetLeaderOrderByID(MainGame.player.leaderbords.cur_leaderbord.cur_orders[i]);
		if (order == null)
			return;
		MainGame.player.SpendRes(new StatCriSpend("leaderboard_order_" + order.id, 1), order.rew, new ActionCallable(delegate { OnOrderExchangePressed(i); }));
	}

	/// <summary>
	/// Fills order tile i: what the order asks with the player's amounts, its tokens, and the lock
	/// with the renew time while the slot waits after a hand-in.
	/// </summary>
	private void DrawOrderItem(int i, LeaderOrder order)
	{
		SOLRADORScene s = orders_items[i];
		bool locked = MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] != -1;
		List<GameResDescription> desc = order.rew.GetResourcesDescription();
		if (desc.Count > 0)
		{
			GameResDescription d = desc[0];
			if (all_items.exclipping != null)
				all_items.RemoveSpriteFromClipping(s.GetElementByName("icon").spr);
			s.GetElementByName("icon").SetIcon(d);
			if (all_items.exclipping != null)
				all_items.AddSpriteToClipping(s.GetElementByName("icon").spr);
			s.GetElementByName("txt_name").SetText(GJL.L(d.name));
			s.GetElementByName("txt_count").SetText(Mathf.Min(d.cur_amount, d.need_amount) + "/" + d.need_amount);
			s.GetElementByName("txt_count").SetTextEnoughColor(d.ToGameRes());
		}
		s.GetElementByName("txt_tokens").SetText(GJL.L("LB_TOKENS", order.rew_tokens));
		s.GetElementByName("txt_button").SetText(GJL.L("LB_HAND_IN"));
		s.GetElementByName("lock").visible = locked;
		s.GetElementByName("lock_txt").visible = locked;
		s.GetElementByName("button").visible = !locked;
		s.GetElementByName("txt_button").visible = !locked;
		if (locked)
			s.GetElementByName("lock_txt").SetText(GJL.L("LEADRBOARD_RENEW") + "\n \n" + GameGUI.FormatTime(MainGame.player.leaderbords.cur_leaderbord.GetLeftTimeForOrder(i)));
	}
}
