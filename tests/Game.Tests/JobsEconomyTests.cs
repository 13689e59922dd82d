using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The economy as a player runs it on the main screen of a started game (start/Program.cs):
/// production orders, rent, decorations, charms, mini events, the castle book, the market and
/// buying what is missing, by taps on what the screen shows.
/// </summary>
public class JobsEconomyTests : IClassFixture<GameOnDevice<JobsEconomyTests>>, IDisposable
{
	readonly GameOnDevice<JobsEconomyTests> town;

	public JobsEconomyTests(GameOnDevice<JobsEconomyTests> town)
	{
		this.town = town;
	}

	public void Dispose()
	{
		town.Run(nameof(BackToMainScreen));
	}

	[Fact]
	public void OrderStartedInItsWindowIsSpedUpWithACrystalCollectedByATapAndRefusedWithoutFood() { town.Run(nameof(Production)); }

	[Fact]
	public void RentRipensAndIsCollectedDecorShowsItsHintCharmIsLiftedAndTheMiniEventPaid() { town.Run(nameof(RentDecorCharmMiniEvent)); }

	[Fact]
	public void CastleBookCollectsTaxUpgradesStorageAndTheCastleQuestUpgradesTheCastle() { town.Run(nameof(CastleBookAndUpgrade)); }

	[Fact]
	public void MarketBubbleCountsOrdersRefreshChargesACrystalALackingSaleIsRefusedAndAFullStorageAsks() { town.Run(nameof(Market)); }

	[Fact]
	public void APlacingShortOfCoinsBuysThemWithCrystalsAndACrystalPriceIsPaidOnceConfirmed() { town.Run(nameof(CrystalSpend)); }

	// The steps below run on the town's game, in its load context (GameOnDevice.Run).

	/// <summary>What a failed test left: open windows and hints are closed.</summary>
	public static void BackToMainScreen()
	{
		CloseDialogs(OrdersWindow.me, MarketDialog.me, CastleBook.me);
		if (SimpleWindow.me != null)
			SimpleWindow.me.OnClosePressed();
		if (SideFairyBubble.me != null)
			SideFairyBubble.CloseAny();
		CityObjectHint.HideImmidiate();
		StartProgram.Frames(30);
	}

	static SOLRADORScene Scene(string name)
	{
		return OnScreen(name).Single();
	}

	/// <summary>The market's pop-up with the text is listed on screen by the tile's button.</summary>
	static void PopupBy(SOLRADORScene tile, string text)
	{
		Assert.InRange((ListedCentre("text \"" + text + "\" ") - ScreenPoint(tile.GetElementByName("button"))).magnitude, 0, 40);
	}

	/// <summary>Frames until the drops of a collect have flown and been picked up.</summary>
	static void DropsLand()
	{
		FramesUntil(() => GJIsoEngine.drop_on_scene.Count == 0 && DropObject.total_drops.IsResEmpty(), 300, "drops picked up");
	}

	public static void Production()
	{
		Player p = MainGame.player;
		p.resources.food = 30;
		COProduct bakery = (COProduct)p.GetCurrentMap().GetObjectsOnMap(201)[0];
		int coins = p.coins, cri = p.resources.cri, bread = p.resources.GetItemsCount(1);

		// A tap opens its orders window; the bread tile's button pays and starts it.
		TapBuilding(bakery);
		FramesUntil(() => OrdersWindow.me != null, 30, "orders window");
		WaitForAnimation(OrdersWindow.me.scene);
		SOLRADORScene tile = OnScreen("co_order_item_").Single(t => t.visible && t.temp_id == 1);
		Assert.True(LiesOn(tile, "txt_button_order", "button_order") && Beside(tile, "txt_income2", "icon_income") && Beside(tile, "price_txt_1", "price_i_1") && WithinPanel(tile, OrdersWindow.me.scene) && WithinPanel(OrdersWindow.me.scene));   // "Start" on its button, the income and the price by their icons
		Assert.True(OnScreen("co_order_item_").Single(t => t.visible && Text(t, "txt_name") == GJL.L("ORDER_PIE")) is var pie && Beside(pie, "price_txt_2", "price_i_2") && Apart(Drawn(pie, "price_i_1"), Drawn(pie, "price_txt_1"), Drawn(pie, "price_i_2"), Drawn(pie, "price_txt_2"), Drawn(pie, "price_i_5")));   // the pie's wheat by its icon; its price row's icons, counts and the blank fifth slot apart
		Tap(tile.GetElementByName("button_order"));
		Assert.True(bakery.product_in_progress);
		Assert.Equal(28, p.food);
		FramesUntil(() => OrdersWindow.me == null, 60, "orders window closed");

		// While it bakes a tap shows its hint; the crystal button finishes it at once.
		TapBuilding(bakery);
		FramesUntil(() => CityObjectHint.scene != null, 30, "hint");
		WaitForAnimation(CityObjectHint.scene);
		Assert.Equal(GJL.CHAR_CRI + " 1", CityObjectHint.scene.GetElementByName("txt_crist").txt.text);
		Tap(CityObjectHint.scene.GetElementByName("btn_fasten"));
		Assert.Equal(cri - 1, p.resources.cri);
		FramesUntil(() => bakery.product_is_ready && CityObjectHint.scene == null, 60, "order ready");

		// The ready bubble's tap collects: the drops fall; a tap on the coins takes them at once
		// (before their self-pickup), and the order's yield lands.
		TapBuilding(bakery);
		StartProgram.Frames(40);
		TapAt(ListedCentre("sprite drop_coins"));
		Assert.Equal(coins + 10, p.coins);
		DropsLand();
		Assert.False(bakery.product_is_ready);
		Assert.Equal(coins + 10, p.coins);
		Assert.Equal(bread + 1, p.resources.GetItemsCount(1));

		// Without the food for it the order is refused; the bubble buys what is missing.
		p.resources.food = 1;
		TapBuilding(bakery);
		FramesUntil(() => OrdersWindow.me != null, 30, "orders window");
		WaitForAnimation(OrdersWindow.me.scene);
		Tap(OnScreen("co_order_item_").Single(t => t.visible && t.temp_id == 1).GetElementByName("button_order"));
		Assert.False(bakery.product_in_progress);
		Assert.Equal(1, p.food);
		var bubble = Assert.IsType<BuyResBubble>(SideFairyBubble.me);
		Assert.Equal(1, bubble.res_to_buy.food);
		Tap(Scene("sp_bubble_1").GetElementByName("b_res_btn"));
		Assert.True(bakery.product_in_progress);
		Assert.Equal(0, p.food);
		Assert.Equal(cri - 1 - bubble.price.cri, p.resources.cri);
		Assert.Null(EngineLoop.LastException);
	}

	public static void RentDecorCharmMiniEvent()
	{
		Player p = MainGame.player;
		p.resources.food = 30;
		PlayerMap map = p.GetCurrentMap();
		COHouse house = (COHouse)map.map_house[0];
		CityObjectPhase phase = house.GetCurBuildPhase();
		phase.house_rent_time = 3;
		phase.all_uncharm_time = 1;
		house.rent_start_time = GJCommon.current_timestamp;
		int coins = p.coins, xp = p.xp, food = p.food;

		// Still ripening: the hint tells so; when the rent is ripe the hint goes and the orb shows.
		TapBuilding(house);
		FramesUntil(() => CityObjectHint.scene != null, 30, "hint");
		Assert.Equal(GJL.L("HINT_RENT"), CityObjectHint.scene.GetElementByName("txt_hint_desc").txt.text.Replace("\n", " "));
		FramesUntil(() => house.rent_ready && CityObjectHint.scene == null, 150, "rent ripe");
		TapBuilding(house);
		Assert.False(house.rent_ready);
		phase.house_rent_time = 1000;                     // no new orb over the flower bed
		DropsLand();
		Assert.Equal(coins + 15 + 1, p.coins);           // the flower bed beside it adds 10%
		Assert.Equal(xp + 2, p.xp);

		// The flower bed tells its bonus.
		TapBuilding(map.map_decor.First(d => d.data.all_id == 401));
		FramesUntil(() => SimpleWindow.me != null, 30, "decoration hint");
		Assert.Equal(GJL.L("HINT_DECOR"), Scene("simple_window").GetElementByName("text").txt.text.Replace("\n", " "));
		SimpleWindow.me.OnClosePressed();
		FramesUntil(() => !OnScreen("simple_window").Any(), 60, "hint closed");

		// Left idle the house falls asleep; its dialog pays the food and a ring wakes it up.
		house.last_action_time -= 1000;
		FramesUntil(() => house.is_charmed, 10, "charmed");
		TapBuilding(house);
		FramesUntil(() => UncharmDialog.me != null, 30, "uncharm dialog");
		WaitForAnimation(UncharmDialog.scene_uncharm);
		Assert.True(LiesOn(UncharmDialog.scene_uncharm, "txt_button", "button") && Beside(UncharmDialog.scene_uncharm, "price_txt_1", "price_i_1") && WithinPanel(UncharmDialog.scene_uncharm));
		Tap(UncharmDialog.scene_uncharm.GetElementByName("button"));
		Assert.Equal(food - 5, p.food);
		Assert.True(house.uncharm_processing);
		FramesUntil(() => !house.is_charmed, 150, "awake");
		DropsLand();
		Assert.Equal(xp + 2 + 5, p.xp);

		// The village hall's mini event: its window takes the food and pays its reward.
		COPopHouse hall = (COPopHouse)map.map_pophouse[0];
		if (hall.cur_minievent == null)
			hall.next_event_time = GJCommon.current_timestamp;
		FramesUntil(() => hall.cur_minievent != null, 10, "mini event");
		TapBuilding(hall);
		FramesUntil(() => SimpleWindow.me != null, 30, "mini event window");
		WaitForAnimation(Scene("simple_window"));
		Assert.Equal(GJL.L("MINIEVENT_1"), Text(Scene("simple_window"), "item_header"));   // its text and need: 3 food
		Assert.Equal("3", Text(Scene("simple_window"), "item_name"));
		Assert.True(Beside(Scene("simple_window"), "item_name", "item_icon") && LiesOn(Scene("simple_window"), "txt_button", "button") && LiesOn(Scene("simple_window"), "item_name", "item_back"));
		Assert.Contains(StartProgram.Screenshot().Split('\n'), l => l.StartsWith("sprite res_food ") && l.EndsWith("(GUI item item_icon)"));
		Tap(Scene("simple_window").GetElementByName("button"));
		Assert.Equal(food - 5 - 3, p.food);
		DropsLand();
		Assert.Equal(coins + 15 + 1 + 20, p.coins);
		Assert.Null(EngineLoop.LastException);
	}

	public static void CastleBookAndUpgrade()
	{
		Player p = MainGame.player;
		p.resources.coins = Math.Max(p.coins, 400);
		p.resources.wood = 20;
		int coins = p.coins;

		// The book shows the kingdom's figures; a full treasury's tax is paid in gold.
		p.tax_start_time -= 1000;
		FramesUntil(() => StartProgram.Screenshot().Contains("\nsprite castle_orb "), 30, "the tax bubble over the castle");
		Tap(GameGUI.scene_main.GetElementByName("castle"));
		FramesUntil(() => CastleBook.me != null, 30, "castle book");
		SOLRADORScene book = CastleBook.me.scene;
		WaitForAnimation(book);
		Assert.DoesNotContain(GJL.L("TUT_1_HDR"), StartProgram.Screenshot());   // no text of the closed welcome window
		Assert.Equal("1", book.GetElementByName("txt_L_1_2").txt.text);
		Assert.Equal(p.GetNumberOfBuildings().ToString(), book.GetElementByName("txt_L_2_2").txt.text);
		Assert.True(p.is_tax_ready);
		Tap(book.GetElementByName("take_away"));
		Assert.False(p.is_tax_ready);
		CastleBook.me.Close();
		FramesUntil(() => !OnScreen("castle_book").Any(), 120, "book closed");
		DropsLand();                                      // the map waits while the book is open
		Assert.Equal(coins + p.castle_chest.income.coins, p.coins);

		// At level 2 the storage can grow: its dialog charges its price and raises the level.
		p.cur_level = 2;
		coins = p.coins;
		Tap(GameGUI.scene_main.GetElementByName("castle"));
		FramesUntil(() => CastleBook.me != null && !CastleBook.me.scene.is_animating_window, 60, "castle book");
		Assert.True(LiesOn(CastleBook.me.scene, "txt_take_away", "take_away") && LiesOn(CastleBook.me.scene, "txt_expansion", "expansion") && Beside(CastleBook.me.scene, "stor_txt_1", "stor_i_1") && WithinPanel(CastleBook.me.scene));
		Assert.Equal(GJL.L("CBOOK_STORAGE_HEADER"), Text(CastleBook.me.scene, "stor_header"));   // the storage page's header shows
		Tap(CastleBook.me.scene.GetElementByName("expansion"));
		FramesUntil(() => StorageUp.me != null, 30, "storage up");
		WaitForAnimation(StorageUp.me.scene);
		Assert.True(LiesOn(StorageUp.me.scene, "txt_button", "button") && Beside(StorageUp.me.scene, "price_txt_1", "price_i_1") && Beside(StorageUp.me.scene, "price_txt_2", "price_i_2") && WithinPanel(StorageUp.me.scene));
		Tap(StorageUp.me.scene.GetElementByName("button"));
		Assert.Equal(1, p.cur_storage_lvl);
		Assert.Equal(coins - 100, p.coins);
		Assert.Equal(20 - 10, p.wood);
		BackToMainScreen();

		// More than the storage holds asks first; "take anyway" takes it.
		bool taken = false;
		p.TryStorage(new GameRes(0, 1000, 0, 0, 0, 0), () => taken = true, null);
		FramesUntil(() => GetOverStorageDlg.shown && !Scene("delete_co_dlg").is_animating_window, 60, "storage full");
		Assert.False(taken);
		Tap(Scene("delete_co_dlg").GetElementByName("button_no"));
		Assert.True(taken);
		Assert.False(GetOverStorageDlg.shown);

		// The castle quest done: its cinematic, the castle-up window and the next castle.
		Quest q = p.quests.IsQuestActive(7) ? p.quests.GetQuest(7) : p.quests.AddQuestByID(7);
		Assert.NotNull(q);
		// A second village hall (built at once) brings the people it asks for.
		p.PlaceObjectForBuild(102, new Vector2(82, 82));
		p.FinishObjectForBuild();
		CityObject hall = p.GetCurrentMap().GetObjectsOnMap(102).Last();
		p.SpendRes(null, hall.GetBuildPhase1Price(), hall.StartBuildPhase);
		hall.FastBuild();
		FramesUntil(() => hall.is_build_ready && p.population >= 5, 60, "second hall");
		Assert.True(p.coins >= 200);
		// (The new hall may have reached an achievement and the chest a level: their windows are closed first.)
		StartProgram.Frames(30);
		foreach (string window in new[] { "achievement_new", "chest_up" })
			foreach (SOLRADORScene w in OnScreen(window))
			{
				WaitForAnimation(w);
				Tap(w.GetElementByName("btn_share"));
				StartProgram.Frames(30);
			}
		FramesUntil(() => !OnScreen("achievement_new").Any() && !OnScreen("chest_up").Any() && !SOLRADOREngine.IsModal(), 120, "achievement window closed");
		Tap(GameGUI.scene_main.GetElementByName("castle"));
		FramesUntil(() => CastleBook.me != null && !CastleBook.me.scene.is_animating_window, 60, "castle book");
		Tap(CastleBook.me.scene.GetElementByName("improve"));
		FramesUntil(() => BigDialog.current is UpgradeCastleDialog && !BigDialog.current.scene.is_animating_window, 120, "castle quest window");
		Tap(BigDialog.current.scene.GetElementByName("bottom_btn"));
		FramesUntil(() => p.quests.IsQuestComplete(7), 60, "castle quest done");
		FramesUntil(() => { QuestCompleteDialog.me?.Close(); return QuestCompleteDialog.me == null; }, 120, "quest complete closed");
		FramesUntil(() => OnScreen("level_up").Any(), 600, "castle-up window");
		Assert.Equal(1, p.cur_castle_lvl);
		Assert.Contains("map castle_2 ", StartProgram.Screenshot());
	}

	public static void Market()
	{
		Player p = MainGame.player;
		COMarket market = (COMarket)p.GetCurrentMap().map_market.Single();
		foreach (MarketOrder o in market.orders_list)
			p.resources.RemoveItem(o.order.item_id, p.resources.GetItemsCount(o.order.item_id), false);

		// The bubble counts the orders the player can fill.
		MarketOrder first = market.orders_list[0];
		p.resources.AddItem(first.order.item_id, first.count);
		FieldInfo bubble = typeof(GJIsoCityObject).GetField("_bubble_spr_name", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		StartProgram.Frames(2);
		int fillable = market.orders_list.Count(o => o.GetRefreshTime() == -1 && o.order.item_id == first.order.item_id && o.count <= first.count);
		Assert.Equal(fillable, market.GetOrderCount());
		Assert.Equal("orb_market_" + fillable, bubble.GetValue(market));
		p.resources.RemoveItem(first.order.item_id, first.count, false);
		StartProgram.Frames(2);
		Assert.Equal(string.Empty, bubble.GetValue(market));

		TapBuilding(market);
		FramesUntil(() => MarketDialog.me != null, 30, "market dialog");
		WaitForAnimation(MarketDialog.me.scene);
		Assert.True(LiesOn(MarketDialog.me.scene, "txt_refresh", "btn_refresh") && Beside(MarketDialog.me.scene, "txt_refresh_price", "refresh_icon"));
		int coins = p.coins, cri = p.resources.cri;

		// An order the player lacks the items for is not sold.
		SOLRADORScene tile = OnScreen("marketplace_item_").First(t => t.GetElementByName("button").visible);
		Assert.True(LiesOn(tile, "txt_button", "button") && Beside(tile, "item_count", "ord_icon") && Beside(tile, "txt_ic_1", "icon_1") && OnScreen("marketplace_item_").All(t => WithinPanel(t, MarketDialog.me.scene)));
		Tap(tile.GetElementByName("button"));
		PopupBy(tile, GJL.L("MRKT_BTN_NEEDMORE"));
		Assert.Equal(coins, p.coins);
		Assert.Equal(cri, p.resources.cri);
		Assert.True(market.orders_list.All(o => o.GetRefreshTime() == -1));

		// Refreshing the orders charges their price in crystals.
		int refreshed = market.refresh_time;
		Tap(MarketDialog.me.scene.GetElementByName("btn_refresh"));
		Assert.Equal(cri - market.data.market_refresh_price.cri, p.resources.cri);
		Assert.NotEqual(refreshed, market.refresh_time);

		// A sale paid in food into a full storage asks first.
		MarketOrderPrice wheat = MainGame.game_data.market_orders.First(o => o.price.food > 0);
		foreach (MarketOrder o in market.orders_list)
			o.SetOrder(wheat);
		p.resources.AddItem(wheat.item_id, wheat.max_count);
		int held = p.resources.GetItemsCount(wheat.item_id);
		p.food = p.GetCurStorageCapacity().food;
		StartProgram.Frames(2);
		tile = OnScreen("marketplace_item_").First(t => t.GetElementByName("button").visible);
		Tap(tile.GetElementByName("button"));
		FramesUntil(() => GetOverStorageDlg.shown && !Scene("delete_co_dlg").is_animating_window, 60, "storage full");
		Assert.True(LiesOn(Scene("delete_co_dlg"), "txt_button", "button") && LiesOn(Scene("delete_co_dlg"), "txt_button_no", "button_no"));
		Tap(Scene("delete_co_dlg").GetElementByName("button_no"));
		Assert.True(p.resources.GetItemsCount(wheat.item_id) < held);   // "take anyway" sells
		PopupBy(tile, GJL.L("MRKT_BTN_SOLD"));

		// The sold tile counts down its wait on the market (the storage prompt closed it), then shows its new order.
		TapBuilding(market);
		FramesUntil(() => MarketDialog.me != null && OnScreen("marketplace_item_").Any(t => t.GetElementByName("lock_timer").visible && Text(t, "lock_timer").Any(char.IsDigit)), 60, "refresh time on the market");
		market.orders_list.Single(o => o.timer != -1).timer -= market.data.market_local_time;   // (the wait is over)
		FramesUntil(() => OnScreen("marketplace_item_").All(t => t.GetElementByName("button").visible), 30, "new order on the open market");
	}

	/// <summary>A building bought as the shop buys it, OK tapped where it comes.</summary>
	static void Place(int all_id)
	{
		MainGame.me.BuildCO(all_id);
		SOLRADORScene move = Scene("move_co");
		FramesUntil(() => OnScreen(move.GetElementByName("ok")), 300, "placing buttons on screen");
		Tap(move.GetElementByName("ok"));
	}

	public static void CrystalSpend()
	{
		Player p = MainGame.player;
		PlayerMap map = p.GetCurrentMap();
		CityObjectPhase shop = MainGame.game_data.GetCOD(202).shop_data;
		GameRes coins_price = shop.price;
		int farms = map.map_farm.Count;

		// Short of coins: the bubble buys the rest with crystals and the farm is placed for it all.
		p.resources.coins = coins_price.coins - 20;
		p.resources.cri = 10;
		Place(202);
		var bubble = Assert.IsType<BuyResBubble>(SideFairyBubble.me);
		Assert.Equal(20, bubble.res_to_buy.coins);
		Assert.Equal(farms, map.map_farm.Count);
		SOLRADORScene buy = Scene("sp_bubble_1");
		Assert.True(LiesOn(buy, "b_res_btn_txt", "b_res_btn") && LiesOn(buy, "b_res_cri_txt", "b_res_cri") && Beside(buy, "b_res_txt_1", "b_res_i_1") && WithinPanel(buy) && Apart(Drawn(buy, "back"), Drawn(GameGUI.scene_main, "txt_money")));   // the HUD's coin count left in view
		Tap(buy.GetElementByName("b_res_btn"));
		Assert.Equal(farms + 1, map.map_farm.Count);
		Assert.Equal(0, p.coins);
		Assert.Equal(10 - bubble.price.cri, p.cri);
		FramesUntil(() => !OnScreen("sp_bubble_1").Any() && GameGUI.hud_really_visible, 120, "bubble closed");

		// The flower bed's price is in crystals: placing it asks first; "no" places nothing and
		// takes nothing, "yes" pays it.
		int cri = p.cri, beds = map.GetObjectsOnMap(401).Count;
		Place(401);
		Tap(Shown("delete_co_dlg").GetElementByName("button_no"));
		Assert.Null(MainGame.building_object);
		Assert.Equal(beds, map.GetObjectsOnMap(401).Count);
		Assert.Equal(cri, p.cri);
		FramesUntil(() => !OnScreen("delete_co_dlg").Any() && GameGUI.hud_really_visible, 120, "confirmation closed");
		Place(401);
		Tap(Shown("delete_co_dlg").GetElementByName("button"));
		Assert.Null(MainGame.building_object);
		Assert.Equal(beds + 1, map.GetObjectsOnMap(401).Count);
		Assert.Equal(cri - MainGame.game_data.GetCOD(401).shop_data.price.cri, p.cri);
		Assert.Null(EngineLoop.LastException);
	}
}
