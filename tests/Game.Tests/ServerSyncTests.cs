using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's talk with its server (stubs/Server, started here in-process): the sync at start,
/// the cloud save, a purchase, a server error. RefFactory is driven as MainGame.Update drives it,
/// one RefFactory.Update per engine frame.
/// </summary>
public class ServerSyncTests : IDisposable
{
	/// <summary>What MainGame.Update does each frame for the server and the products list.</summary>
	class ServerPump : MonoBehaviour
	{
		void Update()
		{
			GJCommon.UpdateTicks();
			if (MainGame.need_prod_update)
				MainGame.GetProdIdFromServer();
			RefFactory.Update();
		}
	}

	static readonly string ServerDir = Path.Combine(Path.GetTempPath(), "server-sync-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
	static readonly string DefaultDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
	readonly string device_dir;

	// HttpClient reads HTTP_PROXY once per process: the server is up and the proxy set when the test
	// assembly loads, before any test makes its first WWW, as the start program does.
#pragma warning disable CA2255
	[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
	internal static void StartServer()
	{
		// A device's load context (GameOnDevice) loads a copy of this assembly: the process keeps its one server.
		if (AppDomain.CurrentDomain.GetData(nameof(ServerDir)) != null)
			return;
		AppDomain.CurrentDomain.SetData(nameof(ServerDir), ServerDir);
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var thread = new Thread(() => Server.Program.Main(new[] { "--port", port.ToString(), "--data", ServerDir }));
		thread.IsBackground = true;
		thread.Start();
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
		var sw = Stopwatch.StartNew();
		while (sw.ElapsedMilliseconds < 5000)
		{
			try { using (new System.Net.Sockets.TcpClient("127.0.0.1", port)) break; }
			catch (System.Net.Sockets.SocketException) { Thread.Sleep(20); }
		}
	}

	/// <summary>A new device: its own data folder, the balance data, a player made as the game makes it.</summary>
	public ServerSyncTests()
	{
		EngineLoop.Reset();
		device_dir = Path.Combine(Path.GetTempPath(), "server-sync-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Application.SetPersistentDataPath(device_dir);
		ResetStatics();
		Screen.SetSize(1024, 768);
		GJScreenCore.Init();
		MainGame.prefs = new GamePreferences();
		MainGame.game_data = GJCommons.LoadResource<GameData>(GameData.RESOURCE_NAME);
		var main = new GameObject("Main Game");
		main.SetActive(false);
		MainGame game = main.AddComponent<MainGame>();
		game.saveManager = new SaveManager(Application.persistentDataPath + "/");
		var sprite = new GameObject("ex2D Sprite Prefab");
		sprite.AddComponent<exSprite>();
		game.ex2d_sprite_prefab = sprite.AddComponent<GJSprite>();
		sprite.SetActive(false);
		var map_sprite = new GameObject("tk2D Sprite Prefab");
		new GameObject("tk2D Sprite Prefab picture").AddComponent<tk2dSprite>().transform.parent = map_sprite.transform;
		game.tk2d_sprite_prefab = map_sprite.AddComponent<GJSprite>();
		map_sprite.SetActive(false);
		MainGame.player = new Player();
		MainGame.player.CreatePlayer();
		new GameObject("server pump").AddComponent<ServerPump>();
	}

	public void Dispose()
	{
		InAppBilling.SetPaidForTests(false);
		ResetStatics();
		MainGame.player = null;
		MainGame.me = null;
		MainGame.prefs = null;
		MainGame.game_data = null;
		Player.start_map = null;
		GJL.cur_lang = null;
		GJL.cur_locale = null;
		EngineLoop.Reset();
		Application.SetPersistentDataPath(DefaultDataPath);
		try { Directory.Delete(device_dir, true); } catch (IOException) { }
	}

	static void ResetStatics()
	{
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
		RefFactory.sending_code = string.Empty;
		RefFactory.need_accept = false;
		RefFactory.was_linked = false;
		RefFactory.exclusives_loaded = false;
		RefFactory.internet_connevtion_ok = false;
		GJIsoEngine.objs_on_scene = new GJIsoCityObjectList();
		CloudStorage.stack.Clear();
		CloudStorage.in_progress = false;
		CloudStorage.finished = false;
		CloudStorage.storage_data = null;
		MainGame.prices = new DonatePrices();
		MainGame.prod_www = null;
		MainGame.need_prod_update = false;
		MainGame.cache_purchases = new SavedPurchase();
		MainGame.billing = new BillingManager();
		SimpleWindow.me = null;
		GJTextField.general_prefab = null;
		CloudStorageDialog.visible = false;
		SOLRADOREngine.UnsetModal();
		GuiScenes.Clear();
	}

	/// <summary>Forgets the GUI scenes loaded and shown.</summary>
	class GuiScenes : SOLRADOREngine
	{
		public static readonly string[] Names = { "simple_window", "storage_dialog" };

		public static void Clear()
		{
			scenes.Clear();
			scenes_on_screen.Clear();
			elements_on_screen.Clear();
		}
	}

	/// <summary>The GUI as MainStartInit and GameGUI.LoadGUIScenes set it up, with the windows these tests open.</summary>
	static void InitGui()
	{
		GJL.LoadLangugage();
		GJSpriteStruct s = GJex2D.CreateEx2DSprite("GUI Prefab");
		s.go.layer = 10;
		SOLRADOREngine.Init(null, s.go, 1024, 768);
		foreach (string name in GuiScenes.Names)
			SOLRADOREngine.LoadScene(MainGame.prefs.GUI_SCENES_PATH_ROOT + name);
		GJTextField.general_prefab = (GameObject)GJCommons.LoadResource("General Text Prefab");
	}

	static string ShownText(string element)
	{
		return SOLRADOREngine.GetSceneByName("simple_window").GetElementByName(element).txt.text;
	}

	/// <summary>The next launch: the server session starts anew, the device keeps its save and prefs.</summary>
	static void Relaunch()
	{
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
	}

	/// <summary>Runs frames until the condition holds, for at most 10 s of real time.</summary>
	static bool RunUntil(Func<bool> done)
	{
		var sw = Stopwatch.StartNew();
		while (sw.ElapsedMilliseconds < 10000)
		{
			EngineLoop.RunFrame();
			if (done())
				return true;
			Thread.Sleep(2);
		}
		return false;
	}

	/// <summary>
	/// The start as MainGame makes it: the products list asked for while loading, then the server's
	/// start-up chain from OnInit to the end of the cloud-save check.
	/// </summary>
	static void SyncAtStart()
	{
		MainGame.ConectToServer();
		Assert.True(RunUntil(() => MainGame.prices.has_prod_id), "no products list");
		CloudStorage.finished = false;
		RefFactory.OnInit();
		Assert.True(RunUntil(() => CloudStorage.finished && RefFactory.cur_state == RefFactory.OK), "sync at start stopped in state " + RefFactory.cur_state);
	}

	[Fact]
	public void SyncAtStartRegistersLogsInAndReadsTheLists()
	{
		SyncAtStart();

		Player p = MainGame.player;
		Assert.True(p.ref_reg);
		Assert.NotEqual(string.Empty, RefFactory.token);
		Assert.Equal(6, p.ref_code.Length);                                  // profile
		Assert.NotNull(MainGame.game_data.GetRefType("invite"));              // reftype list
		Assert.True(RefFactory.exclusives_loaded);                           // exclusive list
		Assert.Equal("0.99", MainGame.prices.GetProd("crystal_pack_1").simple_price_count); // payment list
		Assert.NotEqual(string.Empty, CloudStorage.GetLocalStorageID());     // storage get, then put
		Assert.True(RefFactory.was_linked);                                  // device link
	}

	[Fact]
	public void CloudSaveIsPutAndGotBack()
	{
		InitGui();
		SyncAtStart();                              // no cloud save yet: the local one is put
		string storage_id = CloudStorage.GetLocalStorageID();
		string savedata_id = CloudStorage.GetLocalSaveDataID();
		string put_data = MainGame.player.Encode();

		Relaunch();
		SyncAtStart();                              // the same save comes back: nothing to do
		Assert.Equal(storage_id, CloudStorage.storage_data.id);
		Assert.Equal(savedata_id, CloudStorage.storage_data.savedata_id);
		Assert.Equal(MainGame.player.xp, CloudStorage.storage_data.xp);
		Assert.Equal(MainGame.player.cri, CloudStorage.storage_data.cri);
		Assert.Equal(savedata_id, CloudStorage.GetLocalSaveDataID());
		Assert.False(CloudStorageDialog.visible);

		// An older local save (another save id, less xp): the full cloud save is fetched and offered.
		Relaunch();
		PlayerPrefs.SetString("savedata_id", "older");
		int cloud_xp = MainGame.player.xp;
		MainGame.player.xp = cloud_xp - 1;
		RefFactory.OnInit();
		Assert.True(RunUntil(() => CloudStorageDialog.visible), "no cloud save offered, state " + RefFactory.cur_state);
		Assert.Equal(put_data, CloudStorage.storage_data.data);
		Assert.Equal(cloud_xp, CloudStorage.storage_data.xp);
	}

	[Fact]
	public void PurchaseAnsweredUnpaidLeavesTheCrystals()
	{
		InitGui();
		SyncAtStart();
		AtomDonatePrice pack = MainGame.prices.cri_price[1];
		int cri = MainGame.player.cri;

		MainGame.billing.PurchaseProduct(pack.prod_id);     // as the bank's product button does
		Assert.Equal(cri, MainGame.player.cri);
		Assert.Empty(MainGame.cache_purchases.order_ids);

		// Paid: the pack and its bonus are given once, doubled by the server's timed bank sale
		// (presets.json), and the order is consumed.
		InAppBilling.SetPaidForTests(true);
		MainGame.billing.PurchaseProduct(pack.prod_id);
		Assert.Equal(cri + (pack.count + pack.bonus) * 2, MainGame.player.cri);
		Assert.Empty(MainGame.cache_purchases.order_ids);
		Assert.Equal(GJL.L("BUY_SUCCESS"), ShownText("header"));
	}

	[Fact]
	public void ServerErrorCodeShowsItsMessage()
	{
		InitGui();
		SyncAtStart();

		RefFactory.UseRef("NO-SUCH-CODE");                   // code 20
		Assert.True(RunUntil(() => RefFactory.cur_state == RefFactory.OK));
		Assert.Equal(GJL.L("REF_USE_ERROR_HDR"), ShownText("header"));
		Assert.Equal(GJL.L("REF_USE_ERROR_TXT_20"), ShownText("text"));

		RefFactory.UseRef(MainGame.player.ref_code);         // code 21: the player's own code
		Assert.True(RunUntil(() => RefFactory.cur_state == RefFactory.OK));
		Assert.Equal(GJL.L("REF_USE_ERROR_TXT_21"), ShownText("text"));

		// The session ended (code 4, no payload): the totals asked at a level up and a storage get
		// end their wait, and a later storage get is answered too.
		RefFactory.token = "ended";
		RefFactory.RequestTotals();
		Assert.True(RunUntil(() => RefFactory.cur_state == RefFactory.OK), "totals stopped in state " + RefFactory.cur_state);
		for (int i = 0; i < 2; i++)
		{
			RefFactory.StorageGet();
			Assert.True(RunUntil(() => RefFactory.cur_state == RefFactory.OK), "storage get stopped in state " + RefFactory.cur_state);
		}
	}
}
