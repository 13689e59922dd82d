using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Start, save and leave as a player runs them from the start program (start/Program.cs): the
/// saved town on the next run, pause and resume, the back key's exit dialog, the options, and the
/// windows the server's files open (a newer version, a rate preset).
/// </summary>
public class JobsStartSaveTests : IDisposable
{
	readonly string device_dir = Path.Combine(Path.GetTempPath(), "start-save-tests-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));

	public JobsStartSaveTests()
	{
		// One server a process: HTTP_PROXY is read once, so the one ServerSyncTests starts is used.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ServerSyncTests).TypeHandle);
	}

	public void Dispose()
	{
		try { Directory.Delete(device_dir, true); } catch (IOException) { }
	}

	/// <summary>
	/// A run of the app as a process of its own: the game keeps its state in statics, once a
	/// process as on a device, so the game, the engine stand-in, the start program and this class
	/// are loaded afresh and the run's steps (a static method of this class) run on them.
	/// </summary>
	class AppProcess : AssemblyLoadContext
	{
		static readonly string[] Own = { "start", "Game", "UnityEngine", "UnityScriptRuntime", "Plugins", "ex2D", "Server", "Game.Tests" };

		protected override Assembly Load(AssemblyName name)
		{
			return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}

		public static object Run(string steps, params object[] args)
		{
			Assembly tests = new AppProcess().LoadFromAssemblyName(new AssemblyName("Game.Tests"));
			// Its copy of this assembly starts no server of its own (ServerSyncTests.StartServer); the run uses the tests' one.
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
			System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(tests.ManifestModule.ModuleHandle);
			Environment.SetEnvironmentVariable("HTTP_PROXY", proxy);
			try
			{
				return tests.GetType(nameof(JobsStartSaveTests)).GetMethod(steps, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally
			{
				string dir = (string)tests.GetType(nameof(ServerSyncTests)).GetField("ServerDir", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				try { Directory.Delete(dir, true); } catch (IOException) { }
			}
		}
	}

	/// <summary>Frames as the engine runs them, a little faster than the device's pace.</summary>
	static void Frames(int n)
	{
		for (int i = 0; i < n && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(3);
		}
	}

	static void FramesUntil(Func<bool> done, double seconds, string what)
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && sw.Elapsed.TotalSeconds < seconds)
			Frames(1);
		Assert.True(done(), what + ": not reached in " + seconds + " s; " + StartProgram.Screenshot().Split('\n')[0]);
	}

	/// <summary>A start on the device up to the main screen with the HUD (unless a window comes), a welcome window closed.</summary>
	static void Start(string device, bool hud = true)
	{
		Application.SetPersistentDataPath(device);
		StartProgram.BuildScene();
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 60, "main screen");
		SOLRADORScene welcome = OnScreen("maskot_window");
		if (welcome != null)
			Tap(welcome.GetElementByName("close"));
		if (hud)
			FramesUntil(() => GameGUI.hud_really_visible && OnScreen("maskot_window") == null, 10, "HUD");
	}

	static SOLRADORScene OnScreen(string name)
	{
		var on_screen = (List<SOLRADORScene>)typeof(SOLRADOREngine)
			.GetField("scenes_on_screen", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return on_screen.FirstOrDefault(s => s.scene_name == name);
	}

	/// <summary>A tap at the centre of a GUI element, once its window has stopped moving.</summary>
	static void Tap(SOLRADORElement e)
	{
		SOLRADORScene scene = e.GetParentScene();
		FramesUntil(() => !scene.is_animating_window && !scene.is_playing, 5, scene.scene_name + " animation");
		Assert.True(e.visible, e.name + " is hidden");
		Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << e.go.layer)) != 0).OrderByDescending(c => c.depth).First();
		TapAt(cam.WorldToScreenPoint(e.spr.GetVisibleWorldRect().center));
	}

	static void TapAt(Vector2 p)
	{
		Input.BeginTouch(0, p);
		Frames(1);
		Input.EndTouch(0);
		Frames(2);
	}

	static void TapHud(string name)
	{
		Tap(GameGUI.scene_main.GetElementByName(name));
	}

	/// <summary>A cottage bought as the shop buys it and placed where it comes, the tutorial's task.</summary>
	static CityObject PlaceCottage()
	{
		int before = MainGame.player.GetCurrentMap().GetObjectsOnMap(101).Count;
		MainGame.me.BuildCO(101);
		Frames(5);
		Tap(OnScreen("move_co").GetElementByName("ok"));
		FramesUntil(() => OnScreen("quest_complete") != null, 10, "quest complete");
		Tap(OnScreen("quest_complete").GetElementByName("btn_ok"));
		FramesUntil(() => OnScreen("quest_complete") == null && GameGUI.hud_really_visible, 10, "quest complete closed");
		List<CityObject> houses = MainGame.player.GetCurrentMap().GetObjectsOnMap(101);
		Assert.Equal(before + 1, houses.Count);
		return houses[houses.Count - 1];
	}

	static int Count(PlayerMap m)
	{
		return new[] { m.map_house, m.map_pophouse, m.map_product, m.map_market, m.map_farm, m.map_untyped,
			m.map_junk, m.map_block, m.map_decor, m.map_road, m.map_dummy }.Sum(l => l.Count);
	}

	/// <summary>The screen centre of a map bubble showing the given sprite, or null.</summary>
	static Vector2? MapBubble(string sprite)
	{
		exSprite b = EngineLoop.AllObjects.Where(go => go.activeInHierarchy && go.name.StartsWith("Bubble CO #"))
			.Select(go => go.GetComponent<exSprite>()).FirstOrDefault(x => x != null && x.isShown && x.spriteName == sprite);
		return b == null ? (Vector2?)null : (Vector2)Camera.main.WorldToScreenPoint(b.GetVisibleWorldRect().center);
	}

	[Fact]
	public void ANewPlayersTownComesBackOnTheNextRun()
	{
		string played = (string)AppProcess.Run(nameof(NewPlayerPlacesACottageAndQuits), device_dir);
		AppProcess.Run(nameof(TheSavedTownIsBack), device_dir, played);
	}

	static string NewPlayerPlacesACottageAndQuits(string device)
	{
		Start(device);
		Player p = MainGame.player;
		Assert.True(p.tutorial_active);
		CityObject house = PlaceCottage();
		Assert.False(p.tutorial_active);
		string played = string.Join(" ", p.unique_id, p.coins, p.xp, p.cur_level, Count(p.GetCurrentMap()), house.x, house.y, house.build_step);
		Assert.False(StartProgram.Run("quit"));
		Assert.Null(EngineLoop.LastException);
		return played;
	}

	static void TheSavedTownIsBack(string device, string played)
	{
		Start(device);
		Player p = MainGame.player;
		string[] was = played.Split(' ');
		Assert.Equal(was.Take(5), new object[] { p.unique_id, p.coins, p.xp, p.cur_level, Count(p.GetCurrentMap()) }.Select(o => o.ToString()));
		Assert.Contains(p.GetCurrentMap().GetObjectsOnMap(101), h => h.x + " " + h.y + " " + h.build_step == string.Join(" ", was.Skip(5)));
		Assert.False(p.tutorial_active);
		Assert.Equal(GJCommon.FormatInt(p.coins), GameGUI.scene_main.GetElementByName("txt_money").txt.text);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void PauseCollectsTheDropsSavesAndHandsTheRemindersToTheNotificationsResumeTakesThemBack()
	{
		AppProcess.Run(nameof(PauseAndResume), device_dir);
	}

	static void PauseAndResume(string device)
	{
		Start(device);
		Player p = MainGame.player;
		var house = (COHouse)p.GetCurrentMap().map_house[0];
		house.rent_start_time -= house.GetCurBuildPhase().house_rent_time + 1;
		FramesUntil(() => MapBubble("orb_coins") != null, 5, "rent bubble");
		int coins = p.coins, xp = p.xp;
		TapAt(MapBubble("orb_coins").Value);
		Assert.True(DropObject.total_drops.coins > 0);

		Assert.True(StartProgram.Run("pause"));
		Assert.Equal(0, DropObject.total_drops.coins);
		Assert.True(p.coins > coins && p.xp > xp);
		Assert.Equal(p.Encode(), PlayerPrefs.GetString(Player.SAVE_KEY));
		// Reminders that would come at night are left out: the two-day one comes at this hour.
		string title = GJL.L("ANDROID_NOTIF_HDR");
		int hour = DateTime.Now.AddSeconds(3600 * 48).Hour;
		Assert.Equal(hour >= 9 && hour < 23, ELANManager.scheduled.Any(n => n.title == title && n.message == GJL.L("NOTIF_48H_TXT") && n.delay == 3600 * 48));
		Assert.All(ELANManager.scheduled, n => Assert.True(n.delay > 10 && n.title == title && n.message != ""
			&& DateTime.Now.AddSeconds(n.delay).Hour >= 9 && DateTime.Now.AddSeconds(n.delay).Hour < 23));

		Assert.True(StartProgram.Run("resume"));
		Assert.Empty(ELANManager.scheduled);
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void TheBackKeyOpensTheExitDialogNoClosesItYesSavesAndQuits()
	{
		AppProcess.Run(nameof(BackKey), device_dir);
	}

	static void BackKey(string device)
	{
		Start(device);
		Player p = MainGame.player;
		Assert.True(StartProgram.Run("key Escape"));
		SOLRADORScene dlg = OnScreen("delete_co_dlg");
		Assert.NotNull(dlg);
		Assert.Equal(GJL.L("TEXT_EXIT_GAME"), dlg.GetElementByName("text").txt.text);
		Assert.Equal(GJL.L("EXIT_GAME_SAVED_TEXT"), dlg.GetElementByName("saving_text").txt.text);
		Assert.True(Play.LiesOn(dlg, "txt_button", "button") && Play.LiesOn(dlg, "txt_button_no", "button_no"));   // "Yes" and "No" on their buttons
		Assert.True(Play.TextDrawn(dlg, "header").yMin > Play.TextDrawn(dlg, "text").yMax && Play.TextDrawn(dlg, "text").yMin > dlg.GetElementByName("button").spr.GetVisibleWorldRect().yMax && Play.WithinPanel(dlg));   // the header at the top, the buttons at the bottom
		Assert.Equal(p.Encode(), PlayerPrefs.GetString(Player.SAVE_KEY));
		Tap(dlg.GetElementByName("button_no"));
		FramesUntil(() => OnScreen("delete_co_dlg") == null && GameGUI.hud_really_visible, 5, "exit dialog closed");
		Assert.False(EngineLoop.QuitRequested);

		Assert.True(StartProgram.Run("key Escape"));
		dlg = OnScreen("delete_co_dlg");
		p.AddRes(new GameRes(5, 0, 0, 0, 0, 0));
		Tap(dlg.GetElementByName("button"));
		Assert.True(EngineLoop.QuitRequested);
		Assert.Equal(p.Encode(), PlayerPrefs.GetString(Player.SAVE_KEY));
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void OptionsKeepMusicAndSoundOverARestartZoomWithinLimitsPanTheMapAndTurnSleepBubblesOff()
	{
		AppProcess.Run(nameof(SetOptions), device_dir);
		AppProcess.Run(nameof(OptionsAreKept), device_dir);
	}

	static void SetOptions(string device)
	{
		Start(device);
		// The music and sound buttons start out of view; the options button brings them in and takes them out.
		Func<string, bool> listed = n => StartProgram.Screenshot().Contains("(GUI item " + n + ")");
		Assert.False(listed("b_music") || listed("b_snd"));
		TapHud("options");
		FramesUntil(() => !GameGUI.scene_main.is_playing, 10, "options shown");
		Assert.True(listed("b_music") && listed("b_snd"));
		Vector2 music = Play.ListedCentre("sprite hud_btn_b_music");
		TapHud("options");
		FramesUntil(() => !GameGUI.scene_main.is_playing, 10, "options hidden");
		Assert.False(listed("b_music") || listed("b_snd"));
		TapAt(music);
		Assert.True(Sound.music_on);
		// The shop hides and shows the HUD, which leaves them in; one options tap takes them out.
		TapHud("options");
		FramesUntil(() => !GameGUI.scene_main.is_playing, 10, "options shown");
		TapHud("shop");
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Tap(OnScreen("scene_shop").GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && OnScreen("scene_shop") == null, 60, "shop closed");
		Assert.True(listed("b_music") && listed("b_snd"));
		TapHud("options");
		FramesUntil(() => !GameGUI.scene_main.is_playing, 10, "options hidden");
		Assert.False(listed("b_music") || listed("b_snd"));
		TapHud("options");
		FramesUntil(() => !GameGUI.scene_main.is_playing, 10, "options shown");
		TapHud("b_music");
		TapHud("b_snd");
		Assert.False(Sound.music_on || Sound.sound_on);
		Assert.True(listed("music_off") && listed("sound_off"));

		TapHud("b_l1");
		Assert.Equal(0.8f, GJIsoEngine.GetZoomFactor(), 3);
		TapHud("b_l1");
		Assert.Equal(GJIsoEngine.MIN_ZOOM, GJIsoEngine.GetZoomFactor());
		for (int i = 0; i < 4; i++)
			TapHud("b_l2");
		Assert.Equal(GJIsoEngine.MAX_ZOOM, GJIsoEngine.GetZoomFactor());
		TapHud("b_l1");
		TapHud("b_l1");
		Assert.Equal(1f, GJIsoEngine.GetZoomFactor());
		Vector3 cam = Camera.main.transform.position;
		Assert.True(StartProgram.Run("drag 600 400 500 400"));
		Assert.Equal(cam.x + 100, Camera.main.transform.position.x, 1);

		// The sleep bubbles over idle buildings go with the edit menu's toggle.
		Assert.NotNull(MapBubble("orb_sleep"));
		TapHud("edit");
		FramesUntil(() => OnScreen("move_menu") != null, 5, "edit menu");
		Tap(OnScreen("move_menu").GetElementByName("zzzOrbEnabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("zzzOrbEnabled"));
		Frames(5);
		Assert.Null(MapBubble("orb_sleep"));
		Tap(OnScreen("move_menu").GetElementByName("close"));
		FramesUntil(() => OnScreen("move_menu") == null, 5, "edit menu closed");
		MainGame.player.tutorial_active = false;   // the next start opens no window
		Assert.False(StartProgram.Run("quit"));
		Assert.Null(EngineLoop.LastException);
	}

	static void OptionsAreKept(string device)
	{
		Start(device);
		Assert.False(Sound.music_on || Sound.sound_on);
		Assert.True(GameGUI.scene_main.GetElementByName("music_off").visible);
		Assert.DoesNotContain("(GUI item music_off)", StartProgram.Screenshot());
		Assert.False(GameGUI.scene_main.GetElementByName("b_snd").visible);
		Frames(5);
		Assert.Null(MapBubble("orb_sleep"));
		Assert.Null(EngineLoop.LastException);
	}

	[Fact]
	public void ANewerVersionOnTheServerOpensTheNewVersionWindowARatePresetTheRateDialog()
	{
		// The server takes files/ and lists/ from its data folder before the shipped ones (the
		// folder of the server started last: each test's copy starts one).
		string server = (string)typeof(Server.Program).GetField("dataDir", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		string versions = Path.Combine(server, "files", "versions_new_2.txt"), presets = Path.Combine(server, "lists", "presets.json");
		Directory.CreateDirectory(Path.GetDirectoryName(versions));
		Directory.CreateDirectory(Path.GetDirectoryName(presets));
		File.WriteAllText(versions, "|||1.1|market://details?id=kingdom||||||1.0||||main_bundle:1.0");
		File.WriteAllText(presets, "[{\"id\": 61, \"durationMillis\": 2592000000, \"attributes\": { \"modifier\": \"Rate\" }}]");
		try
		{
			AppProcess.Run(nameof(RateDialogAfterTheTutorial), device_dir);
			AppProcess.Run(nameof(NewVersionWindowAtStart), device_dir);
		}
		finally
		{
			File.Delete(versions);
			File.Delete(presets);
		}
	}

	static void RateDialogAfterTheTutorial(string device)
	{
		Start(device);
		PlaceCottage();
		FramesUntil(() => OnScreen("rate_us") != null, 120, "rate dialog");
		SOLRADORScene dlg = OnScreen("rate_us");
		Assert.Equal(GJL.L("RATE_HDR"), dlg.GetElementByName("header").txt.text);
		Play.WaitForAnimation(dlg); Assert.True(Play.LiesOn(dlg, "like_txt", "like_btn") && Play.LiesOn(dlg, "dislike_txt", "dislike_btn") && Play.WithinPanel(dlg));
		Tap(dlg.GetElementByName("like_btn"));
		Assert.Equal(AssetsVer.BUILD_VERSION.ToString(), PlayerPrefs.GetString("rate_us"));
		Assert.Contains(GamePreferences.GAME_STORE_URL, Application.OpenedURLs);
		MainGame.player.last_build_version = 9.9f;   // as the build before this one (1.0 is 10.0) saved it
		Assert.False(StartProgram.Run("quit"));
		Assert.Null(EngineLoop.LastException);
	}

	static void NewVersionWindowAtStart(string device)
	{
		Start(device, false);
		FramesUntil(() => OnScreen("simple_window") != null, 10, "new version window");
		SOLRADORScene dlg = OnScreen("simple_window");
		Assert.Equal(GJL.L("NEW_VERSION"), dlg.GetElementByName("header").txt.text);
		Assert.Equal(GJL.L("NEW_VERSION_AVAILABLE"), dlg.GetElementByName("text").txt.text);
		Tap(dlg.GetElementByName("button"));
		Assert.Contains("market://details?id=kingdom", Application.OpenedURLs);

		// Closed, the gift of this build comes next for a save of the one before, once.
		int cri = MainGame.player.cri;
		SimpleWindow new_version = SimpleWindow.me;
		Tap(dlg.GetElementByName("close"));
		FramesUntil(() => SimpleWindow.me != null && SimpleWindow.me != new_version && OnScreen("simple_window") != null, 120, "version gift");
		Tap(OnScreen("simple_window").GetElementByName("button"));
		FramesUntil(() => MainGame.player.cri == cri + 2, 300, "version gift taken");
		Assert.Equal(MainGame.cfg.build_ver, MainGame.player.last_build_version);
		Assert.Null(EngineLoop.LastException);
	}
}
