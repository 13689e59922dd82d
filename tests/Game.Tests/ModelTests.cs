using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's model as the program runs it: the player's save, spending, construction and
/// production over their balance times, quests counted and paid. Set up as MainStartInit,
/// DoMainLoad and InitPlayer do it; frames run the engine's part of MainGame.Update.
/// </summary>
public class ModelTests : IDisposable
{
	static readonly string DefaultDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
	readonly string device_dir;
	Action engine_frame;

	static GJSprite SpritePrefab(string name, bool tk2d)
	{
		var go = new GameObject(name);
		if (tk2d)
		{
			var child = new GameObject(name + " picture");
			child.AddComponent<tk2dSprite>();
			child.transform.parent = go.transform;
		}
		else
			go.AddComponent<exSprite>();
		go.transform.position = new Vector3(-99999, -99999, 0);
		return go.AddComponent<GJSprite>();
	}

	public ModelTests()
	{
		device_dir = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Launch();
	}

	/// <summary>
	/// A launch on the test's device: the scene's objects, MainStartInit's engines, DoMainLoad's
	/// balance data (the test's own copy), language, GUI scenes and rules, then the saved player
	/// (or a new one from CreatePlayer) brought up as InitPlayer does.
	/// </summary>
	void Launch()
	{
		ResetStatics();
		Application.SetPersistentDataPath(device_dir);
		Screen.SetSize(1024, 768);
		var cam = new GameObject("Movable Items Camera");
		cam.tag = "MainCamera";
		Camera map_cam = cam.AddComponent<Camera>();
		map_cam.orthographic = true;
		Camera gui_cam = new GameObject("GUI Camera").AddComponent<Camera>();
		gui_cam.orthographic = true;
		var main = new GameObject("Main Game");
		main.SetActive(false);
		MainGame g = main.AddComponent<MainGame>();
		g.ex2d_sprite_prefab = SpritePrefab("ex2D Sprite Prefab", false);
		g.tk2d_sprite_prefab = SpritePrefab("tk2D Sprite Prefab", true);
		g.grid_cell_prefab = new GameObject("Grid Cell");
		g.grid_cell_prefab.AddComponent<exSprite>();

		GJScreenCore.Init();
		GJIsoEngineBase.sprite_pack_initer = (GJIsoEngineBase.SpritePackIniter)Delegate.CreateDelegate(
			typeof(GJIsoEngineBase.SpritePackIniter), typeof(MainGame).GetMethod("InitSpritePack", BindingFlags.Static | BindingFlags.NonPublic));
		StatEngine.me = new StatEngine();
		MainGame.prefs = new GamePreferences();
		GJSpriteStruct s = GJex2D.CreateEx2DSprite("GUI Prefab");
		s.go.layer = 10;
		s.go.transform.position = new Vector2(-99999, -99999);
		MainGame.atlas_fonts = GJCommons.LoadAtlasResource("SpriteAtlases/" + MainGame.prefs.GUI_ATLASES_PATH + MainGame.prefs.MAIN_GUI_ATLAS_NAME, GJCommon.PVR_SUPPORTED, GJCommon.USE_ETC_TEXTURES);
		s.spr.SetSprite(MainGame.atlas_fonts, 0, false);
		SOLRADOREngine.Init(null, s.go, GJScreenCore.width, GJScreenCore.height);
		GJIsoDropObject.SetCameras(map_cam, gui_cam);
		GJIsoEngine.Init(g);

		MainGame.game_data = GJCommons.LoadResource<GameData>(GameData.RESOURCE_NAME);
		GJTextField.general_prefab = (GameObject)GJCommons.LoadResource("General Text Prefab");
		MainGame.FixTextPrefab(GJTextField.general_prefab);
		GameGUI.LoadGUIScenes();
		MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		GJL.LoadLangugage();
		typeof(MainGame).GetMethod("InitMainGameRules", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(g, null);
		MainGame.player = Player.DeserializeAndLoad(true);
		if (MainGame.player == null)
		{
			MainGame.player = new Player();
			MainGame.player.CreatePlayer();
		}
		InitPlayer(MainGame.player);
		MainGame.player.is_new = false;
		MainGame.game_starting = false;
		// MainGame.Update's engine part (base.Update: timers, rules, objects), without the
		// start-up steps before it.
		engine_frame = (Action)Activator.CreateInstance(typeof(Action), g, typeof(GJGameEngine).GetMethod("Update").MethodHandle.GetFunctionPointer());
	}

	/// <summary>What InitPlayer does for a player, new or loaded.</summary>
	static void InitPlayer(Player p)
	{
		if (!p.is_new)
		{
			p.LoadCustomCObjs();
			PlayerMap pm = p.GetCurrentMap();
			pm.OptimizeMap();
			foreach (var list in new[] { pm.map_house, pm.map_pophouse, pm.map_product, pm.map_market, pm.map_farm,
				pm.map_untyped, pm.map_junk, pm.map_block, pm.map_decor, pm.map_road, pm.map_dummy })
				for (int i = list.Count - 1; i >= 0; i--)
					list[i].ReInitSavedObject(pm);
		}
		p.achievments.InitAchSystem();
		p.InitMapGrid();
		p.RecalcPopulation();
		p.triggers.ClearAllTriggersLink();
		p.quests.InitQuestSystem();
		p.cur_level = MainGame.game_data.GetLevelFromXP(p.xp);
		p.TryNewChestLvl();
		p.UpdateBonusCounters();
	}

	public void Dispose()
	{
		ResetStatics();
		Application.SetPersistentDataPath(DefaultDataPath);
		try { Directory.Delete(device_dir, true); } catch (IOException) { }
	}

	static void ResetStatics()
	{
		EngineLoop.Reset();
		MainGame.game_starting = true;
		MainGame.player = null;
		MainGame.me = null;
		GJGameEngine._me = null;
		MainGame.building_object = null;
		MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		GJGameEngine.objects.Clear();
		GJGameEngine.object_need_update.Clear();
		GJGameEngine.object_need_smooth_update.Clear();
		GJIsoEngine.objs_on_scene = new GJIsoCityObjectList();
		GJIsoEngine.drop_on_scene.Clear();
		DropObject.total_drops = new GameRes();
		SideFairyBubble.me = null;
		QuestCompleteDialog.me = null;
		GJGameEngine.is_enabled = true;
		((Stack<Boo.Lang.ICallable>)typeof(WindowStacker).GetField("stack", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		WindowStacker.opened = false;
		WindowStacker.modal_on_close = null;
		SOLRADOREngine.UnsetModal();
		SOLRADOREngine.elements_on_screen.Clear();
		GuiScenes.Clear();
	}

	/// <summary>Forgets the GUI scenes a launch loaded (GameGUI.LoadGUIScenes loads them anew).</summary>
	class GuiScenes : SOLRADOREngine
	{
		public static void Clear() { scenes.Clear(); scenes_on_screen.Clear(); autoupdate.Clear(); }
	}

	/// <summary>One frame of MainGame.Update's model part: the clock, the engine's timers, rules and objects, the GUI.</summary>
	void Frame()
	{
		GJCommon.UpdateTicks();
		engine_frame();
		SOLRADOREngine.Update();
		EngineLoop.RunFrame();
	}

	/// <summary>Frames until the condition holds, for at most the given real seconds.</summary>
	bool RunUntil(Func<bool> done, double seconds)
	{
		var sw = Stopwatch.StartNew();
		while (sw.Elapsed.TotalSeconds < seconds)
		{
			Frame();
			if (done())
				return true;
			Thread.Sleep(10);
		}
		return false;
	}

	/// <summary>Taps the quest-complete window's OK until it has gone; the map's rules wait while it is up.</summary>
	void CloseQuestComplete()
	{
		QuestCompleteDialog dlg = QuestCompleteDialog.me;
		Assert.NotNull(dlg);
		Assert.False(GJGameEngine.is_enabled);
		Assert.True(RunUntil(() => { dlg.Close(); return QuestCompleteDialog.me == null; }, 5));
		Assert.True(GJGameEngine.is_enabled);
	}

	/// <summary>Buys building co_id in the shop and places it at (x, y), as MainGame.BuildCO and FinishBuilding do.</summary>
	static CityObject Place(int co_id, int x, int y)
	{
		MainGame.player.PlaceObjectForBuild(co_id, new Vector2(x, y));
		MainGame.player.FinishObjectForBuild();
		List<CityObject> l = MainGame.player.GetCurrentMap().GetObjectsOnMap(co_id);
		return l[l.Count - 1];
	}

	[Fact]
	public void SaveWrittenIsReadBackWithBuildingsResourcesAndQuests()
	{
		Player p = MainGame.player;
		CityObject house = Place(101, 82, 82);
		p.SpendRes(null, house.GetBuildPhase1Price(), house.StartBuildPhase);
		p.AddRes(new GameRes(0, 7, 0, 0, 3, 0));
		p.quests.CheckQuestObjective(QuestObjective.ACT_REMOVE_JUNK, 501);
		p.SerializeAndSave(false);
		int bst = house.build_start_time;
		string before = p.Encode();

		// The next run.
		Launch();
		Player q = MainGame.player;
		Assert.NotSame(p, q);
		// Everything comes back; the map's resource name is kept in its short form.
		Assert.Equal(before.Replace("Assets/Resources/GJ_Iso_Maps/map1.asset", "GJ_Iso_Maps/map1"), q.Encode());
		Assert.Equal(p.unique_id, q.unique_id);
		Assert.Equal(300 - 50 + 50, q.coins);           // house phase paid, quest 1 reward
		Assert.Equal(20 + 7, q.wood);
		Assert.Equal(10, q.xp);
		PlayerMap m = q.GetCurrentMap();
		Assert.Equal(p.GetCurrentMap().map_junk.Count, m.map_junk.Count);
		List<CityObject> houses = m.GetObjectsOnMap(101);
		Assert.Equal(2, houses.Count);
		CityObject h = houses.Find(o => o.x == 82 && o.y == 82);
		Assert.NotNull(h);
		Assert.Equal(0, h.build_step);
		Assert.Equal(bst, h.build_start_time);
		Assert.True(h.build_is_in_progress);
		Assert.NotNull(h.data);
		Assert.True(q.quests.IsQuestComplete(1));
		Assert.True(q.quests.IsQuestActive(2));
		Quest junk = q.quests.GetQuest(4);
		Assert.NotNull(junk);
		Assert.NotNull(junk.description);
		Assert.Equal(1, junk.progress[0]);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void SpendingMoreThanThePlayerHasIsRefusedAndWhatItHasIsTaken()
	{
		Player p = MainGame.player;
		int done = 0;
		p.SpendRes(null, new GameRes(1000, 0, 0, 0, 0, 0), () => done++);
		Assert.Equal(0, done);
		Assert.Equal(300, p.coins);
		var bubble = Assert.IsType<BuyResBubble>(SideFairyBubble.me);
		Assert.Equal(700, bubble.res_to_buy.coins);

		p.SpendRes(null, new GameRes(100, 5, 0, 0, 0, 0), () => done++);
		Assert.Equal(1, done);
		Assert.Equal(200, p.coins);
		Assert.Equal(15, p.wood);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void ConstructionAndAProductionOrderFinishAfterTheirBalanceTimes()
	{
		Player p = MainGame.player;
		MainGame.game_data.GetCOD(101).build_phase[0].phase_time = 2;
		CityObjectOrder bread = MainGame.game_data.GetCOD(201).product_order_list[0];
		bread.order_time = 1;

		// An order at the start map's bakery, paid, made, collected by a tap.
		var bakery = (COProduct)p.GetCurrentMap().GetObjectsOnMap(201)[0];
		bakery.ChooseOrderToProduct(bread);
		Assert.Equal(30 - 2, p.food);
		Assert.True(bakery.product_in_progress);
		int started = bakery.product_start_time;
		Assert.True(RunUntil(() => bakery.product_is_ready, 6));
		Assert.True(GJCommon.current_timestamp - started > 1);
		bakery.OnClick();
		Frame();
		Assert.False(bakery.product_is_ready);
		Assert.True(RunUntil(() => p.resources.GetItemsCount(1) == 1, 10));   // the drops land and are picked up
		Assert.Equal(300 + 10, p.coins);

		// A house from the shop: its construction waits for its price, then runs its time.
		CityObject house = Place(101, 82, 82);
		CloseQuestComplete();                             // placing it was quest 1
		for (int i = 0; i < 5; i++)
			Frame();
		Assert.False(house.build_is_in_progress);
		p.SpendRes(null, house.GetBuildPhase1Price(), house.StartBuildPhase);
		Assert.Equal(310 + 50 - 50, p.coins);
		started = house.build_start_time;
		var sw = Stopwatch.StartNew();
		Assert.True(RunUntil(() => house.is_build, 6));
		Assert.True(sw.Elapsed.TotalSeconds > 0.5);
		Assert.True(GJCommon.current_timestamp - started >= 2);
		Assert.Equal(1, house.build_step);
		Assert.Equal(10, DropObject.total_drops.xp);      // the phase's drop
		Assert.True(p.quests.IsQuestComplete(2));
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void QuestObjectivesAreCountedAndTheRewardPaid()
	{
		Player p = MainGame.player;
		Assert.True(p.quests.IsQuestActive(1));
		Assert.False(p.quests.IsQuestActive(4));
		Place(101, 82, 82);                               // places a house: quest 1 is done
		Assert.True(p.quests.IsQuestComplete(1));
		Assert.NotNull(QuestCompleteDialog.me);
		Assert.Equal(350, p.coins);
		Assert.Equal(10, p.xp);
		Quest junk = p.quests.GetQuest(4);                // started by quest 1
		Assert.NotNull(junk);

		p.quests.CheckQuestObjective(QuestObjective.ACT_REMOVE_JUNK, 501);
		Assert.Equal(1, junk.progress[0]);
		p.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_BUILDING, 101);
		Assert.Equal(350, p.coins);
		p.quests.CheckQuestObjective(QuestObjective.ACT_REMOVE_JUNK, 502);
		Assert.True(p.quests.IsQuestComplete(4));
		Assert.False(p.quests.IsQuestActive(4));
		Assert.Equal(380, p.coins);
		Assert.Equal(15, p.xp);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void AFriendIsAskedInsteadOfCrystalsForAtMostFiveCrystalsThreeTimesADay()
	{
		FriendBuyRequest asks = MainGame.player.friend_buy_request;
		int now = GJCommon.current_timestamp;
		Assert.False(asks.CanShowFriendRequest(FriendBuyRequest.MAX_REQUEST_CRI + 1));
		Assert.True(asks.CanShowFriendRequest(FriendBuyRequest.MAX_REQUEST_CRI));
		asks.FromGJCode((now - 100) + "&" + (now - 10) + "&" + FriendBuyRequest.MAX_DAY_REQUEST);
		Assert.False(asks.CanShowFriendRequest(1));
		// A day after the day's first request the count starts again; it is kept in the save.
		asks.FromGJCode((now - 86400) + "&" + (now - 10) + "&" + FriendBuyRequest.MAX_DAY_REQUEST);
		Assert.True(asks.CanShowFriendRequest(1));
		Assert.Equal(0, asks.day_request_count);
		Assert.Equal(asks.ToGJCode(), Player.Decode(MainGame.player.Encode()).friend_buy_request.ToGJCode());
	}
}
