using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The player's progress as a player sees it on the main screen of a started game
/// (start/Program.cs): the quest bar and quest windows, the tutorial, levels and achievements,
/// collections, the fortune wheel, the daily bonus and the crystal deposit.
/// </summary>
public class JobsProgressTests
{
	/// <summary>A new player's town after the start, the tutorial's welcome window over it.</summary>
	static void Start()
	{
		StartProgram.BuildScene();
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 1200, "main screen");
	}

	/// <summary>The shop from the HUD (or already open), the building's tile, then OK where it is put.</summary>
	static void BuyAndPlace(int all_id)
	{
		if (GameShop.me == null)
			Tap(GameGUI.scene_main.GetElementByName("shop"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Tap(OnScreen("shop_item_").Single(s => s.temp_id == all_id).GetElementByName("button"));
		FramesUntil(() => GameGUI.shop == null && MainGame.building_object != null, 120, "placing");
		SOLRADORElement ok = Shown("move_co").GetElementByName("ok");
		FramesUntil(() => ScreenPoint(ok.spr).y > 0, 300, "placing buttons on screen");
		Tap(ok);
	}

	[Fact]
	public void QuestBarOpensTheQuestWhoseFindLeadsToTheShopAndPlacingShowsItsReward()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(QuestBarOpensTheQuestWhoseFindLeadsToTheShopAndPlacingShowsItsRewardSteps));
	}

	public static void QuestBarOpensTheQuestWhoseFindLeadsToTheShopAndPlacingShowsItsRewardSteps()
	{
		Player p = MainGame.player;
		Quest q = p.quests.GetQuest(1);
		TapAt(ScreenPoint(QuestBar.icons.Single(i => i.quest == q).spr));
		SOLRADORScene dlg = Shown("quest");
		Assert.Same(q, QuestDialog.me.quest);
		Assert.Equal("A new home", Text(dlg, "txt_header"));
		Assert.Equal("50", Text(dlg, "txt_ic_1"));        // the reward: 50 coins, 10 experience
		Assert.Equal("10", Text(dlg, "txt_ic_2"));
		SOLRADORScene row = QuestDialog.me.GetItem(0);
		Assert.Equal("0/1", Text(row, "txt_progress"));

		// "Find" closes the quest and opens the shop with the arrow on the cottage's tile.
		Tap(row.GetElementByName("info"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 150, "shop");
		Assert.Null(QuestDialog.me);
		SOLRADORElement tile = OnScreen("shop_item_").Single(s => s.temp_id == 101).GetElementByName("button");
		Assert.True(GameGUI.tutorial_arrow_spr.GetComponent<Renderer>().enabled);
		Rect arrow = GameGUI.tutorial_arrow_spr.GetVisibleWorldRect(), button = tile.spr.GetWorldRect();
		Assert.Equal(GameGUI.tutorial_arrow_spr.GetWorldRect(), arrow);    // whole within the items' clip
		Assert.True(arrow.center.x == button.center.x && arrow.yMin >= button.yMin && arrow.yMin <= button.yMax && Apart(arrow, Drawn(OnScreen("shop_item_").Single(s => s.temp_id == 201), "txt_name")), "the arrow's tip on the cottage's button, clear of the bakery's name in the next tile");

		// Placing the cottage does the objective: the reward is paid, the quest-complete window shows it.
		BuyAndPlace(101);
		SOLRADORScene done = Shown("quest_complete");
		Assert.Equal("A new home", Text(done, "txt_name"));
		Assert.Equal("50", Text(done, "txt_ic_1"));
		Assert.True(LiesOn(done, "txt_ok", "btn_ok"));
		Assert.True(p.quests.IsQuestComplete(1));
		Assert.Equal(300 + 50, p.coins);                  // the cottage is paid when its building starts
		Tap(done.GetElementByName("btn_ok"));
		FramesUntil(() => QuestCompleteDialog.me == null && QuestBar.icons.Any(i => i.quest.id == 2), 120, "the next quests on the bar");
		Assert.DoesNotContain(QuestBar.icons, i => i.quest.id == 1);

		// Quest 5's bread has a crystal price too: bought, the window stays open and its rows are redrawn where they
		// were; so are they after stepping to the next quest and back.
		Quest bake = p.quests.AddQuestByID(5);
		QuestBar.Redraw();
		TapAt(ScreenPoint(QuestBar.icons.Single(i => i.quest == bake).spr));
		dlg = Shown("quest");
		Assert.True(QuestDialog.me.GetItem(1) is var bread && Beside(bread, "txt_progress", "icon") && LiesOn(bread, "txt_price", "btn_buy") && WithinPanel(bread, dlg) && Beside(dlg, "txt_ic_1", "icon_1"));   // the bread's count by its icon, its price on its button, the reward by its icon
		Assert.True(QuestDialog.me.GetItem(0) is var bakery && Apart(Drawn(bakery, "icon"), Drawn(bakery, "txt_progress"), Drawn(bakery, "info"), Drawn(bread, "icon"), Drawn(bread, "txt_progress"), Drawn(bread, "info"), Drawn(bread, "btn_buy"), Drawn(dlg, "txt_header"), Drawn(dlg, "txt_desc"), Drawn(dlg, "icon"), Drawn(dlg, "btn_next"), Drawn(dlg, "btn_prev")) && WithinPanel(bakery, dlg));   // the bakery's 96 px icon, the bread's row, the header and the description each in its own place
		Func<string> rows = () => string.Join(" ", Enumerable.Range(0, 2).Select(n => QuestDialog.me.GetItem(n).GetElementByName("txt_progress").go.transform.position));
		string placed = rows();
		Tap(QuestDialog.me.GetItem(1).GetElementByName("btn_buy"));
		Assert.Equal(placed, rows());
		Tap(dlg.GetElementByName("btn_next"));
		Tap(dlg.GetElementByName("btn_prev"));
		Assert.Equal(placed, rows());
		Tap(dlg.GetElementByName("close"));
		FramesUntil(() => QuestDialog.me == null, 120, "quest window closed");

		// Quest 4's objective (two junks cleared) has a crystal price: its row's button pays it, and the quest is done.
		TapAt(ScreenPoint(QuestBar.icons.Single(i => i.quest.id == 4).spr));
		Shown("quest");
		row = QuestDialog.me.GetItem(0);
		Assert.Equal(GJL.CHAR_CRI + " 2", Text(row, "txt_price"));
		int cri = p.cri;
		Tap(row.GetElementByName("btn_buy"));
		Assert.Equal(GJL.L("Q_CLEAR_JUNK"), Text(Shown("quest_complete"), "txt_name"));
		Assert.True(p.quests.IsQuestComplete(4));
		Assert.Equal(cri - 2, p.cri);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void TheTutorialOnANewPlayerAdvancesOnTheTapsItAsks()
	{
		using (var device = GameOnDevice<JobsProgressTests>.NotStarted())
			device.Run(nameof(TheTutorialOnANewPlayerAdvancesOnTheTapsItAsksSteps));
	}

	public static void TheTutorialOnANewPlayerAdvancesOnTheTapsItAsksSteps()
	{
		Start();
		Player p = MainGame.player;
		Assert.True(p.tutorial_active);
		GameScript tut = GameScriptEngine.running.Single(s => s.id == 1000);
		SOLRADORScene welcome = Shown("maskot_window");
		Assert.Equal("Welcome!", Text(welcome, "txt_header"));
		Renderer arrow = GameGUI.tutorial_arrow_spr.GetComponent<Renderer>();
		Assert.False(arrow.enabled);

		// Closing the mascot window moves on: the arrow points at the shop button.
		Tap(welcome.GetElementByName("close"));
		FramesUntil(() => !OnScreen("maskot_window").Any() && arrow.enabled, 120, "the arrow at the shop");
		Vector2 shop = ScreenPoint(GameGUI.scene_main.GetElementByName("shop").spr);
		Assert.InRange(ScreenPoint(GameGUI.tutorial_arrow_spr).x, shop.x - 80, shop.x + 80);
		Assert.Contains(tut, GameScriptEngine.running);

		// It waits for the cottage to be placed, then ends: the tutorial is off and saved.
		BuyAndPlace(101);
		FramesUntil(() => !GameScriptEngine.running.Contains(tut), 60, "the tutorial's end");
		Assert.False(p.tutorial_active);
		Assert.False(arrow.enabled);
		Assert.False(Player.DeserializeAndLoad(false).tutorial_active);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void LevelUpPaysItsIncomeAndAnAchievementReachedGoesToPlayGames()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(LevelUpPaysItsIncomeAndAnAchievementReachedGoesToPlayGamesSteps));
	}

	public static void LevelUpPaysItsIncomeAndAnAchievementReachedGoesToPlayGamesSteps()
	{
		GpgsHelper.Authenticate(null);                    // the Play Games sign-in
		Player p = MainGame.player;
		int coins = p.coins, cri = p.cri;

		// Enough experience for level 2: its dialog shows the income, which claiming pays.
		p.AddRes(new GameRes { xp = 30 }, false);
		SOLRADORScene up = Shown("level_up");
		Assert.Equal(2, p.level);
		Assert.Equal("2", Text(up, "numb_level"));
		Assert.Equal("50", Text(up, "txt_ic_1"));
		Assert.Equal("1", Text(up, "txt_ic_2"));
		Assert.True(LiesOn(up, "txt_share", "btn_share"));    // "Get rew" on its button
		Assert.True(Beside(up, "txt_ic_1", "icon_1") && Beside(up, "txt_ic_2", "icon_2") && WithinPanel(up));
		Assert.True(StartProgram.Run("key Escape"));    // the back key leaves the window (and its pay-out) alone
		Assert.Empty(OnScreen("delete_co_dlg"));
		Tap(up.GetElementByName("btn_share"));
		FramesUntil(() => !OnScreen("level_up").Any(), 120, "level-up closed");
		Assert.Equal(coins + 50, p.coins);
		Assert.Equal(cri + 1, p.cri);

		// The achievements window lists each achievement with its progress.
		Tap(GameGUI.scene_main.GetElementByName("ach"));
		SOLRADORScene achievements = Shown("achievement");
		Assert.True(WithinPanel(achievements) && TextDrawn(achievements, "txt_ic_achieve").xMin - TextDrawn(achievements, "txt_achieve").xMax is >= 0 and <= 16 && TextDrawn(achievements, "txt_ic_achieve").yMax == TextDrawn(achievements, "txt_achieve").yMax);   // "0/3" after its label
		List<SOLRADORScene> rows = OnScreen("achieve_obj_").ToList();
		Assert.Equal(3, rows.Count);
		Assert.Contains(rows, r => Text(r, "txt_pb") == "0 / 2");
		Tap(OnScreen("achievement").Single().GetElementByName("close"));
		FramesUntil(() => !OnScreen("achievement").Any(), 120, "achievements closed");

		// A building finished reaches the builder's first grade: its window, and Play Games told.
		p.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD, 101);
		SOLRADORScene ach = Shown("achievement_new");
		Assert.True(LiesOn(ach, "txt_share", "btn_share") && Beside(ach, "txt_ic_1", "icon_1") && WithinPanel(ach));
		Assert.Equal("Builder", Text(ach, "txt2"));
		Assert.Equal("1", Text(ach, "txt_ic_1"));         // the grade's reward, paid
		Assert.Equal(cri + 1 + 1, p.cri);
		Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.Instance.Steps["ach_builder"]);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpires()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpiresSteps));
	}

	public static void AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpiresSteps()
	{
		Player p = MainGame.player;
		int coins = p.coins, cri = p.cri;

		// A gem of the treasure set dropped and picked up: the collection's bubble, which opens the collections.
		new GameRes(13, 1).ProcessDrop();
		FramesUntil(() => SideFairyBubble.me is ShowCollectionBubble, 300, "the collection bubble");
		Assert.Equal(1, p.resources.GetItemsCount(13));
		SOLRADORScene bubble = (SOLRADORScene)typeof(SideFairyBubble).GetField("scene", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SideFairyBubble.me);
		Assert.Equal("Treasure", Text(bubble, "b_head_txt"));
		Assert.True(Beside(bubble, "b_res_txt_1", "b_res_i_1") && LiesOn(bubble, "txt_button", "b_res_btn") && WithinPanel(bubble));   // the gem's count by its icon, "Collection sbtn" on its button in one line
		Tap(bubble.GetElementByName("b_res_btn"));
		SOLRADORScene collections = Shown("collection");
		SOLRADORScene row = OnScreen("collection_obj_").Single();
		Assert.True(LiesOn(row, "txt_exchange", "btn_exchange") && Beside(row, "txt1", "icon1") && Beside(row, "txt_rew", "rew_icon") && WithinPanel(row, collections) && WithinPanel(collections));
		Assert.Equal("Treasure", Text(row, "txt_name"));
		Tap(collections.GetElementByName("close"));
		FramesUntil(() => !CollectionsDialog.visible && !OnScreen("collection").Any(), 120, "collections closed");

		// With the ring and the crown too the set is full: exchanging it takes one of each and pays.
		p.AddRes(new GameRes(11, 1));
		p.AddRes(new GameRes(12, 1));
		Tap(GameGUI.scene_main.GetElementByName("chest"));
		Shown("collection");
		System.IO.TextWriter console = Debug.Output;
		Debug.Output = new System.IO.StringWriter();
		Tap(OnScreen("collection_obj_").Single().GetElementByName("btn_exchange"));
		FramesUntil(() => p.coins == coins + 100, 300, "the set's reward");
		string log = Debug.Output.ToString();
		Debug.Output = console;
		Assert.DoesNotContain("Couldn't find item time", log);
		Assert.Equal(cri + 2, p.cri);
		foreach (int item in new[] { 11, 12, 13 })
			Assert.Equal(0, p.resources.GetItemsCount(item));

		// A timed item (the clock, its life time shortened) is taken back when its time is up.
		MainGame.game_data.GetItem(22).life_time = 2;
		p.AddRes(new GameRes(22, 1));
		Assert.Equal(1, p.resources.GetItemsCount(22));
		StartProgram.Frames(30);
		Assert.Equal(1, p.resources.GetItemsCount(22));
		FramesUntil(() => p.resources.GetItemsCount(22) == 0, 150, "the clock's expiry");
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void FortuneWheelSpinsFreeOrForCrystalsAndIsRefusedWithoutThem()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(FortuneWheelSpinsFreeOrForCrystalsAndIsRefusedWithoutThemSteps));
	}

	/// <summary>What a spin can pay: the wheel's items, coins (an item used at once) and the crown line.</summary>
	static string Winnings(Player p)
	{
		return string.Join(",", MainGame.game_data.fortune_wheels[0].items.Select(i => i == 0 ? 0 : p.resources.GetItemsCount(i)))
			+ ";" + p.coins + ";" + p.fortune_wheel_in_row;
	}

	static void SpinAndWaitForThePrize(SOLRADORScene wheel)
	{
		Player p = MainGame.player;
		string before = Winnings(p);
		Tap(wheel.GetElementByName("icon"));
		FramesUntil(() => Winnings(p) != before, 900, "the prize");
		FramesUntil(() => !(bool)typeof(FortuneWheel).GetField("flying", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FortuneWheel.me), 60, "the crown landed");
	}

	public static void FortuneWheelSpinsFreeOrForCrystalsAndIsRefusedWithoutThemSteps()
	{
		Player p = MainGame.player;
		Assert.Equal(10, p.cri);

		// The day's free spin (the daily total: one) costs nothing.
		Assert.Equal(1, p.unistorage.GetIntValueOrDefault("free_spins", 0));
		Tap(GameGUI.scene_main.GetElementByName("main_3"));
		SOLRADORScene wheel = Shown("fortune_wheel");
		Assert.True(LiesOn(wheel, "txt_spin", "icon") && LiesOn(wheel, "txt_left", "btn_left") && Beside(wheel, "txt_price_1", "i_price_1") && WithinPanel(wheel));
		SpinAndWaitForThePrize(wheel);
		Assert.Equal(10, p.cri);
		Assert.Equal(0, p.unistorage.GetIntValueOrDefault("free_spins", 0));

		// No free spin left: a spin costs its balance price.
		SpinAndWaitForThePrize(wheel);
		Assert.Equal(10 - MainGame.game_data.fortune_price, p.cri);

		// A free spin bought (one more a day, and one now): the spin then costs nothing.
		Tap(wheel.GetElementByName("btn_left"));
		Assert.True(Shown("simple_window") is var spin && LiesOn(spin, "txt_button", "button") && LiesOn(spin, "item_name", "item_back") && WithinPanel(spin));   // "Buy fw totalspin btn" on its button in one line, the price on its back
		Tap(Shown("simple_window").GetElementByName("button"));
		FramesUntil(() => FortuneWheel.me != null && OnScreen("fortune_wheel").Any(s => !s.is_animating_window), 150, "the wheel again");
		int cri = 10 - MainGame.game_data.fortune_price - MainGame.game_data.fortune_spin_prices[0];
		Assert.Equal(cri, p.cri);
		int free = p.unistorage.GetIntValueOrDefault("free_spins", 0);
		Assert.True(free > 0);
		Assert.StartsWith("Free spins: " + free + "/", Text(OnScreen("fortune_wheel").Single(), "txt_tape"));
		SpinAndWaitForThePrize(OnScreen("fortune_wheel").Single());
		Assert.Equal(cri, p.cri);
		Assert.Equal(free - 1, p.unistorage.GetIntValueOrDefault("free_spins", 0));
		p.unistorage.SetValue("free_spins", "0");

		// Without crystals the spin is refused: the crystal bank opens instead.
		p.cri = 0;
		string before = Winnings(p);
		Tap(OnScreen("fortune_wheel").Single().GetElementByName("icon"));
		FramesUntil(() => BankWindowNew.visible, 120, "the crystal bank");
		StartProgram.Frames(60);
		Assert.Equal(before, Winnings(p));
		Assert.Equal(0, p.cri);

		// Closed while a won crown flies (the bank closed first): the crown lands and its step is paid; a close then closes.
		Tap(Shown("bank_new").GetElementByName("close"));
		FramesUntil(() => !OnScreen("bank_new").Any(), 120, "the bank closed");
		MainGame.game_data.fortune_wheels[0].items = Enumerable.Repeat(0, 8).ToList();   // a wheel of crowns
		p.unistorage.SetValue("free_spins", "1");
		int row = p.fortune_wheel_in_row;
		Tap(GameGUI.scene_main.GetElementByName("main_3"));
		wheel = Shown("fortune_wheel");
		FortuneWheel fw = FortuneWheel.me;
		FieldInfo flying = typeof(FortuneWheel).GetField("flying", BindingFlags.Instance | BindingFlags.NonPublic);
		Tap(wheel.GetElementByName("icon"));
		FramesUntil(() => (bool)flying.GetValue(fw), 900, "a crown flying");
		Tap(wheel.GetElementByName("close"));
		FramesUntil(() => !(bool)flying.GetValue(fw), 60, "the crown landed");
		Assert.Equal((row + 1) % 5, p.fortune_wheel_in_row);
		Tap(wheel.GetElementByName("close"));
		FramesUntil(() => FortuneWheel.me == null && !OnScreen("fortune_wheel").Any(), 120, "the wheel closed");
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void TheChestLevelUpDialogShowsTheIncomeBeforeAndAfterWhenANewHallBringsThePeopleItNeeds()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(TheChestLevelUpDialogShowsTheIncomeBeforeAndAfterWhenANewHallBringsThePeopleItNeedsSteps));
	}

	public static void TheChestLevelUpDialogShowsTheIncomeBeforeAndAfterWhenANewHallBringsThePeopleItNeedsSteps()
	{
		Player p = MainGame.player;
		Assert.Equal(0, p.cur_chest_lvl);
		Assert.InRange(p.population, 0, 4);

		// A village hall bought, placed and built from its window: its people reach chest level 1.
		BuyAndPlace(102);
		CityObject hall = p.GetCurrentMap().GetObjectsOnMap(102).Last();
		TapBuilding(hall);
		Tap(Shown("build_co").GetElementByName("build"));
		FramesUntil(() => p.population >= 5, 600, "the hall built");
		Assert.Equal(1, p.cur_chest_lvl);

		// The builder's achievement shows first; the chest's window comes next, closed by its button.
		Tap(Shown("achievement_new").GetElementByName("btn_share"));
		SOLRADORScene chest = Shown("chest_up");
		Assert.True(LiesOn(chest, "txt_share", "btn_share") && Beside(chest, "n_1", "coin_1") && Beside(chest, "n_2", "coin_2") && WithinPanel(chest));
		Assert.Equal("Treasury", Text(chest, "header"));
		Assert.Equal("20", Text(chest, "n_1"));
		Assert.Equal("40", Text(chest, "n_2"));
		Tap(chest.GetElementByName("btn_share"));
		FramesUntil(() => !OnScreen("chest_up").Any(), 120, "the chest window closed");
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void ANewDayGivesTheDailyBonusOnceAndADepositPaymentAndRefillsTheFreeSpins()
	{
		using (var first_day = new GameOnDevice<JobsProgressTests>())
		{
			first_day.Run(nameof(APlayerBuysADepositReachesLevel2AndLeaves));
			using (var next_day = GameOnDevice<JobsProgressTests>.NotStarted())
				next_day.Run(nameof(TheNextDayTheDepositPaysAndTheDailyBonusIsTaken), first_day.device_dir);
			using (var same_day = GameOnDevice<JobsProgressTests>.NotStarted())
				same_day.Run(nameof(LaterThatDayNothingIsGivenAgain), first_day.device_dir);
		}
	}

	public static void APlayerBuysADepositReachesLevel2AndLeaves()
	{
		Player p = MainGame.player;
		Assert.Equal(1, p.days_in_row);
		StartProgram.Frames(30);
		Assert.Empty(OnScreen("daily_bonus"));           // not below level 2

		// A bought crystal deposit: 300 crystals, 100 a day.
		SpecialOfferItem offer = new SpecialOfferItem();
		offer.is_deposit = true;
		offer.dep.total = 300;
		offer.dep.per_day = 100;
		offer.item_ids.Add(0);
		offer.item_num.Add(1);
		offer.GiveReward(p);

		// Level 2 on a fourth day in a row, the tutorial over and the day's free spin used; then a day goes by.
		p.xp = 30;
		p.tutorial_active = false;
		p.unistorage.SetValue("free_spins", "0");
		p.days_in_row = 4;
		p.last_day_bonus_time -= 86400;
		StartProgram.Run("quit");
	}

	public static void TheNextDayTheDepositPaysAndTheDailyBonusIsTaken(string device_dir)
	{
		OnDevice(device_dir);
		Start();
		Player p = MainGame.player;
		Assert.Equal(2, p.level);
		Assert.Equal(5, p.days_in_row);
		Assert.Equal(1, p.unistorage.GetIntValueOrDefault("free_spins", 0));
		int coins = p.coins, cri = p.cri;

		// The deposit's window pays the day's crystals.
		SOLRADORScene deposit = Shown("simple_window");
		Assert.Equal(GJL.L("DEPOSIT_INCOME_HDR"), Text(deposit, "header"));
		Assert.Equal(GJL.L("DEPOSIT_DAY", 2), Text(deposit, "text"));   // two more payouts after this one
		Assert.Equal("100", Text(deposit, "item_name"));
		Tap(deposit.GetElementByName("button"));

		// The daily bonus of day 5 (its own prize) follows; its button takes it.
		SOLRADORScene bonus = Shown("daily_bonus");
		Assert.True(LiesOn(bonus, "txt_take", "btn_take") && Beside(bonus, "txt_ic_1", "icon_1") && WithinPanel(bonus));
		Assert.Equal("Day 5", Text(bonus, "txt"));
		Assert.Equal("+100 Coins", Text(bonus, "txt_ic_1"));
		Tap(bonus.GetElementByName("btn_take"));
		// (A preset's banner may show next: it is closed, so that the drops are picked up.)
		FramesUntil(() =>
		{
			SOLRADORScene banner = OnScreen("banner").FirstOrDefault(s => !s.is_animating_window);
			if (banner != null)
				Tap(banner.GetElementByName("close"));
			return p.coins == coins + 100 && p.cri == cri + 100;
		}, 900, "the bonus and the deposit's crystals");
		Assert.Equal(200, DepCrystal.cri_deposit.Single().total);
		Assert.Null(EngineLoop.LastException);
		StartProgram.Run("quit");
	}

	public static void LaterThatDayNothingIsGivenAgain(string device_dir)
	{
		OnDevice(device_dir);
		Start();
		Player p = MainGame.player;
		int coins = p.coins, cri = p.cri;
		StartProgram.Frames(150);
		Assert.Empty(OnScreen("daily_bonus"));
		Assert.Empty(OnScreen("simple_window"));
		Assert.Equal(5, p.days_in_row);
		Assert.Equal(200, DepCrystal.cri_deposit.Single().total);
		Assert.Equal(coins, p.coins);
		Assert.Equal(cri, p.cri);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void ACutSceneAfterAQuestShowsItsLinesOnTheNextButtonAndSkipsToItsEnd()
	{
		using (var device = new GameOnDevice<JobsProgressTests>())
			device.Run(nameof(ACutSceneAfterAQuestShowsItsLinesOnTheNextButtonAndSkipsToItsEndSteps));
	}

	public static void ACutSceneAfterAQuestShowsItsLinesOnTheNextButtonAndSkipsToItsEndSteps()
	{
		Player p = MainGame.player;
		// Quest 9, the one-time offer that follows the market's quest, is done by buying the offer.
		p.quests.AddQuestByID(8);
		p.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_BUILDING, 301);
		Tap(Shown("quest_complete").GetElementByName("close"));
		Tap(Shown("one_time_offer").GetElementByName("btn_buy"));
		FramesUntil(() => p.quests.quest_done.Contains(9), 300, "the offer's quest done");

		// Closing its quest-complete window starts its cut-scene: the picture fades in, the first line shows.
		Assert.True(Shown("quest_complete") is var paid && Beside(paid, "txt_ic_1", "icon_1") && Beside(paid, "txt_ic_2", "icon_2") && WithinPanel(paid));   // "500" and "20" by their icons
		Tap(Shown("quest_complete").GetElementByName("close"));
		FramesUntil(() => BackgroundPictureCS.visible && OnScreen("back_maskot_text").Any(), 120, "the cut-scene");
		SOLRADORScene cut = OnScreen("back_maskot_text").Single();
		FramesUntil(() => Text(cut, "text") == GJL.L("CUT_1_TXT"), 60, "the first line");
		GameScript script = GameScriptEngine.running.Single(s => s.id == 1001);
		Assert.True(cut.GetElementByName("skip_btn").visible);
		Assert.True(StartProgram.Run("key Escape"));    // the back key opens nothing under the cut-scene
		Assert.Empty(OnScreen("delete_co_dlg"));
		new GameRes(0, 0, 0, 0, 0, 0, p.GetNextLevelXP() - p.xp).ProcessDropInvisible();    // a level reached meanwhile waits for the cut-scene's end
		Assert.Empty(OnScreen("level_up"));

		// The next button brings the next line; skip ends it: the picture goes and the script ends.
		Tap(cut.GetElementByName("next_btn"));
		Assert.Equal(GJL.L("CUT_2_TXT"), Text(cut, "text"));
		Tap(cut.GetElementByName("skip_btn"));
		FramesUntil(() => !BackgroundPictureCS.visible && !OnScreen("back_maskot_text").Any(), 120, "the cut-scene's end");
		Assert.DoesNotContain(script, GameScriptEngine.running);
		FramesUntil(() => OnScreen("level_up").Any(), 120, "the level up after the cut-scene");
		Assert.Null(EngineLoop.LastException);
	}
}
