/*
 * Shows the items the player holds as a scrollable grid and turns a stored building back into a
 * placement. DrawItems rebuilds the whole grid from player.resources.items, skipping zero counts
 * and items hidden from the inventory, and scrolls back to the top. The public static Redraw does
 * the same while the dialog is open. Scrolling works as in the shop, through the mouse handlers
 * and the static Update with the GJInertia pos. Tapping a building only records the item id and
 * closes; CloseDone then calls BuildFromInventory, which splits the id into building and phase and
 * starts placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory (scene "inventory", one "inventory_item" tile per kind of item the player holds),
/// ITEM_COLS tiles a row, scrolled up and down. A stored building (item id from
/// GameItem.ID_CITY_OBJECT up) is built again from its tile: the dialog closes and the building is
/// placed in the phase it was stored in (MainGame.build_from_inventory); placing it uses up the
/// item. Other items show their description. Timed items show the time they have left.
/// </summary>
[Serializable]
public class InventoryDialog : BigDialog
{
	[NonSerialized] public static InventoryDialog me;
	[NonSerialized] public static bool visible;

	[NonSerialized] public static int ITEMS_X = 2;
	[NonSerialized] public static int ITEMS_Y = 48;
	[NonSerialized] public static int ITEM_WIDTH = 235;
	[NonSerialized] public static int ITEM_HEIGHT = 228;
	[NonSerialized] public static int ITEM_COLS = 3;
	[NonSerialized] public static int ITEMS_X_RECT_PADDING = 10;
	/// <summary>
	/// Trims the bottom of the clip rect.
	/// </summary>
	[NonSerialized] public static int CUT_RECT_PADDING = 26;
	[NonSerialized] public static int RING_POS_X = -50;
	[NonSerialized] public static int RING_POS_Y = 68;
	[NonSerialized] public static int WHEEL_CAT_ADJUST = 2;
	[NonSerialized] public static bool WHEEL_IS_HORIZONTAL;

	[NonSerialized] private static SOLRADORScene item_prefab;

	private List<SOLRADORScene> items = new List<SOLRADORScene>();
	private List<ItemsCount> objs = new List<ItemsCount>();
	private SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();
	private SOLRADORElement back;
	private Rect click_area;
	private GJInertia pos = new GJInertia(2);
	private bool mouse_down;
	private bool was_dragged;
	private bool closing;
	private Vector2 mouse_down_pos;
	/// <summary>
	/// Either an item id or a bare building id; ShowTutorialArrowAtItem matches both.
	/// </summary>
	private int tutorial_id;
	private int build_after_close = -1;

	public InventoryDialog(int tutorial_id)
	{
		me = this;
		this.tutorial_id = tutorial_id;

		DrawScene("inventory", false);
		if (scene == null)
		{
			GameGUI.inv = null;
			me = null;
			return;
		}
		back = scene.GetElementByName("back");
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("inventory_item");

		scene.GetElementByName("txt_header").SetText(GJL.L("INVENTORY_HDR"));
		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);

		// The clip rect is set before DrawItems adds tiles to the group.
		all_items.SetClipRect(new Rect(0, 0, 1, 1));
		DrawItems();
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));

		StartAppearAnimation();
		visible = true;
	}

	/// <summary>
	/// Redraws the open inventory, e.g. when a timed item runs out.
	/// </summary>
	public static void Redraw()
	{
		// Does nothing without an open scene or once closing has started.
		if (me == null || me.scene == null || me.closing)
			return;
		me.DrawItems();
	}

	private void DrawItems()
	{
		// Tiles leave the clip group as well as the scene, so all_items only ever holds the
		// current tiles.
		foreach (SOLRADORScene s in items)
		{
			all_items.Remove(s);
			scene.UnlinkScene(s);
			SOLRADOREngine.RemoveScene(s);
		}
		items.Clear();
		objs.Clear();

		foreach (ItemsCount ic in CollectionViews.GetArray(MainGame.player.resources.items))
		{
			if (ic.count <= 0)
				continue;
			GameItem it = ic.GetItem();
			// Items carrying the INVIS_INVENTORY bit, or with no item data, get no tile.
			if (it == null || (it.invisibility & GameItem.INVIS_INVENTORY) != 0)
				continue;
			objs.Add(ic);
		}

		scene.GetElementByName("mid_text").visible = objs.Count == 0;
		if (objs.Count == 0)
			scene.GetElementByName("mid_text").SetText(GJL.L("INVENTORY_EMPTY"));

		for (int i = 0; i < objs.Count; i++)
			DrawItem(i);

		int rows = (objs.Count + ITEM_COLS - 1) / ITEM_COLS;
		pos.SetQuant(ITEM_HEIGHT, 6);
		// 7 items in 3 columns make 3 rows, so the range runs from 0 to 228. Every rebuild goes
		// back to the top.
		pos.SetRangeAndPos(0, Mathf.Max(0, rows - 2) * ITEM_HEIGHT, 0);
		ScrollPane(0);
	}

	private void DrawItem(int n)
	{
		ItemsCount ic = objs[n];
		GameItem it = ic.GetItem();
		SOLRADORScene s = item_prefab.Clone();
		items.Add(s);
		scene.LinkScene(s);
		SOLRADOREngine.DrawScene(s, back.x + ITEMS_X + (n % ITEM_COLS) * ITEM_WIDTH, back.y + ITEMS_Y + (n / ITEM_COLS) * ITEM_HEIGHT, 0.5f);
		s.CopyIndexCacheToPrefabScene(item_prefab);
		s.temp_id = it.id;

		// A stored building shows the building's name and shop icon, and its button offers to
		// build instead of showing info.
		CityObjectData cod = it.is_city_object ? MainGame.game_data.GetCOD(it.city_object_id) : null;
		s.GetElementByName("txt_name").SetText(cod != null ? GJL.L(cod.all_name) : GJL.L(it.name));
		s.GetElementByName("icon").SetSprite(cod != null ? cod.GetShopIcon() : it.icon);
		s.GetElementByName("txt_count").SetText("x" + ic.count);
		s.GetElementByName("txt_button").SetText(cod != null ? GJL.L("INV_BUILD") : GJL.L("INFO"));

		// Only items with a life_time ask for their time left; the timer stays hidden when that
		// time is 0 or less.
		int left = it.life_time > 0 ? MainGame.player.items_time.GetItemTimeLeft(it.id, 1) : -1;
		s.GetElementByName("txt_timer").visible = left > 0;
		if (left > 0)
			s.GetElementByName("txt_timer").SetText(GameGUI.FormatTime(left));

		int id = it.id;
		s.AddListener("button", new CallableAction(delegate { OnItemClicked(id); }));
		all_items.Add(s);
	}

	private void OnItemClicked(int item_id)
	{
		if (!dialog_shown || was_dragged)
			return;
		GameItem it = MainGame.game_data.GetItem(item_id);
		if (it == null)
			return;
		// Other items open their info, and the dialog stays open.
		if (!it.is_city_object)
		{
			GameRes.ShowInfo(item_id, null);
			return;
		}
		// The count is checked again at tap time, so an item used up since the last draw does not
		// start a build.
		if (MainGame.player.resources.GetItemsCount(item_id) <= 0)
			return;
		build_after_close = item_id;
		GameGUI.HideAllTutorialArrows();
		Close();
	}

	/// <summary>
	/// Places the stored building: item id = all_id + ID_CITY_OBJECT * (phase + 1).
	/// </summary>
	private static void BuildFromInventory(int item_id)
	{
		// Writing K for ID_CITY_OBJECT, the item id 3K + 15 gives building 15 and phase 2.
		int co_id = item_id % GameItem.ID_CITY_OBJECT;
		int phase = item_id / GameItem.ID_CITY_OBJECT - 1;
		// The global state and the inventory flag are set before BuildCO starts placement.
		MainGame.SetGlobalState(MainGame.GSTATE_INV_BUILDING);
		MainGame.build_from_inventory = true;
		MainGame.me.BuildCO(co_id);
		// BuildCO resets the phase, so it is set after it; the placed building and its price read
		// it from here.
		MainGame.build_from_inv_phase = phase;
		// If BuildCO created a building to place, it is shown at the stored phase.
		if (MainGame.building_object != null)
			MainGame.building_object.build_step = phase;
	}

	protected override void ShowDone()
	{
		base.ShowDone();
		if (tutorial_id != -1)
			ShowTutorialArrowAtItem(tutorial_id);
	}

	private void ShowTutorialArrowAtItem(int id)
	{
		if (GameGUI.tutorial_arrow_spr == null)
			return;
		foreach (SOLRADORScene s in items)
		{
			// A tile matches its full item id, or the building id left after removing the
			// ID_CITY_OBJECT multiple.
			if (s.temp_id != id && s.temp_id % GameItem.ID_CITY_OBJECT != id)
				continue;
			exSprite g = s.GetElementByName("button").spr;
			GameGUI.tutorial_arrow_spr.GetComponent<Renderer>().enabled = true;
			// Placed one arrow height lower than in the shop.
			GameGUI.tutorial_arrow_spr.transform.position = g.transform.position + new Vector3(g.width / 2, -g.height / 2 - GameGUI.tutorial_arrow_spr.height, -14);
			all_items.AddSpriteToClipping(GameGUI.tutorial_arrow_spr);
			BlackHole.OnTutorialArrowShown();
			return;
		}
	}

	private void OnWindowMoved()
	{
		// Widened by ITEMS_X_RECT_PADDING on each side and shortened at the bottom by
		// CUT_RECT_PADDING.
		Rect area = new Rect(back.go.transform.position.x - ITEMS_X_RECT_PADDING, back.go.transform.position.y - ITEMS_Y,
			back.width + 2 * ITEMS_X_RECT_PADDING, back.height - ITEMS_Y - CUT_RECT_PADDING);
		all_items.ChangeClipRect(area);
	}

	private void ScrollPane(int yy)
	{
		for (int n = 0; n < items.Count; n++)
		{
			items[n].draw_offset_y = (int)(back.y + ITEMS_Y - yy + (n / ITEM_COLS) * ITEM_HEIGHT);
			items[n].UpdatePosition();
		}
		scene.UpdatePosition();
	}

	public virtual void OnMouseDown()
	{
		if (closing)
			return;
		Vector2 p = SOLRADOREngine.MousePos();
		if (click_area.Contains(p))
		{
			mouse_down = true;
			was_dragged = false;
			// As in the shop, the current offset is subtracted so that a drag continues from where
			// the list stands.
			mouse_down_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y - pos.pos);
		}
	}

	public virtual void OnMouseUp()
	{
		mouse_down = false;
		pos.MouseUp();
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (closing || !mouse_down)
			return;
		Vector2 delta = new Vector2(x, y) - mouse_down_pos;
		if (delta.magnitude >= GJMouseInput.MOVE_TRESHOLD)
			was_dragged = true;
		if (!was_dragged)
			return;
		ScrollPane((int)delta.y);
		pos.pos = delta.y;
	}

	public static void Update()
	{
		if (!visible || me == null)
			return;
		if (!me.mouse_down && me.pos.Update())
			me.ScrollPane((int)me.pos.pos);
	}

	public override void Close()
	{
		closing = true;
		base.Close();
		visible = false;
	}

	protected override void CloseDone()
	{
		// The arrow is taken out of clipping before the group is destroyed.
		all_items.RemoveSpriteFromClipping(GameGUI.tutorial_arrow_spr);
		base.CloseDone();
		all_items.Destroy();
		visible = false;
		me = null;
		GameGUI.inv = null;
		// Placement starts only after the dialog is gone, and build_after_close is reset first so
		// it runs once.
		if (build_after_close != -1)
		{
			int id = build_after_close;
			build_after_close = -1;
			BuildFromInventory(id);
		}
	}
}
