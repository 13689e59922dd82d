/*
 * Runs a three-tab leaderboard dialog: a scrolling top list, a prize list split into rank and
 * progress rewards, and up to four exchangeable orders. Rankings arrive through
 * OnLeaderboardTopReceived, which copies them into static lists and redraws through the live
 * instance in `me`. SwitchTab is the main redraw path, toggling groups and refilling rows through
 * RefillAllItems and FillItem or FillOrders. While visible, Update drives the countdown, inertial
 * scrolling and the nickname keyboard. Orders live in two parallel lists on the current
 * leaderboard, ids and exchange times, where a time of -1 marks a free slot.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public partial class LeaderboardDialog : BigDialog
{
	/// <summary>
	/// Left edge for item rows; the positioning constants below are in screen units.
	/// </summary>
	[NonSerialized]
	public static int ITEMS_X = 50;

	[NonSerialized]
	public static int PLACE_ITEMS_Y = 87;

	[NonSerialized]
	public static int ITEMS_Y = 87;

	[NonSerialized]
	public static int ITEMS_INTERVAL = 40;

	/// <summary>
	/// Rows in view on the top tab; ten rows of forty units give a scroll range of (count - 10) *
	/// 40.
	/// </summary>
	[NonSerialized]
	public static int ITEMS_ON_SCREEN = 10;

	[NonSerialized]
	public static int PRIZE_ITEMS_INTERVAL = 120;

	[NonSerialized]
	public static int PRIZE_ITEMS_ON_SCREEN = 3;

	[NonSerialized]
	private static int TOTAL_ITEMS = 10;

	/// <summary>
	/// Five prize rows: the three on screen plus two spare, so a partly scrolled row is still
	/// filled.
	/// </summary>
	[NonSerialized]
	private static int TOTAL_PRIZE_ITEMS = PRIZE_ITEMS_ON_SCREEN + 2;

	[NonSerialized]
	public static int ORDERS_X = 52;

	[NonSerialized]
	public static int ORDERS_Y = 128;

	[NonSerialized]
	public static int ORDERS_W = 268;

	[NonSerialized]
	public static int ORDERS_H = 186;

	/// <summary>
	/// Row scenes for the top tab; FillItem indexes them by on-screen slot, not by list index.
	/// </summary>
	private List<SOLRADORScene> items;

	private List<SOLRADORScene> orders_items;

	private List<SOLRADORScene> prize_items;

	/// <summary>
	/// Tab ids: prizes is 0 by default, top is 1, orders is 2. Tab buttons are named "btn_" plus id
	/// + 1 and headers "LB_HDR_" plus id.
	/// </summary>
	[NonSerialized]
	private static int TAB_TOP = 1;

	[NonSerialized]
	private static int TAB_PRIZES;

	[NonSerialized]
	private static int TAB_ORDERS = 2;

	[NonSerialized]
	private static SOLRADORScene order_prefab;

	[NonSerialized]
	private static SOLRADORScene item_prefab;

	[NonSerialized]
	private static SOLRADORScene prize_item_prefab;

	[NonSerialized]
	public static LeaderboardDialog me;

	/// <summary>
	/// Inertial scroll positions, one per list; the pos property picks between them by tab.
	/// </summary>
	private GJInertia top_pos;

	private GJInertia prize_pos;

	[NonSerialized]
	private static int LIST_PROGR_REW = 1;

	/// <summary>
	/// Reward list ids: 0 for rank rewards, 1 for progress rewards, matched to buttons "btn_rew_0"
	/// and "btn_rew_1".
	/// </summary>
	[NonSerialized]
	private static int LIST_RANK_REW;

	private SOLRADORElement back;

	[NonSerialized]
	public static bool visible;

	/// <summary>
	/// Static, so the last received rankings persist across dialog instances until the next
	/// OnLeaderboardTopReceived.
	/// </summary>
	[NonSerialized]
	private static List<LeaderBoardScore> top_items = new List<LeaderBoardScore>();

	[NonSerialized]
	private static List<LeaderBoardScore> local_top_items = new List<LeaderBoardScore>();

	/// <summary>
	/// Index of the player in local_top_items; stays -1 until found, and keeps its old value if a
	/// later list lacks the player.
	/// </summary>
	[NonSerialized]
	private static int local_top_offset = -1;

	private SOLRADORScenesGroup all_items;

	/// <summary>
	/// Static, so a reopened dialog starts on the tab last shown.
	/// </summary>
	[NonSerialized]
	private static int current_tab;

	private Rect items_area;

	private Rect click_area;

	private bool closing;

	/// <summary>
	/// Press point with the scroll position subtracted, so later move deltas give the new scroll
	/// position directly.
	/// </summary>
	private Vector2 mouse_down_pos;

	private bool was_dragged;

	private bool mouse_down;

	private bool mouse_down_items;

	/// <summary>
	/// First list index shown in slot 0, for the top and prize lists respectively.
	/// </summary>
	private int item_offset;

	private int prize_item_offset;

	private LeaderBoardInfo lbi;

	protected new TouchScreenKeyboard keyboard;

	private bool just_drawn_me;

	private int my_pos;

	private bool waiting;

	private string input_code;

	private int update_counter;

	/// <summary>
	/// Rewards from lbi filtered to the selected list; rebuilt by SwitchPrizesList.
	/// </summary>
	private List<LeadreBordRew> rewards_list;

	[NonSerialized]
	private static int MIN_NICK_LENGTH = 4;

	[NonSerialized]
	private static int current_rew_list = 1;

	/// <summary>
	/// Adapts a plain Action to the Boo callback interface taken by SpendRes and SimpleWindow;
	/// arguments are ignored and null is returned.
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
	/// Finds the player's last index in top_items and scrolls so it sits five rows from the top,
	/// clamped at zero. Example: index 12 gives (12 - 5) * 40 = 280; index 3 gives 0. With no match
	/// my_pos keeps its previous value.
	/// </summary>
	private int GetMyTopScrollPos()
	{
		int result = 0;
		int num = 0;
		checked
		{
			foreach (LeaderBoardScore item in CollectionViews.GetArray(top_items))
			{
				if (item.IsMe())
				{
					my_pos = num;
				}
				num++;
			}
			result = (my_pos - 5) * ITEMS_INTERVAL;
			if (result < 0)
			{
				result = 0;
			}
			return result;
		}
	}

	/// <summary>
	/// False only while a current leaderboard has info not yet updated from the server; with no
	/// current leaderboard it reports loaded.
	/// </summary>
	private new bool IsLeaderboardLoaded()
	{
		int result;
		if (!RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null) && !RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord.leaderbord_info, null) && !MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.server_up_to_date)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	private void UpdateLBDescription()
	{
		string text = string.Empty;
		// Personal stats are appended only once the player has joined and the leaderboard has
		// started.
		if (!RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null) && MainGame.player.leaderbords.cur_state != Leaderboards.ST_WAIT_TO_START_LEADERBORD)
		{
			text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition("\n", GJL.L("LB_CUR_STATS", MainGame.player.leaderbords.cur_leaderbord.score)));
		}
		// The loading text is shown until the info is loaded and lbi has locale strings.
		scene.GetElementByName("descr").SetText((!this.IsLeaderboardLoaded() || lbi.locale_strings.Count <= 0) ? GJL.L("LB_LOADING") : RuntimeServices.op_Addition(lbi.locale_strings["description"], text));
	}

	/// <summary>
	/// Refreshes the countdown and, on the orders tab, each locked order's cooldown. Called every
	/// tenth frame from Update and from ShowMainBtn.
	/// </summary>
	private void UpdateTimer()
	{
		checked
		{
			int num = default(int);
			// Before joining, the time shown is that of the live leaderboard, or zero when none
			// exists.
			if (RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
			{
				if (!RuntimeServices.EqualityOperator(MainGame.player.leaderbords.GetLiveLeaderbord(), null))
				{
					num = MainGame.player.leaderbords.GetLiveLeaderbord().GetSecondsLeft();
				}
				else
				{
					num = 0;
				}
			}
			else
			{
				num = MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.GetSecondsLeft();
				bool flag = false;
				if (current_tab == TAB_ORDERS)
				{
					// Order slots are at most four here and in the other order loops.
					for (int i = 0; i < 4 && i < MainGame.player.leaderbords.cur_leaderbord.cur_order_time.Count; i++)
					{
						if (MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] == -1)
						{
							continue;
						}
						// Slots whose cooldown has run out get a new order; the tab is redrawn
						// once after the loop, not per slot.
						int num2 = MainGame.player.leaderbords.cur_leaderbord.GetLeftTimeForOrder(i);
						if (num2 <= 0)
						{
							this.RefreshOneOrder(i);
							flag = true;
							continue;
						}
						orders_items[i].GetElementByName("lock_txt").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(GJL.L("LEADRBOARD_RENEW"), "\n \n"), GameGUI.FormatTime(num2)));
					}
					if (flag)
					{
						this.SwitchTab(TAB_ORDERS);
					}
				}
			}
			// At zero the dialog closes and leaderboards are reloaded; this also happens when no
			// live leaderboard exists before joining.
			if (num <= 0)
			{
				me.Close();
				MainGame.player.leaderbords.OnLeaderBordsLoadFromServer();
				Leaderboards.Every10FramesUpdate();
			}
			else
			{
				scene.GetElementByName("timer").SetText(GameGUI.FormatTime(num));
			}
		}
	}

	/// <summary>
	/// The main button and its label share visibility; the timer takes their place when the button
	/// is hidden.
	/// </summary>
	private void ShowMainBtn(bool show)
	{
		this.UpdateTimer();
		SOLRADORElement elementByName = scene.GetElementByName("btn_take_part_txt");
		bool flag = (scene.GetElementByName("btn_take_part").visible = show);
		elementByName.visible = flag;
		scene.GetElementByName("timer").visible = !show;
	}

	/// <summary>
	/// Before joining, the button opens the nickname keyboard unless one is already open. After
	/// joining, it buys an order refresh, and the orders are rebuilt only when SpendRes runs the
	/// callback.
	/// </summary>
	private void OnMainButttonPressed()
	{
		if (MainGame.player.leaderbords.cur_state == Leaderboards.ST_WAIT_TO_START_LEADERBORD || RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			if (RuntimeServices.EqualityOperator(keyboard, null))
			{
				ShowKeyboard();
			}
			return;
		}
		MainGame.player.SpendRes(new StatCriSpend(RuntimeServices.op_Addition("leaderboard_order_refresh_", MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.id), 1), new GameRes(0, 0, 0, 0, 0, MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.GetRefreshPrice()), new ActionCallable(OnDoRefreshOrders));
	}

	/// <summary>
	/// Refreshes orders, then redraws the current tab and the button label.
	/// </summary>
	private void OnDoRefreshOrders()
	{
		this.DoRefreshOrders();
		this.SwitchTab(current_tab);
		this.RedrawLeaderboardParticipateButton();
	}

	/// <summary>
	/// After joining, the button shows the refresh price and appears only on the orders tab when a
	/// price exists (not -1); otherwise the timer shows.
	/// </summary>
	private void RedrawLeaderboardParticipateButton()
	{
		if (MainGame.player.leaderbords.cur_state == Leaderboards.ST_WAIT_TO_START_LEADERBORD || RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			scene.GetElementByName("btn_take_part_txt").SetText(GJL.L("LB_TAKE_PART"));
			this.ShowMainBtn(true);
			return;
		}
		int refreshPrice = MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.GetRefreshPrice();
		scene.GetElementByName("btn_take_part_txt").SetText(GJL.L("LB_REFRESH", refreshPrice));
		LeaderboardDialog leaderboardDialog2 = this;
		bool num = current_tab == TAB_ORDERS;
		if (num)
		{
			num = refreshPrice != -1;
		}
		leaderboardDialog2.ShowMainBtn(num);
	}

	private void SetTopVis(bool v)
	{
		checked
		{
			foreach (SOLRADORScene item in CollectionViews.GetArray(items))
			{
				item.visible = v;
			}
		}
		scene.SetGroupVisible("top", v);
		scene.SetGroupVisible("local_top", false);
		// The local neighbour group is shown only when the player ranks below tenth and was found
		// past the first local entry.
		if (!RuntimeServices.EqualityOperator(MainGame.player.leaderbords, null) && !RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null) && MainGame.player.leaderbords.cur_leaderbord.position > 10 && local_top_offset > 0)
		{
			scene.SetGroupVisible("local_top", v);
		}
	}

	private void SetOrdersVis(bool v)
	{
		checked
		{
			foreach (SOLRADORScene orders_item in CollectionViews.GetArray(orders_items))
			{
				orders_item.visible = v;
			}
		}
	}

	/// <summary>
	/// Also re-runs SwitchPrizesList even when hiding, which rebuilds rewards_list and refills rows
	/// for the current tab.
	/// </summary>
	private void SetPrizesVis(bool v)
	{
		checked
		{
			foreach (SOLRADORScene prize_item in CollectionViews.GetArray(prize_items))
			{
				prize_item.visible = v;
			}
		}
		this.SwitchPrizesList(current_rew_list);
		// Reward list buttons are hidden until the player has joined.
		if (MainGame.player.leaderbords.cur_state == Leaderboards.ST_WAIT_TO_START_LEADERBORD || RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			scene.SetGroupVisible("reward_btns", false);
		}
		else
		{
			scene.SetGroupVisible("reward_btns", v);
		}
	}

	/// <summary>
	/// Every tab other than top, including orders, uses prize_pos.
	/// </summary>
	private GJInertia pos => (current_tab != TAB_TOP) ? prize_pos : top_pos;

	/// <summary>
	/// Redraws the dialog for tab n; -1 shows the loading state with all lists hidden.
	/// </summary>
	private void SwitchTab(int n)
	{
		this.UpdateLBDescription();
		scene.SetGroupVisible("top", false);
		if (n == -1)
		{
			scene.GetElementByName("txt_header").SetText(GJL.L("LB_LOADING_HDR"));
			this.SetTopVis(false);
			this.SetPrizesVis(false);
			this.SetOrdersVis(false);
			return;
		}
		string sprite = ((!GlobalPrefs.retina_phone) ? "hint_button" : "i_button_yellow_s_02");
		string sprite2 = ((!GlobalPrefs.retina_phone) ? "hint_button_down" : "i_button_pink_s_02");
		// Restores the previous tab button to its normal sprite before current_tab changes.
		scene.GetElementByName(RuntimeServices.op_Addition("btn_", checked(current_tab + 1))).SetSprite(sprite);
		if (current_tab == TAB_TOP)
		{
			top_pos.Kick(0f);
		}
		if (current_tab == TAB_PRIZES)
		{
			prize_pos.Kick(0f);
		}
		// On the orders tab the main button is lowered by 20 units.
		if (n == TAB_ORDERS)
		{
			scene.GetElementByName("btn_take_part").user_dy = 20;
			scene.UpdatePosition();
		}
		else
		{
			scene.GetElementByName("btn_take_part").user_dy = 0;
			scene.UpdatePosition();
		}
		// Set before the visibility and fill calls below, which read current_tab to choose rows
		// and offsets.
		current_tab = n;
		scene.GetElementByName(RuntimeServices.op_Addition("btn_", checked(current_tab + 1))).SetSprite(sprite2);
		scene.GetElementByName("mid_text").visible = false;
		this.SetTopVis(n == TAB_TOP);
		this.SetPrizesVis(n == TAB_PRIZES);
		// Before joining, the orders and top tabs show an explanatory text instead of rows.
		if (n == TAB_ORDERS && RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			scene.GetElementByName("mid_text").visible = true;
			scene.GetElementByName("mid_text").SetText(GJL.L("LB_NO_ORDERS_FOR_NOOBS"));
			this.SetOrdersVis(false);
		}
		else if (n == TAB_TOP && RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			scene.GetElementByName("mid_text").visible = true;
			scene.GetElementByName("mid_text").SetText(GJL.L("LB_NO_TOP_FOR_NOOBS"));
			this.SetTopVis(false);
		}
		else if (n != TAB_PRIZES || !RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null))
		{
			this.SetOrdersVis(n == TAB_ORDERS);
			if (n == TAB_PRIZES)
			{
				// Example: seven rewards give a range of 120 * (7 - 3) = 480. With fewer rows than
				// fit on screen the maximum is negative, and OnMouseMove then ignores drags.
				prize_pos.SetRangeNoPosChange(0f, checked(PRIZE_ITEMS_INTERVAL * (rewards_list.Count - PRIZE_ITEMS_ON_SCREEN)));
				this.RefillAllItems();
			}
			else if (n == TAB_ORDERS)
			{
				this.FillOrders();
			}
			else if (n == TAB_TOP)
			{
				// Example: 100 top entries give (100 - 10) * 40 = 3600.
				top_pos.SetRangeNoPosChange(0f, checked((top_items.Count - ITEMS_ON_SCREEN) * ITEMS_INTERVAL));
				this.RefillAllItems();
			}
		}
		scene.GetElementByName("txt_header").SetText(GJL.L(RuntimeServices.op_Addition("LB_HDR_", n)));
		this.RedrawLeaderboardParticipateButton();
		this.OnWindowMoved();
	}

	/// <summary>
	/// Selects reward list n, rebuilds rewards_list from lbi.rewards and resets scrolling to the
	/// top.
	/// </summary>
	private void SwitchPrizesList(int n)
	{
		checked
		{
			string sprite = ((!GlobalPrefs.retina_phone) ? "hint_button" : "i_button_yellow_s_02");
			string sprite2 = ((!GlobalPrefs.retina_phone) ? "hint_button_down" : "i_button_pink_s_02");
			scene.GetElementByName(RuntimeServices.op_Addition("btn_rew_", current_rew_list)).SetSprite(sprite);
			current_rew_list = n;
			scene.GetElementByName(RuntimeServices.op_Addition("btn_rew_", current_rew_list)).SetSprite(sprite2);
			if (RuntimeServices.EqualityOperator(lbi.rewards, null))
			{
				Debug.LogError("lbi.rewards is null");
				return;
			}
			rewards_list.Clear();
			int num = 0;
			LeadreBordRew[] array = lbi.rewards.ToArray();
			int num2 = array.Length;
			while (num < num2)
			{
				// Entries with start_place -1 are progress rewards; all others are rank rewards.
				if ((current_rew_list == LIST_RANK_REW && array[num].start_place != -1) || (current_rew_list == LIST_PROGR_REW && array[num].start_place == -1))
				{
					rewards_list.Add(array[num]);
				}
				num++;
			}
			prize_pos.SetRangeNoPosChange(0f, PRIZE_ITEMS_INTERVAL * (rewards_list.Count - PRIZE_ITEMS_ON_SCREEN));
			// Both positions are reset, since pos is top_pos when called from the top tab.
			this.pos.SetPosImmidiate(0f);
			prize_pos.SetPosImmidiate(0f);
			this.ScrollPane(0);
			this.RefillAllItems();
		}
	}

	/// <summary>
	/// Clears slot i, then draws random ids until one is not already in cur_orders. The slot's own
	/// old id was cleared first, so it can be drawn again.
	/// </summary>
	private void RefreshOneOrder(int i)
	{
		checked
		{
			int num = lbi.orders.Count;
			MainGame.player.leaderbords.cur_leaderbord.cur_orders[i] = -1;
			MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] = -1;
			while (true)
			{
				int num2 = lbi.orders[UnityEngine.Random.Range(0, num)];
				if (!MainGame.player.leaderbords.cur_leaderbord.cur_orders.Contains(num2))
				{
					MainGame.player.leaderbords.cur_leaderbord.cur_orders[i] = num2;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Picks four distinct orders, or one per entry when lbi.orders has fewer than four.
	/// </summary>
	private List<LeaderOrder> GenerateNewRandomListOfOrders()
	{
		List<LeaderOrder> list = new List<LeaderOrder>();
		List<int> list2 = new List<int>();
		int num = lbi.orders.Count;
		checked
		{
			for (int i = 0; i < 4 && i < num; i++)
			{
				while (true)
				{
					// Flooring a float from 0 to num - 0.1 yields an index from 0 to num - 1; with
					// num 6 the largest draw 5.9 becomes 5.
					LeaderOrder leaderOrderByID = LeaderboardDialog.GetLeaderOrderByID(lbi.orders[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)num - 0.1f))]);
					if (!list2.Contains(leaderOrderByID.id))
					{
						list2.Add(leaderOrderByID.id);
						list.Add(leaderOrderByID);
						break;
					}
				}
			}
			return list;
		}
	}

	/// <summary>
	/// Linear search of the game data; logs an error and returns null when the id is missing.
	/// </summary>
	private static LeaderOrder GetLeaderOrderByID(int order_id)
	{
		checked
		{
			foreach (LeaderOrder item in CollectionViews.GetArray(MainGame.game_data.leader_order))
			{
				if (item.id == order_id)
				{
					return item;
				}
			}
			Debug.LogError("Leaderboard id=" + order_id + " not found in game balance!");
			return null;
		}
	}

	/// <summary>
	/// Draws the four order slots. Slots beyond lbi.orders.Count are hidden, and a slot with an
	/// unknown order id is hidden too.
	/// </summary>
	private void FillOrders()
	{
		Debug.LogWarning("FillOrders");
		checked
		{
			for (int i = 0; i < 4; i++)
			{
				SOLRADORScene solraDorScene = orders_items[i];
				if (i >= lbi.orders.Count)
				{
					solraDorScene.visible = false;
					continue;
				}
				solraDorScene.visible = true;
				// Slots whose cooldown has run out are given a new order before drawing.
				if (MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] != -1 && MainGame.player.leaderbords.cur_leaderbord.GetLeftTimeForOrder(i) < 0)
				{
					this.RefreshOneOrder(i);
				}
				LeaderOrder leaderOrderByID = LeaderboardDialog.GetLeaderOrderByID(MainGame.player.leaderbords.cur_leaderbord.cur_orders[i]);
				if (RuntimeServices.EqualityOperator(leaderOrderByID, null))
				{
					solraDorScene.visible = false;
					continue;
				}
				// An order without a reward is logged and skipped; its slot stays visible without
				// being redrawn.
				if (RuntimeServices.EqualityOperator(leaderOrderByID.rew, null))
				{
					Debug.LogError("Order reward is null, order #" + leaderOrderByID.id);
					continue;
				}
				this.DrawOrderItem(i, leaderOrderByID);
			}
		}
	}

	/// <summary>
	/// Fills each visible slot with the entry at offset + slot: ten slots on the top tab, five
	/// elsewhere.
	/// </summary>
	private void RefillAllItems()
	{
		checked
		{
			int num = ((current_tab != TAB_TOP) ? TOTAL_PRIZE_ITEMS : TOTAL_ITEMS);
			int num2 = ((current_tab != TAB_TOP) ? prize_item_offset : item_offset);
			for (int i = 0; i < num; i++)
			{
				int num3 = num2 + i;
				FillItem(i, num3);
			}
		}
	}

	public virtual void OnMouseDown()
	{
		if (!closing)
		{
			// Only presses inside click_area start a drag.
			Vector2 position = SOLRADOREngine.MousePos();
			if (click_area.Contains(position))
			{
				Debug.LogWarning("Ach Down in area, pos " + this.pos.pos);
				mouse_down = (mouse_down_items = true);
				mouse_down_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y - this.pos.pos);
			}
		}
	}

	public virtual void OnMouseUp()
	{
		mouse_down_items = (mouse_down = false);
		was_dragged = false;
		this.pos.MouseUp();
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (!closing && current_tab != TAB_ORDERS)
		{
			Vector2 v = new Vector2(x, y);
			// Because mouse_down_pos already has the scroll position subtracted, vector.y is the
			// new scroll position. Example: press at y 300 with pos 80 stores 220; moving to 340
			// gives 120.
			Vector2 vector = v - mouse_down_pos;
			Vector2 range = this.pos.GetRange();
			if (!(range.x < range.y) || !mouse_down_items)
			{
				return;
			}
			// Once the movement reaches the drag threshold, dragging stays on until mouse up.
			if (!(vector.magnitude < GJMouseInput.MOVE_TRESHOLD))
			{
				was_dragged = true;
			}
			if (was_dragged)
			{
				this.ScrollPane((int)vector.y);
				this.pos.pos = vector.y;
			}
		}
	}

	/// <summary>
	/// Sets the clip rectangle for the rows. Row count and spacing are reset to the top-tab values
	/// for every tab; the top tab starts one row lower and is one row shorter: 10 * 40 - 10 - 40 =
	/// 350 units against 390.
	/// </summary>
	private void OnWindowMoved()
	{
		checked
		{
			int num = ((current_tab != TAB_TOP) ? PRIZE_ITEMS_INTERVAL : ITEMS_INTERVAL);
			int num2 = ((current_tab != TAB_TOP) ? PRIZE_ITEMS_ON_SCREEN : ITEMS_ON_SCREEN);
			num2 = ITEMS_ON_SCREEN;
			num = ITEMS_INTERVAL;
			int num3 = ((current_tab != TAB_TOP) ? 0 : ITEMS_INTERVAL);
			if (current_tab == TAB_TOP)
			{
				this.items_area = new Rect((float)(-GlobalPrefs.screen_width / 2), this.back.go.transform.position.y - (float)ITEMS_Y - (float)num3, GlobalPrefs.screen_width, num2 * num - 10 - num3);
			}
			else
			{
				this.items_area = new Rect((float)(-GlobalPrefs.screen_width / 2), this.back.go.transform.position.y - (float)ITEMS_Y - (float)num3, GlobalPrefs.screen_width, num2 * num - 10 - num3);
			}
			this.all_items.ChangeClipRect(this.items_area);
		}
	}

	/// <summary>
	/// Lays out rows for scroll position yy and refills them when the first visible index changes.
	/// Example on the prizes tab: yy 250 gives offset floor(250 / 120) = 2 and a remainder of 10,
	/// so each row sits at back.y + 87 - 10 + k * 120.
	/// </summary>
	private void ScrollPane(int yy)
	{
		checked
		{
			// The top tab is always laid out at offset zero, whatever the scroll position.
			if (current_tab == TAB_TOP)
			{
				yy = 0;
			}
			int num = 0;
			int num2 = ((current_tab != TAB_TOP) ? prize_item_offset : item_offset);
			float num3 = ((current_tab != TAB_TOP) ? PRIZE_ITEMS_INTERVAL : ITEMS_INTERVAL);
			int num4 = (int)Mathf.Floor((float)yy * 1f / num3);
			if (current_tab == TAB_TOP)
			{
				this.item_offset = num4;
			}
			else
			{
				this.prize_item_offset = num4;
			}
			// A negative yy, such as -30, floors to offset -1; this is clamped to 0, and the
			// remainder -30 then shifts rows down.
			if (this.item_offset < 0)
			{
				this.item_offset = 0;
			}
			if (this.prize_item_offset < 0)
			{
				this.prize_item_offset = 0;
			}
			int num5 = (int)((float)yy - (float)((current_tab != TAB_TOP) ? prize_item_offset : item_offset) * num3);
			if (current_tab == TAB_TOP)
			{
				// Top rows start one interval lower, matching the clip rectangle set in
				// OnWindowMoved.
				num++;
			}
			foreach (SOLRADORScene item in CollectionViews.GetArray((current_tab != TAB_TOP) ? prize_items : items))
			{
				item.draw_offset_y = (int)(this.back.y + (float)ITEMS_Y - (float)num5 + (float)num * num3);
				num++;
				item.UpdatePosition();
			}
			scene.UpdatePosition();
			if (num4 != num2)
			{
				this.RefillAllItems();
			}
		}
	}

	public override void Close()
	{
		// closing blocks further mouse input while the close animation runs.
		closing = true;
		base.Close();
		visible = false;
		GameGUI.HideAllTutorialArrows();
		MainGame.ShowWaitingCircle(false);
	}

	/// <summary>
	/// Fills on-screen slot n with list entry real_n, or hides the slot when real_n is past the end
	/// of the list.
	/// </summary>
	public virtual void FillItem(int n, int real_n)
	{
		checked
		{
			if (RuntimeServices.EqualityOperator(lbi.rewards, null))
			{
				Debug.LogError("lbi.rewards is null");
				return;
			}
			SOLRADORScene solraDorScene = ((current_tab != TAB_TOP) ? prize_items[n] : items[n]);
			if (current_tab == TAB_PRIZES)
			{
				if (real_n >= rewards_list.Count)
				{
					Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Set  ", real_n), " to invis"));
					solraDorScene.visible = false;
					return;
				}
				solraDorScene.visible = true;
				LeadreBordRew leadreBordRew = rewards_list[real_n];
				if (RuntimeServices.EqualityOperator(leadreBordRew.rew, null))
				{
					Debug.LogError("r.rew is null!");
					return;
				}
				// The icon sprite is taken out of the clip group and added back after the change,
				// so the new sprite stays clipped.
				SOLRADORElement elementByName = solraDorScene.GetElementByName("icon");
				if (all_items.exclipping != null)
				{
					all_items.RemoveSpriteFromClipping(elementByName.spr);
				}
				elementByName.SetSprite(leadreBordRew.rew.rew_icon);
				if (all_items.exclipping != null)
				{
					all_items.AddSpriteToClipping(elementByName.spr);
				}
				SOLRADORElement elementByName2 = solraDorScene.GetElementByName("done");
				SOLRADORElement elementByName3 = solraDorScene.GetElementByName("done_txt");
				bool flag = false;
				bool flag2 = (elementByName3.visible = flag);
				elementByName2.visible = flag2;
				// Progress rewards show their score target and a done marker once the player has
				// received that reward.
				if (leadreBordRew.start_place == -1)
				{
					solraDorScene.GetElementByName("txt_desc").SetText(GJL.L("LB_SCORE", leadreBordRew.score_count));
					if (!RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null) && MainGame.player.leaderbords.cur_leaderbord.revard_you_get.Contains(leadreBordRew.rew.id))
					{
						SOLRADORElement elementByName4 = solraDorScene.GetElementByName("done");
						SOLRADORElement elementByName5 = solraDorScene.GetElementByName("done_txt");
						bool flag3 = true;
						bool flag4 = (elementByName5.visible = flag3);
						elementByName4.visible = flag4;
					}
				}
				else if (leadreBordRew.start_place == leadreBordRew.end_place)
				{
					solraDorScene.GetElementByName("txt_desc").SetText(GJL.L("LB_PRIZE_PLACE", leadreBordRew.start_place));
				}
				else
				{
					solraDorScene.GetElementByName("txt_desc").SetText(GJL.L("LB_PRIZE_PLACES", RuntimeServices.op_Addition(RuntimeServices.op_Addition(leadreBordRew.start_place, " - "), leadreBordRew.end_place)));
				}
				// Without custom text, the header is the localized name of the reward's first
				// resource.
				if (leadreBordRew.rew.rew_txt == string.Empty)
				{
					solraDorScene.GetElementByName("txt_header").SetText(GJL.L((leadreBordRew.rew.rew.GetResourcesDescription()[0] as GameResDescription).name));
				}
				else
				{
					solraDorScene.GetElementByName("txt_header").SetText(GJL.L(leadreBordRew.rew.rew_txt));
				}
			}
			else if (current_tab == TAB_TOP)
			{
				if (real_n >= top_items.Count)
				{
					solraDorScene.visible = false;
					return;
				}
				solraDorScene.visible = true;
				LeaderBoardScore leaderBoardScore = top_items[real_n];
				solraDorScene.GetElementByName("nickname").SetText(leaderBoardScore.name);
				this.SetFlag(leaderBoardScore.country, solraDorScene);
				solraDorScene.GetElementByName("pos").SetText(leaderBoardScore.position + string.Empty);
				solraDorScene.GetElementByName("score").SetText(leaderBoardScore.score + string.Empty);
				exSprite spr = solraDorScene.GetElementByName("back").spr;
				// The player's row is tinted brighter than the others.
				Color color = ((!leaderBoardScore.IsMe()) ? new Color(0.9f, 0.9f, 0.9f, 1f) : new Color(1.1f, 1.1f, 1.1f, 1f));
				spr.color = color;
				Debug.Log(RuntimeServices.op_Addition("Leaderboard player local pos: ", local_top_offset));
				Debug.Log(RuntimeServices.op_Addition("Leaderboard player pos: ", MainGame.player.leaderbords.cur_leaderbord.position));
				// When the player ranks below seventh and was found locally, rows 4, 5 and above 8
				// are hidden. Rows 6 to 8 then show the player's neighbours: with local_top_offset
				// 3, they show local entries 2, 3 and 4. This replacement needs an offset above
				// zero.
				if (MainGame.player.leaderbords.cur_leaderbord.position > 7 && local_top_offset != -1)
				{
					if (real_n == 5 || real_n == 4 || real_n > 8)
					{
						solraDorScene.visible = false;
					}
					if (real_n > 5 && local_top_offset > 0 && real_n - 7 + local_top_offset < local_top_items.Count)
					{
						LeaderBoardScore leaderBoardScore2 = local_top_items[real_n - 7 + local_top_offset];
						solraDorScene.GetElementByName("nickname").SetText(leaderBoardScore2.name);
						this.SetFlag(leaderBoardScore2.country, solraDorScene);
						solraDorScene.GetElementByName("pos").SetText(leaderBoardScore2.position + string.Empty);
						solraDorScene.GetElementByName("score").SetText(leaderBoardScore2.score + string.Empty);
						exSprite spr2 = solraDorScene.GetElementByName("back").spr;
						Color color2 = ((!leaderBoardScore2.IsMe()) ? new Color(0.9f, 0.9f, 0.9f, 1f) : new Color(1.1f, 1.1f, 1.1f, 1f));
						spr2.color = color2;
					}
				}
			}
		}
	}

	/// <summary>
	/// Falls back to the Kingdom flag when no flag sprite exists for the country.
	/// </summary>
	private void SetFlag(string f_name, SOLRADORScene item)
	{
		string sprite = string.Empty;
		if (LeaderBoardScore.HasFlag(f_name))
		{
			sprite = RuntimeServices.op_Addition("flag_", f_name);
		}
		else
		{
			sprite = "flag_Kingdom";
		}
		item.GetElementByName("flag").SetSprite(sprite);
	}

	/// <summary>
	/// Runs on_close before showing the item info.
	/// </summary>
	private static void ShowItemInfo(int item_id, Boo.Lang.ICallable on_close)
	{
		on_close.Call(new object[0]);
		GameRes.ShowInfo(item_id, null);
	}

	private void OnOrderExchangePressed(int i)
	{
		Debug.Log(RuntimeServices.op_Addition("OnOrderExchangePressed: ", i));
		checked
		{
			LeaderOrder leaderOrderByID = LeaderboardDialog.GetLeaderOrderByID(MainGame.player.leaderbords.cur_leaderbord.cur_orders[i]);
			// Stamping the current time locks the slot until its cooldown ends; UpdateTimer then
			// replaces the order.
			MainGame.player.leaderbords.cur_leaderbord.cur_order_time[i] = GJCommon.current_timestamp;
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_MAKEORDER_LEADER, leaderOrderByID.id);
			MainGame.player.leaderbords.AddScore(leaderOrderByID.rew_tokens);
			this.UpdateLBDescription();
			this.SwitchTab(current_tab);
		}
	}

	/// <summary>
	/// Copies the current leaderboard's local and top-100 lists, finds the player in the local
	/// list, and redraws when the dialog is open on the top tab.
	/// </summary>
	public static void OnLeaderboardTopReceived()
	{
		checked
		{
			local_top_items = MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.local_score;
			top_items = MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.top100;
			if (local_top_items.Count > 0)
			{
				Debug.Log(RuntimeServices.op_Addition("Leaderboard player pos: ", MainGame.player.leaderbords.cur_leaderbord.position));
				Debug.Log(local_top_items[0].position);
				for (int i = 0; i < local_top_items.Count; i++)
				{
					if (local_top_items[i].IsMe())
					{
						local_top_offset = i;
						break;
					}
				}
				Debug.Log(RuntimeServices.op_Addition("local_top_offset pos: ", local_top_offset));
			}
			if (!RuntimeServices.EqualityOperator(me, null))
			{
				me.OnTop100Redraw();
			}
		}
	}

	protected virtual void OnTop100Redraw()
	{
		if (current_tab == TAB_TOP)
		{
			this.SwitchTab(current_tab);
		}
	}

	/// <summary>
	/// Clears the static instance so that later ranking updates no longer redraw a closed dialog.
	/// </summary>
	protected override void CloseDone()
	{
		base.CloseDone();
		me = null;
		visible = false;
		all_items.Destroy();
	}

	public static void OnScoreSubmitted()
	{
		MainGame.player.leaderbords.RequestNearTop();
	}

	/// <summary>
	/// Rebuilds both order lists in step, one entry per generated order, each marked free with time
	/// -1.
	/// </summary>
	private void DoRefreshOrders()
	{
		MainGame.player.leaderbords.cur_leaderbord.cur_orders.Clear();
		MainGame.player.leaderbords.cur_leaderbord.cur_order_time.Clear();
		List<LeaderOrder> list = this.GenerateNewRandomListOfOrders();
		checked
		{
			for (int i = 0; i < list.Count; i++)
			{
				MainGame.player.leaderbords.cur_leaderbord.cur_orders.Add(list[i].id);
				MainGame.player.leaderbords.cur_leaderbord.cur_order_time.Add(-1);
			}
		}
	}

	/// <summary>
	/// While waiting, shows the loading state; Update switches to prizes once loaded. Otherwise it
	/// presets top_pos at the player's row, switching to top and back if needed, because SwitchTab
	/// keeps the position when setting the range.
	/// </summary>
	protected override void ShowDone()
	{
		base.ShowDone();
		if (waiting)
		{
			this.SwitchTab(-1);
			MainGame.ShowWaitingCircle(true);
			return;
		}
		int myTopScrollPos = this.GetMyTopScrollPos();
		if (current_tab != TAB_TOP)
		{
			int num = current_tab;
			this.SwitchTab(TAB_TOP);
			if (myTopScrollPos != -1)
			{
				top_pos.SetPosImmidiate(myTopScrollPos);
				this.ScrollPane((int)top_pos.pos);
			}
			this.SwitchTab(num);
		}
		if (current_tab == TAB_TOP && myTopScrollPos != -1)
		{
			top_pos.SetPosImmidiate(myTopScrollPos);
			this.ScrollPane((int)top_pos.pos);
		}
	}

	protected virtual void ShowKeyboard()
	{
		// The keyboard opens prefilled with the last typed text.
		keyboard = TouchScreenKeyboard.Open(input_code, TouchScreenKeyboardType.Default, false, false, false, false);
		Debug.Log(RuntimeServices.op_Addition("Showing keyboard = ", keyboard));
	}

	/// <summary>
	/// Accepts only ASCII letters, digits, underscore, hyphen and space; an empty string passes,
	/// and length is checked in OnKeyboardOK.
	/// </summary>
	public static bool CheckNickname(string s)
	{
		string text = "qazxswedcvfrtgbnhyujmkiolpQAZXSWEDCVFRTGBNHYUJMKIOLP1234567890_- ";
		for (int i = 0; i < s.Length; i++)
		{
			if (text.IndexOf(s[i]) == -1)
			{
				return false;
			}
		}
		return true;
	}

	protected virtual void OnKeyboardOK()
	{
		// On a bad nickname, closing the error window reopens the leaderboard.
		if (!CheckNickname(input_code))
		{
			new SimpleWindow(GJL.L("LB_NICKERR_HDR"), GJL.L("LB_NICKERR_TXT"), GJL.L("OK"), null, false, false, new ActionCallable(GameGUI.ShowLeaderboard));
		}
		else if (input_code.Length < MIN_NICK_LENGTH)
		{
			new SimpleWindow(GJL.L("LB_NICKERR_HDR"), GJL.L("LB_NICKERR_TXT_LEN", MIN_NICK_LENGTH), GJL.L("OK"), null, false, false, new ActionCallable(GameGUI.ShowLeaderboard));
		}
		else
		{
			// Joins, creates the first orders and requests nearby rankings before redrawing.
			MainGame.player.leaderbords.StartLeaderbord(lbi, input_code);
			this.DoRefreshOrders();
			MainGame.player.leaderbords.RequestNearTop();
			this.RedrawLeaderboardParticipateButton();
			this.SwitchTab(current_tab);
		}
	}

	/// <summary>
	/// Polled from Update: it mirrors the typed text and submits when done. The keyboard is cleared
	/// before OnKeyboardOK, so a dismissed keyboard is dropped without submitting.
	/// </summary>
	protected virtual void UpdateInputString()
	{
		if (!RuntimeServices.EqualityOperator(keyboard, null))
		{
			input_code = keyboard.text;
			if (keyboard.done)
			{
				keyboard = null;
				OnKeyboardOK();
			}
			if (keyboard != null && !keyboard.active)
			{
				keyboard = null;
			}
		}
	}

	public virtual void Update()
	{
		if (!visible)
		{
			return;
		}
		this.update_counter += 1;
		// The countdown is refreshed every tenth frame.
		if (this.update_counter % 10 == 0)
		{
			this.UpdateTimer();
		}
		// Inertial scrolling runs only while no drag is in progress.
		if (!me.mouse_down_items && me.pos.Update())
		{
			me.ScrollPane((int)me.pos.pos);
		}
		if (waiting)
		{
			Debug.Log("IsLeaderboardLoaded?");
			if (this.IsLeaderboardLoaded())
			{
				Debug.Log("IsLeaderboardLoaded");
				Debug.Log("Switch to prizes");
				MainGame.ShowWaitingCircle(false);
				this.SwitchTab(TAB_PRIZES);
				waiting = false;
			}
		}
		this.UpdateInputString();
	}

	public virtual void OpenOrdersTab()
	{
		if (current_tab != TAB_ORDERS)
		{
			this.SwitchTab(TAB_ORDERS);
		}
	}
}
