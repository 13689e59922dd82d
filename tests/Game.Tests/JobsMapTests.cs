using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The map's jobs as a player does them on the main screen of a started game (start/Program.cs):
/// placing a building (rotate, cancel, not enough to pay), edit mode, roads, construction phases,
/// expansions and junk, and what walks and flies over the town. Each test is a new player's town
/// on a device of its own.
/// </summary>
public class JobsMapTests
{
	[Fact]
	public void PlacingRotatesCancelsWithNothingPaidAndIsRefusedWhenThePriceIsShort()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
			town.Run(nameof(PlaceRotateCancelRefuse));
	}

	[Fact]
	public void EditModeMovesOnlyToAFreeSpotSellsAfterConfirmingAndBuildsAgainFromTheInventory()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
			town.Run(nameof(EditMode));
	}

	[Fact]
	public void RoadDrawnAcrossAHouseGoesAroundItCancelClearsItApproveBuildsItForItsPrice()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
			town.Run(nameof(Roads));
	}

	[Fact]
	public void NewHouseBuildsOverItsPhaseTimeWithTheBuilderAndFinishesEarlyForCrystals()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
			town.Run(nameof(Construction));
	}

	[Fact]
	public void TheExpansionQuestUnlocksThePlotWhereJunkGrowsBetweenSessionsAndATapClearsItForItsPrice()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
		{
			var junk_on_plot = new int[1];
			town.Run(nameof(UnlockThePlotAndLeave), junk_on_plot);
			using (var next = GameOnDevice<JobsMapTests>.NotStarted())
				next.Run(nameof(JunkOnThePlotNextSession), town.device_dir, junk_on_plot[0]);
		}
	}

	[Fact]
	public void TownsfolkWalkBirdsFlyAndTheFairyCirclesTheBuildingTheArrowPointsAt()
	{
		using (var town = new GameOnDevice<JobsMapTests>())
			town.Run(nameof(LifeOverTheTown));
	}

	// The steps below run on a town's game, in its load context (GameOnDevice.Run).

	/// <summary>The shop opened from the HUD, a building's tile tapped: placing starts.</summary>
	static SOLRADORScene ChooseInShop(int all_id)
	{
		Tap(GameGUI.scene_main.GetElementByName("shop"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Tap(OnScreen("shop_item_").Single(s => s.temp_id == all_id).GetElementByName("button"));
		FramesUntil(() => GameGUI.shop == null && MainGame.building_object != null, 120, "placing");
		SOLRADORScene move = OnScreen("move_co").Single();
		FramesUntil(() => OnScreen(move.GetElementByName("ok")), 300, "placing buttons on screen");
		return move;
	}

	static Vector2 ScreenPoint(CityObject co)
	{
		Rect r = co.GetBoundingRect();
		return Camera.main.WorldToScreenPoint(new Vector3(r.center.x, r.y + r.height * 0.8f, 0));
	}

	/// <summary>
	/// Whether the building hint stands over a building: the building's upper point (where a tap
	/// finds it), in GUI units, within the box of what the hint shows.
	/// </summary>
	static bool HintOver(CityObject co)
	{
		SOLRADORScene hint = CityObjectHint.scene;
		List<SOLRADORElement> shown = hint.elements.Where(e => e.visible).ToList();
		Vector2 p = ScreenPoint(co);
		return Rect.MinMaxRect(hint.x + shown.Min(e => e.x), hint.y + shown.Min(e => e.y), hint.x + shown.Max(e => e.x + e.width), hint.y + shown.Max(e => e.y + e.height))
			.Contains(new Vector2(p.x, Screen.height - p.y) / MainGame.prefs.cam_size_divider);
	}

	/// <summary>The shortest finger's move from screen point p that covers the given map cells.</summary>
	static Vector2 PixelsFor(Vector2 p, Vector2 cells)
	{
		Vector2 o = GJIsoMouseInput.GetIsoCoordAtPixel(p.x, p.y);
		var moves = new List<Vector2>();
		for (int dx = -400; dx <= 400; dx += 4)
			for (int dy = -400; dy <= 400; dy += 4)
				if (GJIsoMouseInput.GetIsoCoordAtPixel(p.x + dx, p.y + dy) - o == cells)
					moves.Add(new Vector2(dx, dy));
		return moves.OrderBy(m => m.magnitude).First();
	}

	/// <summary>The screen point of a map cell, found from screen point p near it.</summary>
	static Vector2 CellPoint(Vector2 p, Vector2 cell)
	{
		return p + PixelsFor(p, cell - GJIsoMouseInput.GetIsoCoordAtPixel(p.x, p.y));
	}

	static void Drag(Vector2 from, Vector2 to)
	{
		StartProgram.Run(string.Format("drag {0:0} {1:0} {2:0} {3:0}", from.x, from.y, to.x, to.y));
		StartProgram.Frames(5);
	}

	static bool InArea(CityObject o, CityExpansionData area)
	{
		return o.x >= area.x && o.x < area.x + area.width && o.y >= area.y && o.y < area.y + area.height;
	}

	static bool Covers(CityObject b, float x, float y)
	{
		return x >= b.x && x < b.x + b.size_x && y >= b.y && y < b.y + b.size_y;
	}

	/// <summary>The first item of the screen listing that starts with what.</summary>
	static string Listed(string what)
	{
		return StartProgram.Screenshot().Split('\n').First(l => l.StartsWith(what));
	}

	/// <summary>Quest-complete windows that came are closed with their OK.</summary>
	static void CloseQuestsDone()
	{
		for (int i = 0; i < 20 && SOLRADOREngine.IsModal(); i++)
		{
			SOLRADORScene done = OnScreen("quest_complete").FirstOrDefault();
			if (done != null && !done.is_animating_window)
				Tap(done.GetElementByName("btn_ok"));
			StartProgram.Frames(10);
		}
		FramesUntil(() => !SOLRADOREngine.IsModal(), 30, "dialogs closed");
	}

	public static void PlaceRotateCancelRefuse()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		int coins = MainGame.player.resources.coins;
		int farms = map.map_farm.Count;

		SOLRADORScene move = ChooseInShop(202);
		CityObject farm = MainGame.building_object;
		int rotation = farm.rotation;
		Tap(move.GetElementByName("rotate"));
		Assert.Equal(rotation + 1, farm.rotation);
		Assert.Same(farm, MainGame.building_object);
		Tap(move.GetElementByName("cancel"));
		Assert.Null(MainGame.building_object);
		Assert.Empty(OnScreen("move_co"));
		Assert.Equal(farms, map.map_farm.Count);
		Assert.Equal(coins, MainGame.player.resources.coins);

		// OK pays the shop's price and the farm stands on a free spot.
		move = ChooseInShop(202);
		Tap(move.GetElementByName("ok"));
		Assert.Null(MainGame.building_object);
		Assert.Equal(farms + 1, map.map_farm.Count);
		Assert.Equal(coins - MainGame.game_data.GetCOD(202).shop_data.price.coins, MainGame.player.resources.coins);

		// The old well stands where the map puts it, and a bought one is paid for and stands too.
		Assert.Contains(map.GetObjectsOnMap(601), w => w.x == 96 && w.y == 100);
		coins = MainGame.player.resources.coins;
		MainGame.me.BuildCO(601);                      // as its tile in the shop's scrolled list does
		SOLRADORScene well = OnScreen("move_co").Single();
		FramesUntil(() => OnScreen(well.GetElementByName("ok")), 300, "placing buttons on screen");
		Tap(well.GetElementByName("ok"));
		Assert.Equal(2, map.GetObjectsOnMap(601).Count);
		Assert.Equal(coins - MainGame.game_data.GetCOD(601).shop_data.price.coins, MainGame.player.resources.coins);

		// With less than its price, OK places nothing and takes nothing: the bubble offers the
		// missing coins for crystals.
		MainGame.player.resources.coins = 10;
		move = ChooseInShop(202);
		Tap(move.GetElementByName("ok"));
		StartProgram.Frames(5);
		SOLRADORScene bubble = OnScreen("sp_bubble_1").Single();
		Assert.Equal(GJL.L("NOT_ENOUGH_RES"), Text(bubble, "b_head_txt"));
		Assert.NotNull(MainGame.building_object);
		Assert.Equal(farms + 1, map.map_farm.Count);
		Assert.Equal(10, MainGame.player.resources.coins);
		Assert.Null(EngineLoop.LastException);
	}

	public static void EditMode()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		CityObject farm = map.map_farm.Single();
		Vector2 was = new Vector2(farm.x, farm.y);
		Tap(GameGUI.scene_main.GetElementByName("edit"));
		SOLRADORScene menu = OnScreen("move_menu").Single();
		FramesUntil(() => !menu.is_playing, 60, "edit menu");
		Assert.True(WithinPanel(menu));                  // the edit bar on the screen, its buttons and close on it

		// Moving: dragged onto the castle, OK is refused; dragged a cell or so aside, OK puts it there.
		TapBuilding(farm);
		Assert.Same(farm, MainGame.building_object);
		SOLRADORScene move = OnScreen("move_co").Single();
		Drag(ScreenPoint(farm), ScreenPoint(map.castle));
		Assert.False(MainGame.building_object_can_be_built);
		Tap(move.GetElementByName("ok"));
		Assert.Same(farm, MainGame.building_object);
		Vector2 from = ScreenPoint(farm);
		Drag(from, from + PixelsFor(from, was + new Vector2(1, 0) - new Vector2(farm.x, farm.y)));
		Assert.True(MainGame.building_object_can_be_built);
		Tap(move.GetElementByName("ok"));
		Assert.Null(MainGame.building_object);
		Assert.NotEqual(was, new Vector2(farm.x, farm.y));
		Assert.True((was - new Vector2(farm.x, farm.y)).magnitude < 4);
		Assert.Contains(farm, map.map_farm);

		// Selling: the bulldozer, a tap, "keep" leaves it; "remove" takes it off the map.
		Tap(menu.GetElementByName("remove"));
		TapBuilding(farm);
		Tap(Shown("delete_co_dlg").GetElementByName("button_no"));
		FramesUntil(() => !OnScreen("delete_co_dlg").Any(), 60, "delete dialog closed");
		Assert.Contains(farm, map.map_farm);
		TapBuilding(farm);
		Tap(Shown("delete_co_dlg").GetElementByName("button"));
		FramesUntil(() => !OnScreen("delete_co_dlg").Any(), 60, "delete dialog closed");
		Assert.DoesNotContain(farm, map.map_farm);

		// Into the inventory: the bakery leaves the map as an item of its kind and phase.
		CityObject bakery = map.map_product.Single();
		int item = GameItem.ID_CITY_OBJECT * (bakery.build_step + 1) + bakery.id;
		int stored = MainGame.player.resources.GetItemsCount(item);
		Tap(menu.GetElementByName("inv"));
		TapBuilding(bakery);
		StartProgram.Frames(5);
		Assert.DoesNotContain(bakery, map.map_product);
		Assert.Equal(stored + 1, MainGame.player.resources.GetItemsCount(item));
		Tap(menu.GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("move_menu").Any(), 60, "edit mode closed");

		// Built again from the inventory: its tile places it, OK puts it on the map for the item.
		Tap(GameGUI.scene_main.GetElementByName("inventory"));
		WaitForAnimation(InventoryDialog.me.scene);
		Tap(OnScreen("inventory_item_").Single(t => t.temp_id == item).GetElementByName("button"));
		FramesUntil(() => MainGame.building_object != null && OnScreen("move_co").Any(), 120, "placing from the inventory");
		SOLRADORScene place = OnScreen("move_co").Single();
		FramesUntil(() => OnScreen(place.GetElementByName("ok")), 300, "placing buttons on screen");
		Tap(place.GetElementByName("ok"));
		Assert.Null(MainGame.building_object);
		Assert.Single(map.map_product);
		Assert.Equal(stored, MainGame.player.resources.GetItemsCount(item));
		Assert.Null(EngineLoop.LastException);
	}

	/// <summary>The shop's road tile (scrolled to) opens the road panel.</summary>
	static SOLRADORScene OpenRoadPanel()
	{
		Tap(GameGUI.scene_main.GetElementByName("shop"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Drag(new Vector2(500, 150), new Vector2(500, 450));
		FramesUntil(() => OnScreen(OnScreen("shop_item_").Single(t => t.temp_id == 9000).GetElementByName("button")), 60, "road tile");
		StartProgram.Frames(30);
		Tap(OnScreen("shop_item_").Single(t => t.temp_id == 9000).GetElementByName("button"));
		FramesUntil(() => MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_BUILDING_ROAD) && OnScreen("move_menu").Any(s => !s.is_playing), 120, "road panel");
		return OnScreen("move_menu").Single();
	}

	public static void Roads()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		int coins = MainGame.player.resources.coins;
		int roads = map.map_road.Count;
		CityObject house = map.map_pophouse.Single();
		Vector2 at = ScreenPoint(house);
		Vector2 from = new Vector2(house.x - 1, house.y + 1), to = new Vector2(house.x + house.size_x, house.y + 1);

		SOLRADORScene panel = OpenRoadPanel();
		for (int attempt = 0; attempt < 2; attempt++)
		{
			Drag(CellPoint(at, from), CellPoint(at, to));
			List<CORoad> way = map.road_builder.building_roads.SelectMany(r => r.road_way).ToList();
			Assert.Contains(way, r => r.x == from.x && r.y == from.y);
			Assert.Contains(way, r => r.x == to.x && r.y == to.y);
			Assert.DoesNotContain(way, r => Covers(house, r.x, r.y));
			Assert.True(way.Count > to.x - from.x + 1);
			if (attempt == 0)
			{
				// Cancel: the drawn road goes, nothing is paid; a new road can be drawn.
				Tap(panel.GetElementByName("remove"));
				Assert.Null(map.road_builder);
				Assert.Equal(roads, map.map_road.Count);
				Assert.Equal(coins, MainGame.player.resources.coins);
				FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("move_menu").Any(), 60, "HUD");
				panel = OpenRoadPanel();
				continue;
			}
			// Approve: every new cell is built and paid at the road's price.
			Tap(panel.GetElementByName("move"));
			Assert.Equal(roads + way.Count, map.map_road.Count);
			Assert.Equal(coins - way.Count * MainGame.game_data.GetCOD(9000).road_price.coins, MainGame.player.resources.coins);
			// Each cell has roads beside it, so none, not even a corner, keeps the lone cell's tile.
			Assert.DoesNotContain(way, r => r.id == 9000 && r.rotation == 0);
			FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("move_menu").Any(), 60, "HUD back");
		}
		// Out of road mode: a cottage placed next opens its quest's window.
		Tap(ChooseInShop(101).GetElementByName("ok"));
		Shown("quest_complete");
		Assert.Null(EngineLoop.LastException);
	}

	public static void Construction()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		Tap(ChooseInShop(101).GetElementByName("ok"));
		CityObject house = map.map_house.Last();
		Assert.False(house.build_is_in_progress);
		// The first quest (place a house) is done: its dialog is closed.
		Tap(Shown("quest_complete").GetElementByName("btn_ok"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("quest_complete").Any(), 120, "quest dialog closed");

		// Too few coins for the construction: the bubble sells the missing 30 for crystals, then
		// the construction is paid and starts.
		MainGame.player.resources.coins = 20;
		int cri = MainGame.player.resources.cri;
		TapAt(ListedCentre("sprite incomplete "));
		SOLRADORScene build = Shown("build_co");
		Assert.True(LiesOn(build, "btn_txt", "build") && LiesOn(build, "dtxt_2", "dbtn_2") && Beside(build, "txt_2", "icon_2") && WithinPanel(build));   // "Finish" and the crystal price on their buttons, the coins by their icon
		Tap(build.GetElementByName("build"));
		StartProgram.Frames(5);
		SOLRADORScene bubble = OnScreen("sp_bubble_1").Single();
		Assert.False(house.build_is_in_progress);
		Assert.Equal(20, MainGame.player.resources.coins);
		int price = BuyResBubble.GetCriPrice(new GameRes(30, 0, 0, 0, 0, 0));
		Assert.Equal(GJL.CHAR_CRI + " " + price, Text(bubble, "b_res_cri_txt"));
		Tap(bubble.GetElementByName("b_res_btn"));
		Assert.True(house.build_is_in_progress);
		Assert.Equal(0, MainGame.player.resources.coins);
		Assert.Equal(cri - price, MainGame.player.resources.cri);
		Assert.InRange(house.GetBuildLeftTime(), 9, 10);   // just started: 10 s, or 9 once a second has turned

		// The scaffolding shows; the builder walks from the castle to it, on screen, and works there.
		FramesUntil(() => BuildCOWindow.me == null && !OnScreen("build_co").Any() && !OnScreen("sp_bubble_1").Any(), 60, "build window and bubble closed");
		Assert.Contains("map house_build ", StartProgram.Screenshot());
		CharBuilder builder = map.map_moving_objs.OfType<CharBuilder>().Single();
		Vector2 goal = new Vector2(house.x + house.size_x, house.y);
		float far = (new Vector2(builder.x, builder.y) - goal).magnitude;
		string walking = Listed("map builder_");
		StartProgram.Frames(30);
		Assert.True((new Vector2(builder.x, builder.y) - goal).magnitude < far);
		Assert.NotEqual(walking, Listed("map builder_"));
		FramesUntil(() => StartProgram.Screenshot().Contains("map builder_work "), 150, "builder at work");
		Assert.True(house.build_is_in_progress);

		// The hint's crystal button finishes it at once: the next phase, its reward. The town's first
		// house built reaches the builder achievement, whose window pays a crystal back.
		int xp = MainGame.player.xp;
		cri = MainGame.player.resources.cri;
		Quest builder_ach = MainGame.player.achievments.quests.Single(q => q.id == 101);
		int ach_reward = builder_ach.ach_ready[0] == 0 ? builder_ach.description.objectives[0].obj_reward.cri : 0;
		Drag(ScreenPoint(house) + new Vector2(0, 150), new Vector2(Screen.width - 100, ScreenPoint(house).y + 150));   // the house near the screen's right edge
		TapBuilding(house);
		FramesUntil(() => CityObjectHint.me != null && !CityObjectHint.scene.is_animating_window, 60, "hint");
		// The hint stands over the house, all on the screen, its price on its button; a drag of the map
		// (the tutorial's hold keeps the hint up through it) takes the hint's button along with the house.
		SOLRADORScene hint = CityObjectHint.scene;
		Vector2 house_at = ScreenPoint(house), fasten_at = Play.ScreenPoint(hint.GetElementByName("btn_fasten"));
		Assert.True(hint.elements.Where(e => e.visible).All(e => hint.x + e.x >= 0 && hint.x + e.x + e.width <= Screen.width && hint.y + e.y >= 0 && hint.y + e.y + e.height <= Screen.height));   // all of the hint on the screen
		Assert.True(HintOver(house) && LiesOn(hint, "txt_crist", "btn_fasten") && hint.GetElementByName("up_header").is_text_field);   // the price on the button that takes the tap; the upgrade header a text
		Assert.True((ListedCentre("map house_idle ") - Play.ScreenPoint(hint.GetElementByName("icon"))).magnitude < 2);   // the cottage's picture in the icon
		Assert.True(Apart(hint.GetElementByName("icon").spr.GetComponentInChildren<tk2dSprite>().GetWorldRect(), Drawn(hint, "txt_header"), Drawn(hint, "txt_hint_desc")));   // the picture clear of the cottage's name and of the description below
		GameScript.win_only = "co_hint_btn";
		Drag(house_at + new Vector2(0, 150), house_at + new Vector2(-100, 150));
		Assert.True(house_at.x - ScreenPoint(house).x > 50 && (Play.ScreenPoint(hint.GetElementByName("btn_fasten")) - fasten_at - (ScreenPoint(house) - house_at)).magnitude < 2 && HintOver(house));
		Tap(CityObjectHint.scene.GetElementByName("btn_fasten"));
		FramesUntil(() => house.is_build && MainGame.player.resources.cri == cri - 1 + ach_reward, 150, "built and paid");
		Assert.Equal(xp + 10, MainGame.player.xp);
		Assert.Equal(1, house.build_step);
		FramesUntil(() => !map.map_moving_objs.OfType<CharBuilder>().Any(), 30, "builder gone");
		Assert.Null(EngineLoop.LastException);
	}

	public static void UnlockThePlotAndLeave(int[] junk_on_plot)
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		COExpansion plot = map.map_block.Cast<COExpansion>().First(b => b.expansion_id == 3);
		CityExpansionData area = MainGame.game_data.expansion_data.Single(e => e.expansion_id == 3);
		Assert.False(map.CheckPointBought((int)plot.x, (int)plot.y));

		// Without its quest the plot is only "locked"; with it, the quest dialog hands it in.
		TapBuilding(plot);
		FramesUntil(() => OnScreen("simple_window").Any(), 30, "locked land notice");
		Assert.Empty(OnScreen("quest"));
		SimpleWindow.me.OnClosePressed();
		FramesUntil(() => !OnScreen("simple_window").Any() && !SOLRADOREngine.IsModal(), 60, "notice closed");
		MainGame.player.quests.AddQuestByID(6);
		int xp = MainGame.player.xp;
		TapBuilding(plot);
		Assert.True(LiesOn(Shown("quest"), "bottom_btn_txt", "bottom_btn"));   // "Take reward" on its button
		Tap(Shown("quest").GetElementByName("bottom_btn"));
		FramesUntil(() => MainGame.player.quests.IsQuestComplete(6), 60, "quest handed in");
		Assert.DoesNotContain(map.map_block.Cast<COExpansion>(), b => b.expansion_id == 3);
		Assert.True(map.CheckPointBought((int)plot.x, (int)plot.y));
		Assert.Equal(xp + 20, MainGame.player.xp);
		FramesUntil(() => !OnScreen("quest").Any(), 120, "quest dialog closed");
		CloseQuestsDone();

		// A stone on open land: a tap pays its price and clears it over its phase time.
		COJunk stone = map.map_junk.OfType<COJunk>().First(j => j.data.all_id == 501 && map.CheckPointBought((int)j.x, (int)j.y));
		int coins = MainGame.player.resources.coins;
		TapBuilding(stone);
		StartProgram.Frames(5);
		Assert.True(stone.removing_is_in_progress);
		Assert.Equal(coins - stone.GetCurBuildPhase().price.coins, MainGame.player.resources.coins);
		FramesUntil(() => !map.map_junk.Contains(stone), 300, "stone cleared");

		// The player leaves; the next session starts a spawn period later.
		junk_on_plot[0] = map.map_junk.Count(j => InArea(j, area));
		int since = MainGame.player.unistorage.GetIntValueOrDefault("junk_time", 0);
		Assert.True(since > 0);
		MainGame.player.unistorage.SetValue("junk_time", (since - area.spawn_period).ToString());
		Assert.False(StartProgram.Run("quit"));
		Assert.Null(EngineLoop.LastException);
	}

	public static void JunkOnThePlotNextSession(string device_dir, int junk_on_plot)
	{
		OnDevice(device_dir);
		StartToMainScreen();
		PlayerMap map = MainGame.player.GetCurrentMap();
		CityExpansionData area = MainGame.game_data.expansion_data.Single(e => e.expansion_id == 3);

		// The spawn period's junk lies on the opened plot: a bush or a stone cleared by a tap.
		List<COJunk> grown = map.map_junk.OfType<COJunk>().Where(j => InArea(j, area)).Skip(junk_on_plot).ToList();
		Assert.Equal(area.spawn_count, grown.Count);
		Assert.All(grown, j => Assert.Contains(area.junk_to_spawn, s => (int)s.x == j.data.all_id));
		COJunk junk = grown[0];
		junk.ScrollMapToMe();
		StartProgram.Frames(30);
		int coins = MainGame.player.resources.coins;
		TapBuilding(junk);
		StartProgram.Frames(5);
		Assert.True(junk.removing_is_in_progress);
		Assert.Equal(coins - junk.GetCurBuildPhase().price.coins, MainGame.player.resources.coins);
		FramesUntil(() => !map.map_junk.Contains(junk), 300, "junk cleared");

		// The town's last junk, the rest cleared before: a tap clears it too (once the window of an
		// achievement the clearing reached is closed).
		foreach (SOLRADORScene w in OnScreen("achievement_new").ToList())
		{
			WaitForAnimation(w);
			Tap(w.GetElementByName("btn_share"));
		}
		FramesUntil(() => !SOLRADOREngine.IsModal(), 120, "achievement window closed");
		COJunk last = map.map_junk.OfType<COJunk>().First(j => map.CheckPointBought((int)j.x, (int)j.y));
		foreach (CityObject other in map.map_junk.Where(j => j != last).ToList())
			map.RemoveObject(other);
		last.ScrollMapToMe();
		StartProgram.Frames(30);
		TapBuilding(last);
		FramesUntil(() => !map.map_junk.Contains(last), 300, "last junk cleared");
		Assert.Null(EngineLoop.LastException);
	}

	public static void LifeOverTheTown()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		Func<string> birds = () => string.Join("\n", StartProgram.Screenshot().Split('\n').Where(l => l.StartsWith("sprite bird_") || l.StartsWith("sprite seagull_")));
		string birds_were = birds();

		// The village hall's townsman comes out (a few times in 500 frames: the frames are run
		// unpaced until he is there) and walks.
		for (int i = 0; i < 5000 && !map.map_moving_objs.Any(o => o.GetType() == typeof(CharWonderer)); i++)
			EngineLoop.RunFrame();
		FramesUntil(() => map.map_moving_objs.Any(o => o.GetType() == typeof(CharWonderer)), 5, "townsman");
		CityObject walker = map.map_moving_objs.First(o => o.GetType() == typeof(CharWonderer));
		Vector2 was = new Vector2(walker.x, walker.y);
		string listed = Listed("map walker_");
		StartProgram.Frames(30);
		Assert.NotEqual(was, new Vector2(walker.x, walker.y));
		Assert.NotEqual(listed, Listed("map walker_"));
		Assert.NotEqual(birds_were, birds());

		// A tutorial arrow on a building brings the fairy, which circles it.
		CityObject hall = map.map_pophouse.Single();
		GameGUI.ShowTutorialArrowOnCOID(hall.data.all_id);
		Assert.True(Fairy.visible);
		Vector2 centre = new Vector2(hall.bubble_pos.x, hall.bubble_pos.y + Fairy.ORBITING_Y_SHIFT);
		FieldInfo pos = typeof(Fairy).GetField("pos", BindingFlags.Instance | BindingFlags.NonPublic);
		var seen = new List<Vector2>();
		var seen_listed = new List<string>();
		for (int i = 0; i < 6; i++)
		{
			StartProgram.Frames(10);
			seen.Add((Vector2)pos.GetValue(Fairy.me));
			seen_listed.Add(StartProgram.Screenshot().Split('\n').Single(l => l.EndsWith("(Fairy Particle(Clone))")));
		}
		Assert.All(seen, p => Assert.True((p - centre).magnitude <= 90.5f));
		Assert.True(seen.Distinct().Count() > 3);
		Assert.True(seen_listed.Distinct().Count() > 3);

		// A window fades the birds out; they come back when it closes.
		Tap(GameGUI.scene_main.GetElementByName("ach"));
		Shown("achievement");
		SOLRADORScene builder = OnScreen("achieve_obj_").Single(r => Text(r, "txt_header") == "Builder");
		foreach (exSpriteFont t in new[] { "txt_header", "txt_main", "txt_pb" }.Select(n => builder.GetElementByName(n).go.GetComponent<exSpriteFont>()))
			Assert.Equal(t.GetWorldRect(), t.GetVisibleWorldRect());   // the builder's row's texts whole within the list's clip
		FramesUntil(() => birds() == "", 30, "birds faded out");
		Tap(OnScreen("achievement").Single().GetElementByName("close"));
		FramesUntil(() => birds() != "", 120, "birds back");
		Assert.Null(EngineLoop.LastException);
	}
}
