using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The dialogs as a player uses them on the main screen of a started game (start/Program.cs): the
/// shop, the inventory and the market opened as the game opens them, a tap on a tile's button
/// doing the dialog's work, and the dialog's close.
/// </summary>
public class DialogTests : IClassFixture<GameOnDevice<DialogTests>>, IDisposable
{
	readonly GameOnDevice<DialogTests> town;

	public DialogTests(GameOnDevice<DialogTests> town)
	{
		this.town = town;
	}

	public void Dispose()
	{
		town.Run(nameof(BackToMainScreen));
	}

	// The steps below run on the town's game, in its load context (GameOnDevice.Run).

	/// <summary>What a failed test left: an open dialog is closed, a placing cancelled.</summary>
	public static void BackToMainScreen()
	{
		CloseDialogs(GameShop.me, InventoryDialog.me, MarketDialog.me);
		if (MainGame.building_object != null)
			MainGame.me.CancelBuilding();
		StartProgram.Frames(5);
	}

	/// <summary>Tiles as a player reads them: rows from the top, left to right.</summary>
	static IEnumerable<SOLRADORScene> InPlaceOrder(IEnumerable<SOLRADORScene> tiles)
	{
		return tiles.OrderByDescending(t => Mathf.Round(t.GetElementByName("button").go.transform.position.y))
			.ThenBy(t => t.GetElementByName("button").go.transform.position.x);
	}

	static SOLRADORElement HudButton(string name)
	{
		return GameGUI.scene_main.GetElementByName(name);
	}

	[Fact]
	public void ShopTileStartsPlacingTheBuildingAndOkPlacesItForItsPrice()
	{
		town.Run(nameof(ShopSteps));
	}

	public static void ShopSteps()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		int coins = MainGame.player.resources.coins;
		int farms = map.map_farm.Count;

		Tap(HudButton("shop"));
		Assert.NotNull(GameGUI.shop);
		SOLRADORScene shop = GameShop.me.scene;
		WaitForAnimation(shop);
		Assert.Equal(new[] { 101, 102, 201, 202, 301, 401, 601, 9000 }, InPlaceOrder(OnScreen("shop_item_")).Select(s => s.temp_id));

		// The farm (paid when it is placed); the tap closes the shop and starts placing it.
		SOLRADORScene farm = OnScreen("shop_item_").Single(s => s.temp_id == 202);
		Assert.True(Beside(farm, "txt_price", "price_icon") && WithinPanel(farm, shop));   // the price by its icon, the tile within the shop
		Assert.Equal("30", farm.GetElementByName("txt_price").txt.text);
		Tap(farm.GetElementByName("button"));
		FramesUntil(() => GameGUI.shop == null, 120, "shop closed");
		Assert.Empty(OnScreen("scene_shop"));
		Assert.NotNull(MainGame.building_object);
		Assert.Equal(202, MainGame.building_object.data.all_id);
		Assert.Equal(coins, MainGame.player.resources.coins);

		// The map scrolls to the free place found for it; the OK button follows the building.
		SOLRADORElement ok = OnScreen("move_co").Single().GetElementByName("ok");
		FramesUntil(() => OnScreen(ok), 300, "placing buttons on screen");
		Tap(ok);
		Assert.Null(MainGame.building_object);
		Assert.Equal(coins - 30, MainGame.player.resources.coins);
		Assert.Equal(farms + 1, map.map_farm.Count);
		Assert.Empty(OnScreen("move_co"));

		// The shop's close button: nothing is placed, nothing is paid.
		Tap(HudButton("shop"));
		shop = GameShop.me.scene;
		WaitForAnimation(shop);
		Tap(shop.GetElementByName("close"));
		FramesUntil(() => GameGUI.shop == null, 120, "shop closed");
		Assert.Null(MainGame.building_object);
		Assert.Equal(coins - 30, MainGame.player.resources.coins);
		Assert.True(GameGUI.hud_really_visible);
	}

	[Fact]
	public void InventoryTileBuildsTheStoredBuildingInItsPhaseAndUsesTheItemUp()
	{
		town.Run(nameof(InventorySteps));
	}

	public static void InventorySteps()
	{
		const int stored_cottage = 200101; // the cottage (101) stored built: phase 1
		PlayerMap map = MainGame.player.GetCurrentMap();
		int houses = map.map_house.Count;
		int stored = MainGame.player.resources.GetItemsCount(stored_cottage);
		MainGame.player.resources.AddItem(stored_cottage, 1);

		Tap(HudButton("inventory"));
		Assert.NotNull(GameGUI.inv);
		WaitForAnimation(InventoryDialog.me.scene);
		SOLRADORScene tile = OnScreen("inventory_item_").Single(s => s.temp_id == stored_cottage);
		Assert.True(LiesOn(tile, "txt_button", "button") && Beside(tile, "txt_count", "icon") && WithinPanel(tile, InventoryDialog.me.scene));   // "Build" on its button, the count by the icon
		Assert.Equal("x" + (stored + 1), tile.GetElementByName("txt_count").txt.text);

		Tap(tile.GetElementByName("button"));
		FramesUntil(() => GameGUI.inv == null, 120, "inventory closed");
		Assert.Empty(OnScreen("inventory"));
		Assert.True(MainGame.build_from_inventory);
		Assert.Equal(101, MainGame.building_object.data.all_id);
		Assert.Equal(1, MainGame.building_object.build_step);

		SOLRADORElement ok = OnScreen("move_co").Single().GetElementByName("ok");
		FramesUntil(() => OnScreen(ok), 300, "placing buttons on screen");
		Tap(ok);
		Assert.Null(MainGame.building_object);
		Assert.Equal(stored, MainGame.player.resources.GetItemsCount(stored_cottage));
		Assert.Equal(houses + 1, map.map_house.Count);
		CityObject placed = map.map_house.Last();
		Assert.Equal(1, placed.build_step);
		Assert.True(placed.is_build);

		// The built cottage completes the new player's first quest: its window comes first.
		SOLRADORScene done = OnScreen("quest_complete").Single();
		WaitForAnimation(done);
		Tap(done.GetElementByName("btn_ok"));
		FramesUntil(() => !OnScreen("quest_complete").Any(), 120, "quest window closed");

		// Closed by its close button with nothing chosen: nothing starts.
		Tap(HudButton("inventory"));
		SOLRADORScene inv = InventoryDialog.me.scene;
		WaitForAnimation(inv);
		Tap(inv.GetElementByName("close"));
		FramesUntil(() => GameGUI.inv == null, 120, "inventory closed");
		Assert.Null(MainGame.building_object);
	}

	[Fact]
	public void TappedMarketSellsAnOrderForItsPriceAndRewardAndLocksTheSlot()
	{
		town.Run(nameof(MarketSteps));
	}

	public static void MarketSteps()
	{
		COMarket market = (COMarket)MainGame.player.GetCurrentMap().map_market.Single();

		// A tap on the market on the map opens its dialog (R_COMarket).
		TapBuilding(market);
		FramesUntil(() => MarketDialog.me != null, 30, "market dialog");
		WaitForAnimation(MarketDialog.me.scene);
		List<SOLRADORScene> tiles = OnScreen("marketplace_item_").ToList();
		Assert.Equal(market.orders_list.Count, tiles.Count);

		// The first slot (top left): the player holds what it asks for.
		MarketOrder order = market.orders_list[0];
		SOLRADORScene tile = InPlaceOrder(tiles).First();
		int item = order.order.item_id;
		MainGame.player.resources.AddItem(item, order.count);
		var expected = new Dictionary<int, int> { { item, MainGame.player.resources.GetItemsCount(item) - order.count } };
		foreach (string part in order.rew.items.Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			int id = int.Parse(part.Split(':')[0]);
			if (!expected.ContainsKey(id))
				expected[id] = MainGame.player.resources.GetItemsCount(id);
			expected[id] += int.Parse(part.Split(':')[1]);
		}
		GameRes price = order.GetRealPrice();
		int coins = MainGame.player.resources.coins + price.coins;
		int cri = MainGame.player.resources.cri + price.cri;

		Tap(tile.GetElementByName("button"));
		foreach (var kv in expected)
			Assert.Equal(kv.Value, MainGame.player.resources.GetItemsCount(kv.Key));
		Assert.Equal(coins, MainGame.player.resources.coins);
		Assert.Equal(cri, MainGame.player.resources.cri);
		Assert.True(order.GetRefreshTime() > 0);
		Assert.True(tile.GetElementByName("lock").visible);
		Assert.False(tile.GetElementByName("button").visible);

		Tap(MarketDialog.me.scene.GetElementByName("close"));
		FramesUntil(() => MarketDialog.me == null, 120, "market closed");
		Assert.Empty(OnScreen("marketplace"));
		Assert.Empty(OnScreen("marketplace_item_"));
	}
}
