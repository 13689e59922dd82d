/*
 * Builds and refreshes a craft building's window from the state of its COProduct. Redraw throws
 * away every row and builds them again, running entries first and then recipes, each placed at the
 * next free slot by AddRow. Because of this order, row i is always the i-th running entry that has
 * order data. The static Update relies on that to refresh the timers in place every 30 calls
 * without rebuilding. The start and collect buttons call COProduct and then Redraw, so the rows
 * follow the changed list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The window of a craft building (scene "craft"): first a "craft_obj_2" row for each running
/// craft order (its name and time left; a ready one is collected from its button), then a
/// "craft_obj_1" row for each recipe of the building (name, cost, time; the button pays and starts
/// it, COProduct.ChooseOrderToProduct). Rows are ITEMS_INTERVAL apart.
/// </summary>
[Serializable]
public class CraftWindow : BigDialog
{
	[NonSerialized] public static CraftWindow me;
	[NonSerialized] public static bool visible;

	[NonSerialized] public static int ITEMS_X = 45;
	[NonSerialized] public static int ITEMS_Y = 170;
	[NonSerialized] public static int ITEMS_INTERVAL = 120;

	[NonSerialized] private static SOLRADORScene recipe_prefab;
	[NonSerialized] private static SOLRADORScene running_prefab;

	private COProduct co;
	private List<SOLRADORScene> items = new List<SOLRADORScene>();
	private SOLRADORElement back;
	private int update_counter;

	public CraftWindow(COProduct co)
	{
		me = this;
		this.co = co;
		DrawScene("craft", false);
		// Without the scene the window stays unused, and me is cleared so that Update does
		// nothing.
		if (scene == null)
		{
			me = null;
			return;
		}
		back = scene.GetElementByName("back");
		// The prefabs are loaded once and shared by every window that opens later.
		if (recipe_prefab == null)
			recipe_prefab = SOLRADOREngine.GetSceneByName("craft_obj_1");
		if (running_prefab == null)
			running_prefab = SOLRADOREngine.GetSceneByName("craft_obj_2");
		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		Redraw();
		StartAppearAnimation();
		visible = true;
	}

	private SOLRADORScene AddRow(SOLRADORScene prefab)
	{
		SOLRADORScene s = prefab.Clone();
		scene.LinkScene(s);
		// A row's y comes from the number of rows already drawn: the third row (items.Count 2)
		// sits at back.y + 170 + 240.
		SOLRADOREngine.DrawScene(s, back.x + ITEMS_X, back.y + ITEMS_Y + items.Count * ITEMS_INTERVAL, 0.5f);
		s.CopyIndexCacheToPrefabScene(prefab);
		items.Add(s);
		return s;
	}

	private void Redraw()
	{
		// Old rows are unlinked and removed first; otherwise they would stay drawn under the new
		// ones.
		foreach (SOLRADORScene s in items)
		{
			scene.UnlinkScene(s);
			SOLRADOREngine.RemoveScene(s);
		}
		items.Clear();

		foreach (ProductionOrder po in co.craft_orders)
		{
			if (po.order == null)
				continue;
			SOLRADORScene s = AddRow(running_prefab);
			s.GetElementByName("txt_name").SetText(GJL.L(po.order.name));
			if (po.order.icon_tid != null && po.order.icon_tid != string.Empty)
				s.GetElementByName("icon").SetSprite(po.order.icon_tid);
			DrawRunning(s, po);
			// Every running row gets the same collect action, which collects all ready entries,
			// not only this row's.
			s.AddListener("button", new CallableAction(OnCollectPressed));
		}

		if (co.data.product_order_list == null)
			return;
		foreach (CityObjectOrder order in co.data.product_order_list)
		{
			SOLRADORScene s = AddRow(recipe_prefab);
			bool locked = order.unlock_craft != null && order.unlock_craft.IsLocked(MainGame.player);
			s.GetElementByName("txt_name").SetText(GJL.L(order.name));
			if (order.icon_tid != null && order.icon_tid != string.Empty)
				s.GetElementByName("icon").SetSprite(order.icon_tid);
			s.GetElementByName("txt_time").SetText(GameGUI.FormatTime(order.order_time));
			// The returned number is the first price slot the loop below hides, together with
			// every later slot the row has. With no cost, hiding starts at slot 1.
			int n = order.order_cost != null ? order.order_cost.DrawNeedOnSmallIconDialog(s, "price_", true) : 1;
			for (; s.IsElementPresent("price_i_" + n); n++)
			{
				s.GetElementByName("price_i_" + n).visible = false;
				s.GetElementByName("price_txt_" + n).visible = false;
			}
			s.GetElementByName("lock").visible = locked;
			s.GetElementByName("button").visible = !locked;
			s.GetElementByName("txt_button").visible = !locked;
			s.GetElementByName("txt_button").SetText(GJL.L("START_ORDER"));
			// Copied into a local so that each button's delegate keeps its own recipe.
			CityObjectOrder o = order;
			s.AddListener("button", new CallableAction(delegate { OnStartPressed(o); }));
		}
	}

	private void DrawRunning(SOLRADORScene s, ProductionOrder po)
	{
		bool ready = po.is_ready;
		// The timer shows the CRAFT_READY text, and the collect button appears, only once the
		// entry is ready.
		s.GetElementByName("txt_timer").SetText(ready ? GJL.L("CRAFT_READY") : po.AutoUpdateTimeHintListener());
		s.GetElementByName("button").visible = ready;
		s.GetElementByName("txt_button").visible = ready;
		s.GetElementByName("txt_button").SetText(GJL.L("COLLECT"));
	}

	private void OnStartPressed(CityObjectOrder order)
	{
		if (!dialog_shown)
			return;
		// The order may start only in the spend's callback; Redraw shows the list as it stands at
		// this moment.
		co.ChooseOrderToProduct(order);
		Redraw();
	}

	private void OnCollectPressed()
	{
		if (!dialog_shown)
			return;
		if (co.CollectReadyCraftOrders())
			Redraw();
	}

	/// <summary>
	/// Counts down the running orders, twice a second.
	/// </summary>
	public static void Update()
	{
		if (!visible || me == null || me.scene == null)
			return;
		me.update_counter++;
		// Only every 30th call refreshes the rows.
		if (me.update_counter % 30 != 0)
			return;
		int i = 0;
		foreach (ProductionOrder po in me.co.craft_orders)
		{
			if (po.order == null)
				continue;
			// Running rows come first in items, so index i matches the i-th entry with an order.
			// Entries added since the last Redraw have no row and are skipped.
			if (i < me.items.Count)
				me.DrawRunning(me.items[i], po);
			i++;
		}
	}

	public virtual void OnMouseDown()
	{
	}

	public virtual void DoClose()
	{
		Close();
	}

	/// <summary>
	/// Removes the window at once, without the closing animation.
	/// </summary>
	public virtual void DoCloseImmidiate()
	{
		visible = false;
		// Sets the dialog flags and calls CloseDone directly, without going through Close.
		dialog_shown = true;
		closing_window = false;
		CloseDone();
	}

	public override void Close()
	{
		base.Close();
		visible = false;
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		items.Clear();
		visible = false;
		// me is cleared only if no newer window has taken it over.
		if (me == this)
			me = null;
	}
}
