using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's progress as a player sees it on the main screen of a started game
/// (start/Program.cs): the quest bar and quest windows, the tutorial, levels and achievements,
/// collections, the fortune wheel, the daily bonus and the crystal deposit.
/// </summary>
public class JobsProgressTests
{
	/// <summary>
	/// A process of its own for one test's game: the game keeps its state in statics, once a
	/// process as on a device, so the game, the start program, the engine stand-in and the test's
	/// steps are loaded afresh (as StartTests and DialogTests do), on a device folder of their own.
	/// </summary>
	class Device : AssemblyLoadContext
	{
		static readonly string[] Own = { "start", "Game", "UnityEngine", "UnityScriptRuntime", "Plugins", "ex2D", "Game.Tests" };

		protected override Assembly Load(AssemblyName name)
		{
			return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}

		/// <summary>Runs the static steps of this class on a new device.</summary>
		public static void Run(string steps)
		{
			// One server a process: HTTP_PROXY is read once, so the one ServerSyncTests starts is used.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ServerSyncTests).TypeHandle);
			string dir = Path.Combine(Path.GetTempPath(), "jobs-progress-tests-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			try
			{
				Type t = new Device().LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType(nameof(JobsProgressTests));
				t.GetMethod(nameof(OnDevice)).Invoke(null, new object[] { dir, steps });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			finally
			{
				try { Directory.Delete(dir, true); } catch (IOException) { }
			}
		}
	}

	public static void OnDevice(string dir, string steps)
	{
		Application.SetPersistentDataPath(dir);
		try
		{
			typeof(JobsProgressTests).GetMethod(steps).Invoke(null, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			EngineLoop.Reset();
		}
	}

	static void FramesUntil(Func<bool> done, int max, string what)
	{
		for (int i = 0; i < max && !done(); i += 5)
			StartProgram.Frames(5);
		Assert.True(done(), what + ": not reached in " + max + " frames");
	}

	/// <summary>A new player's town after the start, the tutorial's welcome window over it.</summary>
	static void Start()
	{
		StartProgram.BuildScene();
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 1200, "main screen");
	}

	/// <summary>The start, then the welcome window closed: the HUD is back.</summary>
	static void StartToMainScreen()
	{
		Start();
		SOLRADORScene welcome = OnScreen("maskot_window").FirstOrDefault();
		if (welcome != null)
			Tap(welcome.GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("maskot_window").Any(), 120, "HUD");
	}

	static IEnumerable<SOLRADORScene> OnScreen(string name)
	{
		var on_screen = (List<SOLRADORScene>)typeof(SOLRADOREngine)
			.GetField("scenes_on_screen", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return on_screen.Where(s => s.scene_name == name).ToList();
	}

	static SOLRADORScene Shown(string name)
	{
		FramesUntil(() => OnScreen(name).Any(s => !s.is_animating_window), 150, name);
		return OnScreen(name).First();
	}

	static Vector2 ScreenPoint(exSprite spr)
	{
		Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << spr.gameObject.layer)) != 0).OrderByDescending(c => c.depth).First();
		return cam.WorldToScreenPoint(spr.GetVisibleWorldRect().center);
	}

	static void TapAt(Vector2 p)
	{
		StartProgram.Run(string.Format("tap {0:0} {1:0}", p.x, p.y));
	}

	/// <summary>A player's tap at the screen centre of a GUI element.</summary>
	static void Tap(SOLRADORElement e)
	{
		Assert.True(e.visible, e.name + " is hidden");
		TapAt(ScreenPoint(e.spr));
	}

	static string Text(SOLRADORScene s, string element)
	{
		return s.GetElementByName(element).txt.text;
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
		Device.Run(nameof(QuestBarOpensTheQuestWhoseFindLeadsToTheShopAndPlacingShowsItsRewardSteps));
	}

	public static void QuestBarOpensTheQuestWhoseFindLeadsToTheShopAndPlacingShowsItsRewardSteps()
	{
		StartToMainScreen();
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
		Assert.InRange(ScreenPoint(GameGUI.tutorial_arrow_spr).x, ScreenPoint(tile.spr).x - 80, ScreenPoint(tile.spr).x + 80);

		// Placing the cottage does the objective: the reward is paid, the quest-complete window shows it.
		BuyAndPlace(101);
		SOLRADORScene done = Shown("quest_complete");
		Assert.Equal("A new home", Text(done, "txt_name"));
		Assert.Equal("50", Text(done, "txt_ic_1"));
		Assert.True(p.quests.IsQuestComplete(1));
		Assert.Equal(300 + 50, p.coins);                  // the cottage is paid when its building starts
		Tap(done.GetElementByName("btn_ok"));
		FramesUntil(() => QuestCompleteDialog.me == null && QuestBar.icons.Any(i => i.quest.id == 2), 120, "the next quests on the bar");
		Assert.DoesNotContain(QuestBar.icons, i => i.quest.id == 1);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void TheTutorialOnANewPlayerAdvancesOnTheTapsItAsks()
	{
		Device.Run(nameof(TheTutorialOnANewPlayerAdvancesOnTheTapsItAsksSteps));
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
		Device.Run(nameof(LevelUpPaysItsIncomeAndAnAchievementReachedGoesToPlayGamesSteps));
	}

	public static void LevelUpPaysItsIncomeAndAnAchievementReachedGoesToPlayGamesSteps()
	{
		StartToMainScreen();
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
		Tap(up.GetElementByName("btn_share"));
		FramesUntil(() => !OnScreen("level_up").Any(), 120, "level-up closed");
		Assert.Equal(coins + 50, p.coins);
		Assert.Equal(cri + 1, p.cri);

		// The achievements window lists each achievement with its progress.
		Tap(GameGUI.scene_main.GetElementByName("ach"));
		Shown("achievement");
		List<SOLRADORScene> rows = OnScreen("achieve_obj_").ToList();
		Assert.Equal(3, rows.Count);
		Assert.Contains(rows, r => Text(r, "txt_pb") == "0 / 2");
		Tap(OnScreen("achievement").Single().GetElementByName("close"));
		FramesUntil(() => !OnScreen("achievement").Any(), 120, "achievements closed");

		// A building finished reaches the builder's first grade: its window, and Play Games told.
		p.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD, 101);
		SOLRADORScene ach = Shown("achievement_new");
		Assert.Equal("Builder", Text(ach, "txt2"));
		Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.Instance.Steps["ach_builder"]);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpires()
	{
		Device.Run(nameof(AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpiresSteps));
	}

	public static void AFoundCollectionItemOpensItsBubbleAFullSetIsExchangedAndATimedItemExpiresSteps()
	{
		StartToMainScreen();
		Player p = MainGame.player;
		int coins = p.coins, cri = p.cri;

		// A gem of the treasure set dropped and picked up: the collection's bubble, which opens the collections.
		new GameRes(13, 1).ProcessDrop();
		FramesUntil(() => SideFairyBubble.me is ShowCollectionBubble, 300, "the collection bubble");
		Assert.Equal(1, p.resources.GetItemsCount(13));
		SOLRADORScene bubble = (SOLRADORScene)typeof(SideFairyBubble).GetField("scene", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SideFairyBubble.me);
		Assert.Equal("Treasure", Text(bubble, "b_head_txt"));
		Tap(bubble.GetElementByName("b_res_btn"));
		Shown("collection");
		SOLRADORScene row = OnScreen("collection_obj_").Single();
		Assert.Equal("Treasure", Text(row, "txt_name"));
		Tap(OnScreen("collection").Single().GetElementByName("close"));
		FramesUntil(() => !CollectionsDialog.visible && !OnScreen("collection").Any(), 120, "collections closed");

		// With the ring and the crown too the set is full: exchanging it takes one of each and pays.
		p.AddRes(new GameRes(11, 1));
		p.AddRes(new GameRes(12, 1));
		Tap(GameGUI.scene_main.GetElementByName("chest"));
		Shown("collection");
		Tap(OnScreen("collection_obj_").Single().GetElementByName("btn_exchange"));
		FramesUntil(() => p.coins == coins + 100, 300, "the set's reward");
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
		Device.Run(nameof(FortuneWheelSpinsFreeOrForCrystalsAndIsRefusedWithoutThemSteps));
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
		StartToMainScreen();
		Player p = MainGame.player;
		Assert.Equal(10, p.cri);

		// No free spin yet: a spin costs its balance price.
		Tap(GameGUI.scene_main.GetElementByName("main_3"));
		SOLRADORScene wheel = Shown("fortune_wheel");
		SpinAndWaitForThePrize(wheel);
		Assert.Equal(10 - MainGame.game_data.fortune_price, p.cri);

		// A free spin bought (one more a day, and one now): the spin then costs nothing.
		Tap(wheel.GetElementByName("btn_left"));
		Tap(Shown("simple_window").GetElementByName("button"));
		FramesUntil(() => FortuneWheel.me != null && OnScreen("fortune_wheel").Any(s => !s.is_animating_window), 150, "the wheel again");
		int cri = 10 - MainGame.game_data.fortune_price - MainGame.game_data.fortune_spin_prices[0];
		Assert.Equal(cri, p.cri);
		int free = p.unistorage.GetIntValueOrDefault("free_spins", 0);
		Assert.True(free > 0);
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
		Assert.Null(EngineLoop.LastException);
	}
}
