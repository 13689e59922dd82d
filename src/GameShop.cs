/*
 * Lists the shop's buildings as a grid of tiles in a clipped, scrollable area and turns a tap into
 * a build. The constructor collects and sorts the buildings, draws each tile in its fixed slot,
 * sets the clip rect and the scroll range, and scrolls to the tutorial building's row. Dragging
 * moves the rows directly, and after release the static Update lets the GJInertia pos carry the
 * scroll on. A tap only records the chosen id and closes the shop. Building starts in CloseDone,
 * so placement never begins while the shop is still on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The building shop (scene "scene_shop", one "shop_item" tile per building): the buildings of the
/// balance data that are sold in the shop, in GameData.shop_order, ITEM_COLS tiles a row, scrolled
/// up and down. A tile shows the name, the icon and the price of the building, or its lock. Tapping
/// an open tile closes the shop and starts placing the building (MainGame.BuildCO), or drawing a
/// road (MainGame.BuildRoad); the price is paid when the player approves the place.
/// </summary>
[Serializable]
public class GameShop : BigDialog
{
	[NonSerialized] public static GameShop me;
	[NonSerialized] public static bool shop_visible;

	[NonSerialized] public static int ITEMS_X = 26;
	[NonSerialized] public static int ITEMS_Y = 72;
	[NonSerialized] public static int ITEM_WIDTH = 350;
	[NonSerialized] public static int ITEM_HEIGHT = 245;
	[NonSerialized] public static int ITEM_COLS = 2;
	[NonSerialized] public static int ITEMS_CLIP_PADDING_X = 20;
	[NonSerialized] public static int ITEMS_CLIP_DX = 5;
	[NonSerialized] public static int RING_POS_X = -40;
	[NonSerialized] public static int RING_POS_Y;
	[NonSerialized] public static int SHOP_INFO_Y;
	[NonSerialized] public static bool WHEEL_IS_HORIZONTAL;

	[NonSerialized] private static SOLRADORScene item_prefab;

	private List<SOLRADORScene> items = new List<SOLRADORScene>();
	private List<CityObjectData> objs = new List<CityObjectData>();
	private SOLRADORScenesGroup all_items = new SOLRADORScenesGroup();
	private SOLRADORElement back;
	private Rect click_area;
	/// <summary>
	/// Scroll offset in pixels, snapped to whole rows by SetQuant in the constructor.
	/// </summary>
	private GJInertia pos = new GJInertia(2);
	private bool mouse_down;
	/// <summary>
	/// Set once a drag passes the move threshold; OnItemClicked ignores a tap that ends a drag, so
	/// scrolling never starts a build.
	/// </summary>
	private bool was_dragged;
	private bool closing;
	private Vector2 mouse_down_pos;
	private int tutorial_co_id;
	/// <summary>
	/// -1 while nothing has been chosen; CloseDone reads it once and resets it.
	/// </summary>
	private int build_after_close = -1;

	public GameShop(int tutorial_co_id)
	{
		me = this;
		this.tutorial_co_id = tutorial_co_id;

		DrawScene("scene_shop", false);
		// Without the scene the shop removes itself from GameGUI.shop and from me.
		if (scene == null)
		{
			GameGUI.shop = null;
			me = null;
			return;
		}
		back = scene.GetElementByName("back");
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("shop_item");

		scene.GetElementByName("txt_header").SetText(GJL.L("SHOP_HDR"));
		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);

		FillObjects();
		for (int i = 0; i < objs.Count; i++)
			DrawItem(i);

		// Starts with a tiny clip rect; OnWindowMoved replaces it right away and again on every
		// window move.
		all_items.SetClipRect(new Rect(0, 0, 1, 1));
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));

		// Ceiling division: 5 buildings in 2 columns make 3 rows.
		int rows = (objs.Count + ITEM_COLS - 1) / ITEM_COLS;
		int start_row = 0;
		// The last matching tile wins. With no match, for example when tutorial_co_id is -1, the
		// list starts at the top.
		for (int i = 0; i < objs.Count; i++)
		{
			if (objs[i].all_id == tutorial_co_id)
				start_row = i / ITEM_COLS;
		}
		pos.SetQuant(ITEM_HEIGHT, 6);
		// The range stops two rows before the end. With 7 buildings there are 4 rows, so the
		// scroll runs up to 2 × 245 = 490, and a tutorial building in row 3 is clamped to row 2.
		pos.SetRangeAndPos(0, Mathf.Max(0, rows - 2) * ITEM_HEIGHT, Mathf.Min(start_row, Mathf.Max(0, rows - 2)) * ITEM_HEIGHT);
		ScrollPane((int)pos.pos);

		StartAppearAnimation();
		shop_visible = true;
	}

	/// <summary>
	/// The buildings sold in the shop, in the shop order of the balance data.
	/// </summary>
	private void FillObjects()
	{
		objs.Clear();
		foreach (CityObjectData cod in CollectionViews.GetArray(MainGame.game_data.obj_data))
		{
			if (cod.all_in_shop)
				objs.Add(cod);
		}
		// The unsorted copy breaks ties, because List.Sort is not stable. Buildings with the same
		// shop position keep their order from obj_data.
		List<CityObjectData> sorted = new List<CityObjectData>(objs);
		ShopOrder order = MainGame.game_data.shop_order;
		objs.Sort(delegate(CityObjectData a, CityObjectData b)
		{
			int r = order.GetPosition(a.all_id).CompareTo(order.GetPosition(b.all_id));
			return r != 0 ? r : sorted.IndexOf(a).CompareTo(sorted.IndexOf(b));
		});
	}

	private void DrawItem(int n)
	{
		CityObjectData cod = objs[n];
		SOLRADORScene s = item_prefab.Clone();
		items.Add(s);
		scene.LinkScene(s);
		// Tile n goes to column n % 2 and row n / 2, so tile 3 sits at back.x + 26 + 350, back.y +
		// 72 + 245.
		SOLRADOREngine.DrawScene(s, back.x + ITEMS_X + (n % ITEM_COLS) * ITEM_WIDTH, back.y + ITEMS_Y + (n / ITEM_COLS) * ITEM_HEIGHT, 0.5f);
		s.CopyIndexCacheToPrefabScene(item_prefab);
		// ShowTutorialArrowAtItem finds the tutorial building's tile by this id.
		s.temp_id = cod.all_id;

		s.GetElementByName("txt_name").SetText(GJL.L(cod.all_name));
		s.GetElementByName("icon").SetSprite(cod.GetShopIcon());

		bool locked = cod.all_unlock_data != null && cod.all_unlock_data.IsLocked(MainGame.player);
		s.GetElementByName("lock").visible = locked;
		s.GetElementByName("lock_txt").visible = locked;
		s.GetElementByName("button").visible = !locked;
		if (locked && cod.all_unlock_data.last_lock_case != null)
			s.GetElementByName("lock_txt").SetText(cod.all_unlock_data.last_lock_case.lock_text);

		// Junk is priced by junk_buy_price and other buildings by their shop data. Only the first
		// resource of the price is drawn, and a missing or empty price shows the FREE text.
		GameRes price = cod.all_type == CityObject.T_JUNK ? cod.junk_buy_price : cod.shop_data.price;
		List<GameResDescription> desc = price != null ? price.GetResourcesDescription() : new List<GameResDescription>();
		if (desc.Count > 0)
			desc[0].DrawOnInterface(s, "price_icon", "txt_price");
		else
		{
			s.GetElementByName("price_icon").visible = false;
			s.GetElementByName("txt_price").SetText(GJL.L("FREE"));
		}

		int id = cod.all_id;
		s.AddListener("button", new CallableAction(delegate { OnItemClicked(id); }));
		all_items.Add(s);
	}

	private void OnItemClicked(int co_id)
	{
		if (!dialog_shown || was_dragged)
			return;
		// A scripted step may allow one building only.
		if (GameGUI.only_build_id != -1 && GameGUI.only_build_id != co_id)
			return;
		build_after_close = co_id;
		GameGUI.HideAllTutorialArrows();
		CloseShop();
	}

	protected override void ShowDone()
	{
		base.ShowDone();
		if (tutorial_co_id != -1)
			ShowTutorialArrowAtItem(tutorial_co_id);
	}

	private void ShowTutorialArrowAtItem(int co_id)
	{
		if (GameGUI.tutorial_arrow_spr == null)
			return;
		foreach (SOLRADORScene s in items)
		{
			if (s.temp_id != co_id)
				continue;
			exSprite g = s.GetElementByName("button").spr;
			GameGUI.tutorial_arrow_spr.GetComponent<Renderer>().enabled = true;
			GameGUI.tutorial_arrow_spr.transform.position = g.transform.position + new Vector3(g.width / 2, -g.height / 2, -14);
			// Added to the tile group's clipping, so the arrow is cut off with the tiles as they
			// scroll.
			all_items.AddSpriteToClipping(GameGUI.tutorial_arrow_spr);
			BlackHole.OnTutorialArrowShown();
			return;
		}
	}

	private void OnWindowMoved()
	{
		// The clip rect follows the back element's world position, widened by the padding on both
		// sides and starting ITEMS_Y below its top.
		Rect area = new Rect(back.go.transform.position.x + ITEMS_CLIP_DX - ITEMS_CLIP_PADDING_X, back.go.transform.position.y - ITEMS_Y,
			back.width + 2 * ITEMS_CLIP_PADDING_X, back.height - ITEMS_Y);
		all_items.ChangeClipRect(area);
	}

	private void ScrollPane(int yy)
	{
		for (int n = 0; n < items.Count; n++)
		{
			// Every row moves up by the scroll offset: at yy 245, row 1 sits where row 0 was.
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
			// Stores the press point minus the current offset, so in OnMouseMove the drag distance
			// plus the old offset becomes the new offset.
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
		// pos follows the finger, so Update carries on from here after release.
		pos.pos = delta.y;
	}

	public static void Update()
	{
		if (!shop_visible || me == null)
			return;
		// While the finger is down, the drag moves the rows; afterwards the pane moves only when
		// pos.Update reports a change.
		if (!me.mouse_down && me.pos.Update())
			me.ScrollPane((int)me.pos.pos);
	}

	public virtual void CloseShop()
	{
		Close();
	}

	public override void Close()
	{
		// Set before the base close so that new presses and drags are ignored during the closing
		// animation.
		closing = true;
		base.Close();
		shop_visible = false;
	}

	protected override void CloseDone()
	{
		// The arrow is taken out of clipping before the group is destroyed.
		all_items.RemoveSpriteFromClipping(GameGUI.tutorial_arrow_spr);
		base.CloseDone();
		all_items.Destroy();
		shop_visible = false;
		me = null;
		GameGUI.shop = null;
		// Runs after the window has gone, so the building's placement starts over the map.
		if (build_after_close != -1)
		{
			int id = build_after_close;
			build_after_close = -1;
			// A road is drawn by a drag (the road panel); any other building is placed.
			if (MainGame.game_data.GetCOD(id).all_type == CityObject.T_ROAD)
				MainGame.me.BuildRoad(id);
			else
				MainGame.me.BuildCO(id);
		}
	}
}
