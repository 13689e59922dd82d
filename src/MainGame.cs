/*
 * Runs the game from one Unity component: the constructor registers the exit and pause handlers,
 * Start loads the config and darkens the screen, and Update first calls MainStartInit once, then
 * steps through the logo phases, the last of which hands DoMainLoad to the preloader. DoMainLoad
 * waits for the asset bundles, loads or creates the player, rebuilds the saved map through
 * InitPlayer, wires the HUD buttons and sets game_init_done and then game_fully_started, which
 * gate the engine update, the back key and the pause handling. Static fields carry the shared
 * state: the player, the game data, the object being placed and global_state, which the building
 * methods test through IfGlobalStateIs. A placement goes from BuildCO or StartMoving to
 * FinishBuilding, which charges the price and ends in OnFinishBuildSucceed, or to CancelBuilding.
 * On pause or exit MyOnAppClosed collects the drops, schedules the local notifications and saves
 * the player.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Random = UnityEngine.Random;

[Serializable]
public class MainGame : GJGameEngine {
	/// <summary>
	/// Set in the constructor from the engine's own instance; ShowWaitingCircle does nothing while
	/// it is null, and OnFinishBuildSucceed restarts a build through it.
	/// </summary>
	[NonSerialized]
	public static MainGame me;
	/// <summary>
	/// Filled in DoMainLoad, either from the saved data or as a new player; RestartGame replaces it
	/// with a fresh one.
	/// </summary>
	[NonSerialized]
	public static Player player;
	[NonSerialized]
	public static Player tempPlayer;
	/// <summary>
	/// Read by InitRoadMask, the triggers and collections set-up, the version rewards and the
	/// notification schedule, so it must be in place before DoMainLoad reaches those steps.
	/// </summary>
	[NonSerialized]
	public static GameData game_data;
	/// <summary>
	/// True from StartCastleUpgrade until the last stage of DoCastleUpgradeAnimation ends; Update
	/// runs the animation each frame while it is set.
	/// </summary>
	[NonSerialized]
	private static bool castle_upgrade_animating;
	/// <summary>
	/// The object being placed or moved; SetBuildingObject swaps it and moves it in and out of iso
	/// sorting.
	/// </summary>
	[NonSerialized]
	public static CityObject building_object;
	[NonSerialized]
	public static bool building_object_has_been_moved;
	[NonSerialized]
	public static Vector3 old_building_position;
	[NonSerialized]
	public static float old_building_position_rot;
	/// <summary>
	/// FinishBuilding places nothing while this is false; StartMoving sets it to true at the start
	/// of a move.
	/// </summary>
	[NonSerialized]
	public static bool building_object_can_be_built;
	/// <summary>
	/// Built by InitRoadMask from every road id in the game data.
	/// </summary>
	[NonSerialized]
	public static RoadMaskList road_mask = new RoadMaskList ();
	/// <summary>
	/// Filled from the product list text that ConectToServer downloads and GetProdIdFromServer
	/// parses.
	/// </summary>
	[NonSerialized]
	public static DonatePrices prices = new DonatePrices ();
	/// <summary>
	/// Keeps the version rewards from being queued more than once in one run of the program.
	/// </summary>
	[NonSerialized]
	public static bool ver_rew_shown;
	[NonSerialized]
	public static bool show_daily_bonus;
	[NonSerialized]
	public static bool can_show_daily_bonus;
	/// <summary>
	/// Starts at GSTATE_MAIN; every IfGlobalStateIs overload compares its arguments with this
	/// value.
	/// </summary>
	[NonSerialized]
	private static int global_state = GSTATE_MAIN;
	/// <summary>
	/// The state codes run from 1 to 6; GSTATE_MAIN has no initializer and so is 0, which keeps all
	/// seven values apart.
	/// </summary>
	[NonSerialized]
	public static int GSTATE_MAP_EDITING = 1;
	[NonSerialized]
	public static int GSTATE_OBJ_BUILDING = 2;
	[NonSerialized]
	public static int GSTATE_OBJ_DELETING = 3;
	[NonSerialized]
	public static int GSTATE_OBJ_BUILDING_ROAD = 4;
	[NonSerialized]
	public static int GSTATE_OBJ_TO_INVENTORY = 5;
	[NonSerialized]
	public static int GSTATE_INV_BUILDING = 6;
	[NonSerialized]
	public static int GSTATE_MAIN;
	/// <summary>
	/// Set when a repeated junk placement from the inventory is started again in
	/// OnFinishBuildSucceed.
	/// </summary>
	[NonSerialized]
	public static bool build_from_inventory;
	/// <summary>
	/// Part of the inventory item id that a placement from the inventory spends: all_id +
	/// ID_CITY_OBJECT * (1 + phase). BuildCO resets it to 0.
	/// </summary>
	[NonSerialized]
	public static int build_from_inv_phase;
	/// <summary>
	/// 0 is the wait before the fade, 1 the cross-fade between castle sprites, anything higher the
	/// hold after it.
	/// </summary>
	[NonSerialized]
	private static int castle_fx_stage;
	[NonSerialized]
	private static float castle_fade_start_time;
	/// <summary>
	/// Seconds, compared with GJCommon.ticks_in_seconds; the three stages take 2.5 + 0.5 + 2 = 5
	/// seconds in all.
	/// </summary>
	[NonSerialized]
	private static float CASTLE_FADE_TIME = 0.5f;
	[NonSerialized]
	private static float CASTLE_FADE_DELAY_BEFORE = 2.5f;
	[NonSerialized]
	private static float CASTLE_FADE_DELAY_AFTER = 2;
	/// <summary>
	/// Keeps the castle atlas swap to one time in the middle of the fade.
	/// </summary>
	[NonSerialized]
	private static bool castle_2_was_created;
	[NonSerialized]
	private static GJSprite castle_sprite;
	[NonSerialized]
	private static int castle_upgrade_from_level;
	[NonSerialized]
	private static int castle_upgrade_to_level;
	[NonSerialized]
	private static GameObject castle_fx;
	[NonSerialized]
	public static bool social_try_to_open;
	/// <summary>
	/// The pending download of the product list; ConectToServer starts it and GetProdIdFromServer
	/// reads it once it is done.
	/// </summary>
	[NonSerialized]
	public static WWW prod_www;
	/// <summary>
	/// While set, Update calls GetProdIdFromServer each frame until the download ends.
	/// </summary>
	[NonSerialized]
	public static bool need_prod_update;
	[NonSerialized]
	public static Camera movable_items_camera;
	public Camera gui_camera;
	[NonSerialized]
	public static GamePreferences prefs;

	/// <summary>
	/// Public fields set on the component; Start and the fade code switch their renderers on and
	/// off.
	/// </summary>
	public GameObject black_square;
	public GameObject black_square2;
	public GameObject white_square;
	[NonSerialized]
	public static GameObject build_dim_square;
	/// <summary>
	/// The fade runs while this is set; BlackSquareFadeUpdate clears it once the fade time has
	/// passed.
	/// </summary>
	private bool fading_black_square;
	private float black_square_fade_time_start;
	private bool black_square_fading_in;
	/// <summary>
	/// While set, Update does nothing but call MainStartInit, which clears it.
	/// </summary>
	private bool waiting_for_first_start_init;
	/// <summary>
	/// Set around the expansion file fetch in InitOBB; MainStartInit waits while it is set.
	/// </summary>
	private bool waiting_for_download_pack;
	private bool showing_logo;
	private float show_logo_start_time;
	[NonSerialized]
	private static float LOGO_SHOW_TIME = 2;
	private DynamicPicture logo;
	/// <summary>
	/// Stepped by Update from 0 to 6, one step in each frame with no fade and no logo hold running;
	/// values above 6 mean the logos are done.
	/// </summary>
	private int logo_phase;
	/// <summary>
	/// Set near the end of DoMainLoad; before that the engine's update, the leaderboards, the pause
	/// handling and the notifications are skipped.
	/// </summary>
	[NonSerialized]
	public static bool game_init_done;
	/// <summary>
	/// Set when DoMainLoad has to create a new player, and cleared once the test-server tutorial
	/// skip has been checked.
	/// </summary>
	private bool player_is_just_created;
	public BinarySplitConfig bin_cfg;
	[NonSerialized]
	private static float BLACK_SQUARE_FADE_TIME = 0.5f;
	/// <summary>
	/// Cleared in Start on debug builds.
	/// </summary>
	[NonSerialized]
	private static bool USE_FIKSU = true;
	public GameOptions game_options;
	[NonSerialized]
	public static bool override_build_price;
	[NonSerialized]
	public static BillingManager billing = new BillingManager ();
	[NonSerialized]
	public static SavedPurchase cache_purchases = new SavedPurchase ();
	[NonSerialized]
	public static exAtlas atlas_fonts;
	[NonSerialized]
	public static AssetBundle custom_gfx_assetbundle;
	/// <summary>
	/// DoMainLoad leaves this true before the bundle wait, so on a first start a missing main
	/// bundle makes the download start again.
	/// </summary>
	[NonSerialized]
	public static bool need_to_load_assets_anyway;
	[NonSerialized]
	private static int update_counter;
	[NonSerialized]
	public static bool need_process_purchases_queue_after_init;
	[NonSerialized]
	public static GJSponsorPay sponsor_pay;
	/// <summary>
	/// DoMainLoad waits frame by frame while this is true, before it waits for the asset versions.
	/// </summary>
	[NonSerialized]
	public static bool cant_load_game;
	[NonSerialized]
	public static bool need_restore_gamescripts;
	[NonSerialized]
	public static string restore_gamescripts = string.Empty;
	[NonSerialized]
	public static ArrayList restore_gamescriptsList;
	/// <summary>
	/// The crystal part of the price of the current placement; OnFinishBuildSucceed reports it to
	/// the statistics and resets it to 0.
	/// </summary>
	[NonSerialized]
	static int on_finish_build_cri_price;
	/// <summary>
	/// Loaded in Start from the "config" resource, or created blank when that fails.
	/// </summary>
	[NonSerialized]
	public static GlobalConfig cfg;

	public exSprite cinematic_top;
	public exSprite cinematic_bot;
	double benchmark_start_time;
	int benchmark_frames;
	[NonSerialized]
	public static bool on_close_do_nothing;

	public GJSprite ex2d_sprite_prefab;
	public GJSprite tk2d_sprite_prefab;
	public WaitingCircle waiting_circle;
	public WaitingCircle waiting_circle_2;
	/// <summary>
	/// Counts frames after start-up; Leaderboards.Every10FramesUpdate runs when it is a multiple of
	/// 10.
	/// </summary>
	private int frame_counter;
	public GameObject grid_cell_prefab;
	[NonSerialized]
	public static bool REFCODE_SYSTEM_ENABLED = true;
	[NonSerialized]
	public static int cur_offer_n;
	/// <summary>
	/// Set when DoMainLoad finishes, with the same clock as GJCommon.GetNowTimestamp.
	/// </summary>
	[NonSerialized]
	public static int start_session_time;
	public BlackHole black_hole;
	/// <summary>
	/// CreateLocalNotification keeps the calendar days used so far by the current run of one
	/// notification type; a new type clears the list.
	/// </summary>
	[NonSerialized]
	public static int last_notif_type = -1;
	[NonSerialized]
	public static List<int> day_list = new List<int> ();
	/// <summary>
	/// Makes InitOBB run its check at most once in a run of the program.
	/// </summary>
	[NonSerialized]
	static bool obb_init_done;
	private bool cross_promo_showed;
	/// <summary>
	/// Craft orders with less time left than this get no notification of their own.
	/// </summary>
	[NonSerialized]
	private static int CRAFT_TIME_MIN_FOR_NOTIFY = 300;
	/// <summary>
	/// In seconds, compared with GetSecondsToNextTax: a tax ready in under 45 minutes (2700 / 60)
	/// gets no notification.
	/// </summary>
	[NonSerialized]
	private static int TAX_TIME_MIN_FOR_NOTIFY = 2700;
	/// <summary>
	/// Set as the last step of the start-up in DoMainLoad; the banners and the back key wait for
	/// it.
	/// </summary>
	[NonSerialized]
	public static bool game_fully_started;
	[NonSerialized]
	public static bool already_loaded;
	[NonSerialized]
	public static bool deep_link_pause;
	/// <summary>
	/// Construction time, in GJCommon timestamp units; DoMainLoad subtracts it to report how long
	/// the whole load took.
	/// </summary>
	private long start;
	public SaveManager saveManager;

	/// <summary>
	/// Built by Unity with the component; registers the handlers under the key "mainGame" and marks
	/// the first-start init as pending for Update.
	/// </summary>
	public MainGame ()
	{
		waiting_for_first_start_init = true;
		game_options = new GameOptions ();
		start = GJCommon.GetNowTimestamp ();
		GJGameEngine.AddExitHandler ("mainGame", OnApplicationExit);
		GJGameEngine.AddPauseHandler ("mainGame", OnPauseApplication);
		// Null when the engine's instance is not a MainGame, in which case ShowWaitingCircle does
		// nothing.
		me = GJGameEngine._me as MainGame;
		GJCommon.UpdateTicks ();
		need_process_purchases_queue_after_init = false;
	}

	/// <summary>
	/// Only on split-binary builds and at most once: when an expansion path exists but no main OBB
	/// file is found, the file is fetched, with waiting_for_download_pack set during the fetch.
	/// </summary>
	private void InitOBB ()
	{
		if (obb_init_done || !bin_cfg.spit_binary)
			return;
		obb_init_done = true;

		UnityEngine.Debug.Log ("GooglePlayDownloader init");
		string expPath = GooglePlayDownloader.GetExpansionFilePath ();
		UnityEngine.Debug.Log ("GooglePlayDownloader path: " + expPath);
		// With no expansion path nothing is fetched, and obb_init_done stays set, so later calls
		// do not look again.
		if (expPath != null) {
			string main = GooglePlayDownloader.GetMainOBBPath (expPath);
			string patch = GooglePlayDownloader.GetPatchOBBPath (expPath);
			UnityEngine.Debug.Log ("GooglePlayDownloader other paths: " + main + "; " + patch);
			if (main == null) {
				waiting_for_download_pack = true;
				GooglePlayDownloader.FetchOBB ();
				UnityEngine.Debug.Log ("GooglePlayDownloader end fetch");
				waiting_for_download_pack = false;
			}
		}
	}

	/// <summary>
	/// Marks every road object listed in the game data on the road mask; ids with no iso object are
	/// logged and skipped, so one missing road does not stop the rest.
	/// </summary>
	private void InitRoadMask ()
	{
		UnityEngine.Debug.Log ("InitRoadMask");
		foreach (int r_id in CollectionViews.GetArray<int> (game_data.road_id)) {
			GJIsoObject c = GJIsoEngineBase.GetGJIsoObject (r_id);
			if (c == null) {
				UnityEngine.Debug.LogWarning ("InitRoadMask, c is null, r_id = " + r_id);
				continue;
			}
			road_mask.FillRoadMask (c);
		}
	}

	#region rules
	/// <summary>
	/// Binds each rule to the one event type it handles; DoMainLoad calls this once, after the
	/// dummy resources exist.
	/// </summary>
	private void InitMainGameRules ()
	{
		AddRule (new R_COMove (new int[] { GEOT.T_CO_MOVE }));
		AddRule (new R_CORemove (new int[] { GEOT.T_CO_REMOVE }));
		AddRule (new R_COToInventory (new int[] { GEOT.T_CO_TO_INVENTORY }));
		AddRule (new R_COCharm (new int[] { GEOT.T_CO_CHARM }));
		AddRule (new R_CORent (new int[] { GEOT.T_CO_HOUSE }));
		AddRule (new R_DOCollect (new int[] { GEOT.T_DO_COLLECTABLE }));
		AddRule (new R_COBuild (new int[] { GEOT.T_CO_BUILD }));
		AddRule (new R_COProduct (new int[] { GEOT.T_CO_PRODUCT }));
		AddRule (new R_CORemoveJunk (new int[] { GEOT.T_CO_JUNK }));
		AddRule (new R_COShowHint (new int[] { GEOT.T_CO_SHOW_HINT }));
		AddRule (new R_COExpansion (new int[] { GEOT.T_CO_EXPANSION }));
		AddRule (new R_CharBuilder (new int[] { GEOT.T_CHAR_BUILDER }));
		AddRule (new R_CharWonderer (new int[] { GEOT.T_CHAR_WONDERER }));
		AddRule (new R_COMiniEvent (new int[] { GEOT.T_CO_POP_HOUSE }));
		AddRule (new R_COMarket (new int[] { GEOT.T_CO_MARKET }));
	}

	#endregion

	[NonSerialized]
	public static bool game_starting = true;

	/// <summary>
	/// Runs before the first Update: loads the config, prepares the screen overlays and blocks
	/// mouse input; the real start-up work follows in Update.
	/// </summary>
	public override void Start ()
	{
		UnityEngine.Debug.Log ("Start!");
		saveManager = new SaveManager (Application.persistentDataPath + "/");

		Application.targetFrameRate = 0;
		useGUILayout = false;
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on while the game runs.
		Screen.sleepTimeout = -1;
		if (Debug.isDebugBuild)
			USE_FIKSU = false;
		ShowWaitingCircle (false);
		InitOBB ();
		UnityEngine.Debug.Log ("Loading config...");
		cfg = Resources.Load ("config") as GlobalConfig;
		// With no config a blank one is used with only build_ver set; the asset versions and
		// server addresses keep their defaults.
		if (cfg == null) {
			UnityEngine.Debug.LogError ("Config load failed!");
			cfg = ScriptableObject.CreateInstance (typeof (GlobalConfig)) as GlobalConfig;
			cfg.build_ver = VersionToFloat (GJBundleVersion.GetBundleVersion ());
		} else {
			cfg.build_ver = VersionToFloat (GJBundleVersion.GetBundleVersion ());
			AssetsVer.BUILD_VERSION = cfg.build_ver;
			AssetsVer.GAME_DATA_BUILD_VERSION = cfg.balance_ver;
			RefFactory.InitServerURLs (cfg.test_server);
		}
		// Does nothing while no player exists yet, which is the case on the first launch of the
		// process.
		ClearNotifications ();
		game_init_done = false;
		waiting_for_first_start_init = true;
		MouseInput.is_enabled = false;
		// The black square starts visible so the screen stays dark until the first logo fades in.
		black_square.GetComponent<Renderer> ().enabled = true;
		white_square.GetComponent<Renderer> ().enabled = false;
		black_square2.GetComponent<Renderer> ().enabled = false;
		build_dim_square = GameObject.Find ("Black Plane Build Dimmer");
		build_dim_square.GetComponent<Renderer> ().enabled = false;
		GJPing.Init ();
	}

	/// <summary>
	/// The frame: the start-up steps (MainStartInit once, then the logo phases, each waiting for
	/// its fade or its hold), the castle-upgrade animation, the product-list poll, the engine's
	/// timers, rules and objects, and the per-frame work of the static game systems.
	/// </summary>
	public override void Update ()
	{
		GJCommon.UpdateTicks ();
		// Until MainStartInit runs, a frame does nothing else; it is held back while the expansion
		// file is being fetched.
		if (waiting_for_first_start_init) {
			if (!waiting_for_download_pack)
				MainStartInit ();
			return;
		}
		frame_counter++;
		update_counter++;
		benchmark_frames++;
		// The fade, the logo hold and the next logo phase are exclusive, so a phase only advances
		// in a frame after the fade or hold before it has ended.
		if (fading_black_square)
			BlackSquareFadeUpdate ();
		else if (showing_logo)
			ShowLogoStartUpdate ();
		else if (logo_phase <= 6) {
			OnLogoPhase ();
			logo_phase++;
		}
		if (castle_upgrade_animating)
			DoCastleUpgradeAnimation ();
		if (need_prod_update)
			GetProdIdFromServer ();
		// The engine's objects exist from InitPlayer on; the asset check runs until it is done.
		if (game_init_done)
			base.Update ();
		if (AssetsVer.need_update)
			AssetsVer.Update ();
		if (FKAssetBundles.need_update)
			FKAssetBundles.Update ();
		Preloader.Update ();
		RefFactory.Update ();
		PushFactory.Update ();
		if (game_init_done) {
			Leaderboards.Update ();
			if (frame_counter % 10 == 0)
				Leaderboards.Every10FramesUpdate ();
			WalkingChars.Update ();
			CastleBook.Update ();
			// The birds and clouds fade out under a window, which stops the engine's update.
			GJParticleSystem.UpdateAll ();
		}
		DailyBonusDialog.Update ();
		if (game_fully_started)
			GamePresets.TryShowBanner ();
		// The phone's back key, with no window open: the exit banner when one has loaded (its close
		// opens the exit dialog), else the exit dialog.
		if (game_fully_started && !WindowStacker.opened && !SOLRADOREngine.IsModal () && !BackgroundPictureCS.visible && !CloudStorageDialog.visible && Input.GetKeyDown (KeyCode.Escape)) {
			if (GamePresets.exitbanner != null && GamePresets.exitbanner.BannerCheckLoaded ())
				Banner.ShowBanner (GamePresets.exitbanner);
			else
				ExitApplicationDialog.Show ();
		}
		ItemTimes.Update ();
		GameScriptEngine.Update ();
		if (Fairy.me != null)
			Fairy.me.Update ();
		SOLRADOREngine.Update ();
		GameGUI.Update ();
		QuestBar.Update ();
		QuestIconTag.Update ();
		CityObjectHint.Update ();
		ProgressBar.Update ();
		PopupText.Update ();
		BackgroundPicture.Update ();
		Sound.Update ();
		BankWindowNew.UpdateBank ();
		OrdersWindow.Update ();
		FortuneWheel.Update ();
		CollectionsDialog.Update ();
		Achievements.Update ();
		GiftItemsDialog.Update ();
		FriendSelectDialog.Update ();
		FriendsBuyRequestDialog.Update ();
		FriendsRequestConfirmDialog.Update ();
		if (LeaderboardDialog.me != null)
			LeaderboardDialog.me.Update ();
		if (MarketDialog.me != null)
			MarketDialog.me.UpdateLock ();
		GameShop.Update ();
		InventoryDialog.Update ();
		CraftWindow.Update ();
		SocialWindow.Update ();
		SpecialOfferDialog.Update ();
	}

	/// <summary>
	/// The engine's late-update calls, such as the deferred quest init queued in DoMainLoad, run
	/// here, then the sound's.
	/// </summary>
	public void LateUpdate ()
	{
		OnLateUpdate ();
		Sound.OnLateUpdate ();
	}

	/// <summary>
	/// Runs once, in the first Update: sets up the screen, the GUI template sprite and the cameras,
	/// starts the asset version check and asks for the product list.
	/// </summary>
	private void MainStartInit ()
	{
		UnityEngine.Debug.Log ("***************** Initing game. Build v." + AssetsVer.BUILD_VERSION + " *****************");
		// Cleared first so that Update never calls this a second time.
		waiting_for_first_start_init = false;
		ExternalGFX.Reset ();
		GJScreenCore.Init ();
		GJIsoEngineBase.sprite_pack_initer = InitSpritePack;
		StatEngine.me = new StatEngine ();
		prefs = new GamePreferences ();
		GJSpriteStruct s = GJex2D.CreateEx2DSprite ("GUI Prefab");
		GameObject gui_obj = s.go;
		gui_obj.layer = 10;
		exSprite gui_spr = s.spr;
		gui_spr.anchor = exPlane.Anchor.TopLeft;
		gui_obj.transform.position = new Vector2 (-99999, -99999);
		// The main GUI atlas; it also becomes atlas_fonts, which FixTextPrefab needs later in
		// DoMainLoad.
		exAtlas gui_atlas = GJCommons.LoadAtlasResource ("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME, GJCommon.PVR_SUPPORTED, GJCommon.USE_ETC_TEXTURES);
		if (gui_atlas == null)
			UnityEngine.Debug.LogError ("Error loading gui_atlas");
		atlas_fonts = gui_atlas;
		gui_spr.SetSprite (gui_atlas, 0, false);
		SOLRADOREngine.Init (null, gui_obj, GJScreenCore.width, GJScreenCore.height);
		SOLRADOREngine.multiplier = GlobalPrefs.retina_factor;
		// Must follow GJScreenCore.Init, as the camera sizes come from its screen height.
		InitCamerasSizes ();

		movable_items_camera = GameObject.Find ("Movable Items Camera").GetComponent<Camera> ();
		GJIsoDropObject.SetCameras (movable_items_camera, GameObject.Find ("GUI Camera").GetComponent<Camera> ());
		GJScreenCore.AddMovingCamera (movable_items_camera);
		GJScreenCore.SubpixelShiftAllCameras ();
		GJIsoEngine.Init (this);
		AssetsVer.Start ();

		ConectToServer ();
	}

	/// <summary>
	/// With a request that is done, its result is read; with one still running, nothing happens;
	/// with none, a new one starts unless need_prod_update is already set. The random query value
	/// keeps a cached copy from being returned.
	/// </summary>
	public static void ConectToServer ()
	{
		UnityEngine.Debug.Log ("ConectToServer, prod_www = " + prod_www + ", need_prod_update = " + need_prod_update);
		if (prod_www != null) {
			if (prod_www.isDone)
				GetProdIdFromServer ();
		} else {
			if (need_prod_update)
				return;
			prod_www = new WWW (BillingManager.PAYMENT_SERVER_URL + "products_new2.txt?r=" + Random.Range (1, 99999999));
			need_prod_update = true;
		}
	}

	/// <summary>
	/// Returns until the request is done. On an error, or when the reply is an HTML page, the
	/// request is dropped so that the next ConectToServer starts a new one; otherwise the prices
	/// are parsed and the billing manager is asked for product data.
	/// </summary>
	public static void GetProdIdFromServer ()
	{
		UnityEngine.Debug.Log ("GetProdIdFromServer, prod_www = " + prod_www);
		if (prod_www == null || !prod_www.isDone)
			return;
		UnityEngine.Debug.Log ("GetProdIdFromServer #2");
		need_prod_update = false;
		if (prod_www.error != null) {
			UnityEngine.Debug.Log ("GetProdIdFromServer www error = " + prod_www.error);
			prod_www = null;
		} else if (prod_www.text.IndexOf ("<!DOCTYPE") != -1) {
			UnityEngine.Debug.LogError ("GetProdIdFromServer www strage result = " + prod_www.text);
			prod_www = null;
		} else {
			// The request is kept after a success, so a later ConectToServer call parses the same
			// reply again.
			prices.FromGJCode (prod_www.text);
			prices.has_prod_id = true;
			billing.GetProductData (prices);
		}
	}

	/// <summary>
	/// Gives the prefab a new material with the ex2D alpha-blended shader and the GUI atlas
	/// texture; atlas_fonts must already be set, and a null texture is only logged.
	/// </summary>
	public static void FixTextPrefab (GameObject prefab)
	{
		if (atlas_fonts.material.mainTexture == null)
			UnityEngine.Debug.LogError ("FixTextPrefab couldn't be done because texture is null");
		Material m = new Material (Shader.Find ("ex2D/Alpha Blended"));
		m.SetTexture ("_MainTex", atlas_fonts.texture);
		m.mainTexture = atlas_fonts.texture;
		prefab.GetComponent<Renderer> ().material = m;
	}

	/// <summary>
	/// An atlas from a loaded bundle is used when there is one; otherwise it is loaded from the
	/// SpriteAtlases resources by name.
	/// </summary>
	private void LoadAtlas (string name, exAtlas asset_in_bundle)
	{
		if (asset_in_bundle == null)
			SOLRADOREngine.LoadAtlas ("SpriteAtlases/" + name);
		else
			SOLRADOREngine.LoadAtlas (asset_in_bundle);
	}

	/// <summary>
	/// On the test server the free memory is added, grouped by threes: 123456789 prints as "123 456
	/// 789".
	/// </summary>
	private void TraceMainLoad (int part)
	{
		string descr = string.Empty;
		if (cfg != null && cfg.test_server)
			descr += " <color=yellow>Memory:</color> " + string.Format ("{0:### ### ### ###}", GJUtils.GetFreeMemory ());
		UnityEngine.Debug.Log ("DoMainLoad #" + part + " " + descr);
	}

	/// <summary>
	/// The loading coroutine that Preloader runs from logo phase 6; each yield gives up a frame so
	/// the preloader can draw, and the progress goes from 0.05 to 0.9 as the steps pass.
	/// </summary>
	protected override IEnumerator DoMainLoad ()
	{
		StatEngine.OnStartLoading ();
		// The castle pack asks for its atlas name through this listener, and clicks on iso objects
		// go to OnGlobalCOClicked.
		GJIsoPack.SetDynamicAtlasListener (new CallableFunc(a => OnSetDynamicAtlasListener ((string)a[0], (GJIsoPack)a[1])));
		GJIsoEngine.SetOnObjectClickedListener (new CallableFunc(a => { OnGlobalCOClicked ((GJIsoCityObject)a[0]); return null; }));
		Sound.Init ();
		float black_square_z;
		// The black square is put in front at z -9 and made fully opaque while loading starts.
		Vector3 v = black_square.transform.position;
		v.z = black_square_z = -9;
		black_square.transform.position = v;
		SetBlackSquareAlpha (1);
		cache_purchases.Load ();
		// When the saved player string has at least 12 ';'-separated fields, the 12th is shortened
		// to an id for the preloader's text field.
		if (MouseInput.was_2_touch_ever && PlayerPrefs.HasKey ("player_data")) {
			string pstr = PlayerPrefs.GetString ("player_data");
			if (pstr != null && pstr.Length > 0) {
				string[] strs = pstr.Split (';');
				if (strs.Length > 11)
					Preloader.InitTextFieldID (Player.ConvertToShortID (strs [11]));
			}
		}
		Preloader.SetPercent (0.05f);
		yield return null;
		GJTextField.general_prefab = (GameObject)GJCommons.LoadResource ("General Text Prefab");
		FixTextPrefab (GJTextField.general_prefab);
		Preloader.InitTextField ();
		Preloader.ShowMessageIfNeeded ();
		GameGUI.LoadGUIScenes ();
		SetGlobalState (GSTATE_MAIN);
		InitDropItemTargetCoords ();
		InitGJIsoEngineLists ();
		if (GlobalPrefs.retina_factor >= 2) {
			if (AssetsVer.cur_assets.assets.ContainsKey ("retina_gfx_new") && AssetsVer.cur_assets.assets ["retina_gfx_new"] > 1)
				need_to_load_assets_anyway = false;
			else
				need_to_load_assets_anyway = false;
		}
		if (prefs.IsNonRetinaPad ()) {
			if (AssetsVer.cur_assets.assets.ContainsKey ("ipad_gfx") && AssetsVer.cur_assets.assets ["ipad_gfx"] > 1)
				need_to_load_assets_anyway = false;
			else
				need_to_load_assets_anyway = false;
		}
		if (prefs.is_ipad_1) {
			if (AssetsVer.cur_assets.assets.ContainsKey ("ipad1_gfx") && AssetsVer.cur_assets.assets ["ipad1_gfx"] > 1)
				need_to_load_assets_anyway = false;
			else
				need_to_load_assets_anyway = false;
		}
		need_to_load_assets_anyway = true;
		Preloader.SetPercent (0.1f);
		yield return null;
		// Nothing more loads while cant_load_game is set.
		while (cant_load_game) {
			UnityEngine.Debug.Log ("#1");
			yield return null;
		}
		bool repeat_bundle_download = false;
		// Waits for the asset version check, showing the connecting text while error_timeout is
		// negative; on a first start without a main bundle the download is started again and the
		// whole wait repeats.
		do {
			repeat_bundle_download = false;
			UnityEngine.Debug.Log ("Start here #2, all_done = " + AssetsVer.all_done);
			while (!AssetsVer.all_done) {
				if (AssetsVer.error_timeout >= 0)
					Preloader.SetText (GJL.GetLoadingContentString ());
				else {
					Preloader.SetText (GJL.GetTryingToConnectString ());
					Preloader.ShowInternetMessage ();
				}
				UnityEngine.Debug.Log ("#2 " + AssetsVer.error_timeout);
				yield return null;
			}
			UnityEngine.Debug.Log ("has key = " + PlayerPrefs.HasKey ("was_started"));
			if (!PlayerPrefs.HasKey ("was_started")) {
				UnityEngine.Debug.Log ("already_loaded = " + already_loaded +
				", need_to_load_assets_anyway = " + need_to_load_assets_anyway + ", main bundle = " + GJIsoEngineBase.main_bundle);
				if (need_to_load_assets_anyway && GJIsoEngineBase.main_bundle == null) {
					UnityEngine.Debug.Log ("#3b Restarting bundle download");
					AssetsVer.Start ();
					Preloader.SetText (GJL.GetLoadingContentString ());
					UnityEngine.Debug.Log ("#3b " + need_to_load_assets_anyway);
					yield return null;
					repeat_bundle_download = true;
					// continue in a do-while jumps to its condition, which is now true, so the
					// wait starts over.
					continue;
				}
				while (!already_loaded && need_to_load_assets_anyway && GJIsoEngineBase.main_bundle == null) {
					UnityEngine.Debug.Log ("#3 Restarting bundle download");
					AssetsVer.Start ();
					UnityEngine.Debug.Log ("#3 " + need_to_load_assets_anyway);
					yield return null;
				}
			}
			UnityEngine.Debug.Log ("#3.1");
		} while (repeat_bundle_download);
		// Atlases from a custom graphics bundle are picked by screen class; for a non-retina pad
		// gui_atlas_4 goes into the gui_atlas_3 slot, where LoadGUIAssetBundle reads it back as
		// gui_atlas_4.
		if (custom_gfx_assetbundle != null) {
			UnityEngine.Debug.Log ("Process custom_gfx_assetbundle");
			if (GlobalPrefs.retina_factor >= 2) {
				ExternalGFX.gui_atlas_2 = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_2");
				ExternalGFX.gui_atlas_3 = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_3");
				ExternalGFX.gui_atlas_hq = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_hq");
				ExternalGFX.icons_gui = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "icons_gui");
				ExternalGFX.shopicons = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "shopicons");
				ExternalGFX.dropitem_atlas = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "dropitem_atlas");
				ExternalGFX.gui_atlas_retina_2 = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_retina_2");
			} else if (prefs.IsNonRetinaPad ()) {
				UnityEngine.Debug.Log ("Analyzing ipad2 bundle...");
				ExternalGFX.gui_atlas_2 = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_2");
				ExternalGFX.gui_atlas_3 = GJCommons.LoadAssetOfType<exAtlas> (custom_gfx_assetbundle, "gui_atlas_4");
				if (ExternalGFX.gui_atlas_2 == null)
					UnityEngine.Debug.LogError ("Error loading gui_atlas_2 from bundle!");
				if (ExternalGFX.gui_atlas_3 == null)
					UnityEngine.Debug.LogError ("Error loading gui_atlas_4 from bundle!");
			}
			// The bundle reference is dropped and a frame passes before the collection, so the
			// bundle's memory can be reclaimed.
			custom_gfx_assetbundle = null;
			yield return null;
			GC.Collect ();
		}
		Preloader.SetText (string.Empty);
		Preloader.SetPercent (0.15f);
		yield return StartCoroutine (LoadGUIAssetBundle ());
		GJL.LoadLangugage ();
		yield return null;
		// Ten frames, each making three dummy object packs and advancing the preloader one step.
		for (int i = 0; i < 10; i++) {
			GJIsoCityObject.GenerateDummyObjectsPack (3);
			Preloader.AddQuant ();
			yield return null;
		}
		Preloader.SetPercent (0.25f);
		yield return null;
		if (GlobalPrefs.retina_factor >= 2 || prefs.IsNonRetinaPad ())
			Preloader.HideMessage ();
		// Dummy packs keep being made, one call per frame, while the asset bundles update.
		while (FKAssetBundles.need_update) {
			GJIsoCityObject.GenerateDummyObjectsPack ();
			yield return null;
		}
		Preloader.SetPercent (0.3f);
		yield return null;
		InitDummyResources ();
		InitMainGameRules ();
		game_options.LoadOptions ();
		Preloader.SetPercent (0.35f);
		yield return null;
		QuestBar.back_atlas = SOLRADOREngine.atlas_dict.GetAtlasForSprite ("hud_icon_quest");
		QuestBar.back_spr_n = QuestBar.back_atlas.GetIndexByName ("hud_icon_quest");
		QuestBar.back_atlas2 = SOLRADOREngine.atlas_dict.GetAtlasForSprite ("newhud_icon_quest");
		// The index is looked up in back_atlas2, the atlas that holds this sprite.
		QuestBar.back_spr_n2 = QuestBar.back_atlas2.GetIndexByName ("newhud_icon_quest");
		QuestBar.timer_atlas = SOLRADOREngine.atlas_dict.GetAtlasForSprite (QuestBar.TIMER_SPRITE);
		QuestBar.timer_spr_n = QuestBar.timer_atlas.GetIndexByName (QuestBar.TIMER_SPRITE);
		Particles.LoadGameParticles ();
		yield return null;
		// With no loadable player but a non-empty saved string, the loop below never ends, so a
		// broken save is never overwritten by a new player.
		player = Player.DeserializeAndLoad (true);
		if (player == null) {
			while (PlayerPrefs.HasKey ("player_data") && PlayerPrefs.GetString ("player_data") != string.Empty) {
				Preloader.SetText ("Error loading player data");
				UnityEngine.Debug.LogError ("ERROR loading player data: " + PlayerPrefs.GetString ("player_data"));
				yield return null;
			}
			player = new Player ();
			player.CreatePlayer ();
			player_is_just_created = true;
		}
		// Players without the stored value get "1" written for it; a stored value is left as it
		// is.
		if (player.unistorage.GetIntValueOrDefault ("total_freespins", -1) == -1) {
			player.unistorage.SetValue ("total_freespins", "1");
		}
		Preloader.SetPercent (0.4f);
		yield return null;
		if (player == null)
			UnityEngine.Debug.LogError ("Loading part #6 - player is null!");
		GJInstagram.Load ();
		// The saved map is rebuilt inside InitPlayer before anything below uses the player.
		yield return StartCoroutine (InitPlayer ());
		player.is_new = false;
		sponsor_pay = new GJSponsorPay (player.unique_id);
		VideoOffers.Init ();
		StatEngine.OnSessionStarted ();
		Preloader.SetPercent (0.8f);
		GJAppsFlyer.Init ();
		GJAdjust.Init ();
		yield return null;
		InitRoadMask ();
		yield return null;
		// The player is saved once, after InitPlayer and the road mask, before the triggers and
		// collections are set up.
		player.SerializeAndSave (false);
		game_data.InitAllTriggersFromData ();
		game_data.InitAllCollections ();
		game_data.presets.Clear ();
		Preloader.SetPercent (0.9f);
		yield return null;
		game_starting = false;
		GameGUI.InitMainScene ();
		GameGUI.scene_main.AddListener ("b_music", new CallableAction(Sound.SwitchMusic));
		GameGUI.scene_main.AddListener ("b_snd", new CallableAction(Sound.SwitchSound));
		GameGUI.scene_main.AddListener ("music_off", new CallableAction(Sound.SwitchMusic));
		GameGUI.scene_main.AddListener ("sound_off", new CallableAction(Sound.SwitchSound));
		// The zoom and ingredient buttons get listeners only without the minimalistic HUD.
		if (!prefs.minimalistic_hud) {
			GameGUI.scene_main.AddListener ("b_l1", new CallableAction(GJIsoMouseInput.me.ZoomIn));
			GameGUI.scene_main.AddListener ("b_l2", new CallableAction(GJIsoMouseInput.me.ZoomOut));

			GameGUI.scene_main.AddListener ("ingr_1", new CallableAction(GameGUI.ShowStorage));
			GameGUI.scene_main.AddListener ("ingr_2", new CallableAction(GameGUI.ShowStorage));
			GameGUI.scene_main.AddListener ("ingr_3", new CallableAction(GameGUI.ShowStorage));

		}
		GameGUI.scene_main.AddListener ("main_3", new CallableAction(GameGUI.ShowFortuneWheel));
		GameGUI.scene_main.AddListener ("main_2", new CallableAction(OnMain2));
		GameGUI.scene_main.AddListener ("shop", new CallableAction(GameGUI.ShowShop));
		GameGUI.scene_main.AddListener ("inventory", new CallableAction(GameGUI.ShowInventory));
		GameGUI.scene_main.AddListener ("edit", new CallableAction(OnObjModifyClicked));
		GameGUI.scene_main.AddListener ("castle", new CallableAction(GameGUI.ShowStorage));
		GameGUI.scene_main.AddListener ("chest", new CallableAction(GameGUI.ShowCollections));
		GameGUI.scene_main.AddListener ("ach", new CallableAction(GameGUI.ShowAch));
		GameGUI.scene_main.AddListener ("options", new CallableAction(GameGUI.OptionsShowHide));
		GameGUI.scene_main.AddListener ("btn_money", new CallableAction(BankWindowNew.ShowCoinBank));
		// Some HUD elements are optional and checked first; btn_cr2 being present is taken to mean
		// btn_cr3 to btn_cr5 are present too.
		if (GameGUI.scene_main.IsElementPresent ("bar_money"))
			GameGUI.scene_main.AddListener ("bar_money", new CallableAction(BankWindowNew.ShowCoinBank));
		GameGUI.scene_main.AddListener ("btn_cri", new CallableAction(BankWindowNew.ShowCriBank));
		if (GameGUI.scene_main.IsElementPresent ("bar_cri"))
			GameGUI.scene_main.AddListener ("bar_cri", new CallableAction(BankWindowNew.ShowCriBank));
		if (GameGUI.scene_main.IsElementPresent ("btn_cr2")) {
			GameGUI.scene_main.AddListener ("btn_cr2", new CallableAction(BankWindowNew.ShowCriBank));
			GameGUI.scene_main.AddListener ("btn_cr3", new CallableAction(BankWindowNew.ShowCriBank));
			GameGUI.scene_main.AddListener ("btn_cr4", new CallableAction(BankWindowNew.ShowCriBank));
			GameGUI.scene_main.AddListener ("btn_cr5", new CallableAction(BankWindowNew.ShowCriBank));
		}
		GameGUI.scene_main.AddListener ("btn_nrg", new CallableAction(GameGUI.OnBuyFoodPressed));
		GameGUI.scene_main.AddListener ("bar_nrg", new CallableAction(GameGUI.OnBuyFoodPressed));
		GameGUI.scene_main.AddListener ("so_back_1", new CallableAction(GameGUI.OnClickedRightIcon_1));
        GameGUI.scene_main.AddListener ("so_up", new CallableAction(GameGUI.OnClickedSpecialOfferUp));
        GameGUI.scene_main.AddListener ("so_down", new CallableAction(GameGUI.OnClickedSpecialOfferDown));
		GameGUI.scene_main.AddListener ("so_back_2", new CallableAction(GameGUI.OnClickedRightIcon_2));

		GetProdIdFromServer ();
		GameGUI.UpdateHeaderStats ();
		Rain.Create ();
		player.GetCurrentMap ().FillFriendHouseList ();
		Clouds.Create ();
		Birds.Create ();
		Seagulls.Create ();
		BuildGrid.Init ();
		BonusGrid.Init ();
		GJIsoMouseInput.Init ();
		GameGUI.scene_main.UpdatePosition ();
		WalkingChars.Init ();
		WalkingChars.Recalc ();
		yield return null;
		GJIsoEngine.Sort ();
		yield return null;
		GJPushNotifications.Init ();
		yield return null;
		GJAppsFlyer.StartTrackRegistration ();
		// The zoom follows the retina factor: a factor of 2 gives 0.5.
		GJIsoEngine.SetZoomFactor (1.0f / GlobalPrefs.retina_factor);
		// The final quest set-up is deferred to the late update, after this frame's other work.
		GJGameEngine.AddLateUpdateCall (new GJCommon.Function (player.quests.DoFinalQuestsInit));
		// The castle sprite is kept for the upgrade animation and gets its bubble, sprite and
		// offset here.
		castle_sprite = (player.GetCurrentMap () as PlayerMap).castle.spr [0];
		castle_sprite.LinkBubble ((player.GetCurrentMap () as PlayerMap).castle.bubble_go);
		castle_sprite.SetSprite (CityObject.GetCastleSpriteName ());
		castle_sprite.FixCastleOffset ();
		game_init_done = true;
		// On the test server with skip_3_lvl set, a player created in this load skips the
		// tutorial.
		if (player_is_just_created) {
			player_is_just_created = false;
			if (cfg.test_server && cfg.skip_3_lvl) {
				player.tutorial_active = false;
			}
		}
		PlayerMap.CreateGrassPlane ();
		// Junk grows on the opened land over the time since the last session; too much of it
		// brings the offer to clear it all.
		PlayerMap session_map = player.GetCurrentMap ();
		// With no stored time the default is now, so the first session grows junk over no elapsed
		// time; the stamp then moves to now for the next session.
		session_map.GenerateJunk (player.unistorage.GetIntValueOrDefault ("junk_time", GJCommon.current_timestamp));
		player.unistorage.SetValue ("junk_time", GJCommon.current_timestamp.ToString ());
		if (session_map.ask_for_junk_remove)
			session_map.ShowJunkRemoveDialog ();
		player.session_count++;
		// From level 3 the tutorial is off and the social start-up is put on a timer of 60.
		if (player.level >= 3) {
			player.tutorial_active = false;
			AddTimer (60, null, GJSocial.GameStartInit);
		}
		Sound.PlayAmbient ();
		Sound.PlayMusic ();
		GameGUI.UpdateSoundOnTriggers ();
		PushFactory.Init ();
		GameGUI.UpdateSpecialOfferVisibility ();
		QuestBar.QuestBarInit ();
		GJIsoEngine.Sort ();
		GJAppInTop.Init ();
		GJStats.LogLaunch ();

		// Two frames pass before the deep links, the new-day check and the update check start.
		yield return null;
		yield return null;
		DeepLinking.Init ();
		player.CheckNewDay ();
		AssetsVer.CheckForUpdate ();
		// The gifts of the builds released since the one last played, once, each in its window.
		if (!ver_rew_shown) {
			ver_rew_shown = true;
			foreach (OneVersionRewData r in game_data.versions_rewards.GetRewByVersion ())
				WindowStacker.OpenWindow (new CallableAction (() => ShowVersionReward (r)));
			player.last_build_version = cfg.build_ver;
			player.SetDirty ();
		}
		// Queued after any version reward windows, so it opens after them.
		WindowStacker.OpenWindow (new CallableAction (DepCrystal.CreateDialog));
		Preloader.Destroy ();
		start_session_time = GJCommon.GetNowTimestamp ();
		game_fully_started = true;
		// The load time from construction to here, passed to OnStopLoading at the end.
		long end = GJCommon.GetNowTimestamp () - start;
		// The key is created with 0 when missing, so the HasKey test below is then always true and
		// only the value 1 leads to the sign-in branch.
		if (!PlayerPrefs.HasKey ("gpgs_enabled"))
			PlayerPrefs.SetInt ("gpgs_enabled", 0);

		UnityEngine.Debug.Log ("[gpgs] gpgs_enabled = " + PlayerPrefs.GetInt ("gpgs_enabled"));
		if (!PlayerPrefs.HasKey ("gpgs_enabled") || PlayerPrefs.GetInt ("gpgs_enabled") == 1) {
			// With no save file and no accounts permission, an explaining window comes first, then
			// the permission request; granted, the sign-in starts and fetches the cloud save, and
			// either way script 1000 runs and RefFactory.OnInit follows, here without checking
			// tutorial_active.
			if (!saveManager.IsSaveFileExists () && !PermissionHelper.CheckGetAccounts ()) {
				UnityEngine.Debug.Log ("[gpgs] First launch");
				new SimpleWindow (GJL.L ("PERMISSION_GOOGLE_HDR"), GJL.L ("PERMISSION_GOOGLE_TXT"), GJL.L ("OK"), null, false, true, new CallableAction(delegate {
					UnityEngine.Debug.Log ("[==] Permission google close 2");
					PlatformMagic.AskForPermission (PlatformMagic.Permission.GetAccounts, delegate {
						GpgsHelper.Authenticate (()=>saveManager.GpgsGetSave ());
						UnityEngine.Debug.Log ("[==] tutorial start 2.1");
						GameScriptEngine.ExecuteScriptByID (1000);
						RefFactory.OnInit ();
					}, () => {
						new SimpleWindow (GJL.L ("PERMISSION_DENIED_GOOGLE_HDR"), GJL.L ("PERMISSION_DENIED_GOOGLE_TXT"), string.Empty, null, false, true, new CallableAction(delegate {
							UnityEngine.Debug.Log ("[==] tutorial start 2.2");
							GameScriptEngine.ExecuteScriptByID (1000);
							RefFactory.OnInit ();
						}));
					});
				}));
			} else {
				// On later launches the sign-in runs at once and fetches the cloud save in its
				// callback; script 1000 runs only while the tutorial is active.
				UnityEngine.Debug.Log ("[gpgs] Second launch");
				GpgsHelper.Authenticate (() => {
					UnityEngine.Debug.Log ("[gpgs] Callback");
					saveManager.GpgsGetSave ();
				});

				RefFactory.OnInit ();
				if (player.tutorial_active)
					GameScriptEngine.ExecuteScriptByID (1000);
			}
		} else {
			// Sign-in off: only the referral set-up, and script 1000 followed by a save while the
			// tutorial is active.
			UnityEngine.Debug.Log ("[gpgs] Without GPGS");
			RefFactory.OnInit ();
			if (player.tutorial_active) {
				GameScriptEngine.ExecuteScriptByID (1000);
				player.SerializeAndSave (false, false);
			}
		}
		StatEngine.OnStopLoading (end);
	}

	/// <summary>
	/// Loads the start map once, rebuilds a saved player's map object by object, then sets up the
	/// achievements, the map grid, population, quests and level from XP.
	/// </summary>
	private IEnumerator InitPlayer ()
	{
		UnityEngine.Debug.Log ("InitPlayer, is_new = " + player.is_new + ", GetCurrentMap() = " + player.GetCurrentMap ());
		if (Player.start_map == null)
			Player.start_map = GJCommons.LoadResource<GJIsoMap> ("GJ_Iso_Maps/map1");
		yield return null;
		if (!player.is_new) {
			UnityEngine.Debug.Log ("Loading saved player...");
			Quest qq = CastleBook.GetCastleUpgradeQuest ();
			// The castle level is raised to two below the upgrade quest's target when it is lower:
			// a target of 5 with level 2 sets it to 3.
			if (qq != null && qq.description.upgrade_castle_lvl - 2 > player.cur_castle_lvl)
				player.cur_castle_lvl = qq.description.upgrade_castle_lvl - 2;
			player.LoadCustomCObjs ();
			GJIsoEngineBase.InitSpritePacks (Player.start_map.pack_names);
			yield return null;
		}
		bool was_merge = false;
		// A saved map older than the start map is merged, and only when the start map is at
		// version 1: its objects with x + y of at least 159 are placed, so (80, 79) is added and
		// (80, 78) is not.
		if (player.GetCurrentMap ().ver < Player.start_map.ver) {
			PlayerMap pmap = player.GetCurrentMap ();
			was_merge = true;
			List<CityObject> del = new List<CityObject> ();
			ListOfCityObjects objs = pmap.GetListOfAllObjects (true);
			if (Player.start_map.ver == 1) {
				UnityEngine.Debug.LogWarning ("Merging map!");
				foreach (GJIsoObjectPlaced o in Player.start_map.objects) {
					if (o.x + o.y < 159)
						continue;
					pmap.PlaceObject (o, -1, false);
				}
				// The version is raised so the merge does not run again on this map.
				pmap.ver = Player.start_map.ver;
				pmap.ReinitExpansionsFromId (Player.start_map, 20, false);

			}
		}
		yield return null;
		// A saved player's map is optimized and then each object list is re-initialized in turn,
		// each in its own coroutine so the frames keep coming.
		if (!player.is_new) {
			PlayerMap pm = player.GetCurrentMap ();
			pm.OptimizeMap ();
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_house));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_pophouse));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_product));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_market));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_farm));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_untyped));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_junk));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_block));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_decor));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_road));
			yield return StartCoroutine (ReInitSavedObjectList (pm, pm.map_dummy));
			UnityEngine.Debug.Log ("Load saved player");
		}
		yield return null;
		player.achievments.InitAchSystem ();
		UnityEngine.Debug.Log ("QuestBar.Redraw...");
		yield return null;
		UnityEngine.Debug.Log ("Init Map Grid...");
		player.InitMapGrid ();
		yield return null;
		UnityEngine.Debug.Log ("RecalcPopulation...");
		player.RecalcPopulation ();
		player.triggers.ClearAllTriggersLink ();
		UnityEngine.Debug.Log ("InitQuestSystem...");
		player.quests.InitQuestSystem ();
		yield return null;
		QuestBar.Redraw ();
		// The level comes from the XP rather than from a stored level.
		player.cur_level = MainGame.game_data.GetLevelFromXP (player.xp);
		player.TryNewChestLvl ();
		UnityEngine.Debug.Log ("Done InitPlayer");
		player.UpdateBonusCounters ();
	}



	/// <summary>
	/// Walks the list from the end and yields when i is a multiple of 300: with 700 entries it
	/// yields after 600, 300 and 0. If ReInitSavedObject removes the entry at i, the entries still
	/// to visit keep their indices.
	/// </summary>
	IEnumerator ReInitSavedObjectList (PlayerMap pm, List<CityObject> list)
	{
		for (int i = list.Count - 1; i >= 0; i--) {
			list [i].ReInitSavedObject (pm);
			if (i % 300 == 0)
				yield return null;
		}
		// Three preloader steps and a garbage collection follow each list.
		yield return null;
		Preloader.AddQuant ();
		Preloader.AddQuant ();
		GC.Collect ();
		yield return null;
		Preloader.AddQuant ();
	}


	/// <summary>
	/// Loads the GUI atlases in a fixed order, one frame at a time, each taken from the custom
	/// bundle when ExternalGFX holds it and from the resources otherwise.
	/// </summary>
	IEnumerator LoadGUIAssetBundle ()
	{
		if (prefs.custom_atlases_loader != null)
			prefs.custom_atlases_loader.Call (new object[0]);
		yield return null;
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/gui_atlas_no_alpha");
		// On an iPad 1 or non-retina pad gui_atlas_4 may come from the bundle through the
		// gui_atlas_3 slot; other devices load it from the resources.
		if (prefs.load_gui_4) {
			if (prefs.is_ipad_1 || prefs.IsNonRetinaPad ())
				LoadAtlas (prefs.GUI_ATLASES_PATH + "gui_atlas_4", ExternalGFX.gui_atlas_3);
			else
				SOLRADOREngine.LoadAtlas ("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + "gui_atlas_4");
			yield return null;
		}
		Preloader.AddQuant ();
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME);
		yield return null;
		// Retina phones skip gui_atlas_2 and gui_atlas_hq; the hq atlas is loaded only at a retina
		// factor of 2 or more.
		if (!GlobalPrefs.retina_phone) {
			if (GlobalPrefs.retina_factor >= 2)
				LoadAtlas (prefs.GUI_ATLASES_PATH + "gui_atlas_hq", ExternalGFX.gui_atlas_hq);
			LoadAtlas (prefs.GUI_ATLASES_PATH + "gui_atlas_2", ExternalGFX.gui_atlas_2);
			yield return null;
		}
		Preloader.AddQuant ();
		// Below a retina factor of 2, two more icon and drop-item atlases come from the resources
		// only.
		if (GlobalPrefs.retina_factor >= 2) {
			LoadAtlas (prefs.GUI_ATLASES_PATH + "icons_gui", ExternalGFX.icons_gui);
		} else {
			LoadAtlas (prefs.GUI_ATLASES_PATH + "icons_gui", ExternalGFX.icons_gui);
			yield return null;
			LoadAtlas (prefs.GUI_ATLASES_PATH + "icons_gui_2", null);
			yield return null;
			LoadAtlas (prefs.GUI_ATLASES_PATH + "dropitem_atlas_2", null);
		}
		yield return null;
		Preloader.AddQuant ();
		// The drop-item atlas is under the GUI atlases path only when retina_drop is set.
		LoadAtlas ((!prefs.retina_drop ? string.Empty : prefs.GUI_ATLASES_PATH) + "dropitem_atlas", ExternalGFX.dropitem_atlas);
		yield return null;
		Preloader.AddQuant ();
		LoadAtlas (prefs.GUI_ATLASES_PATH + "shopicons", ExternalGFX.shopicons);
		yield return null;
		Preloader.AddQuant ();
		// Retina factors of 2 or more also load the second main GUI atlas and gui_atlas_3.
		if (GlobalPrefs.retina_factor >= 2) {
			LoadAtlas (prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME + "_2", ExternalGFX.gui_atlas_retina_2);
			yield return null;
			LoadAtlas (prefs.GUI_ATLASES_PATH + "gui_atlas_3", ExternalGFX.gui_atlas_3);
		}
	}

	/// <summary>
	/// With the referral system on, no connection shows a message; otherwise the social window is
	/// queued, and social_try_to_open, set first, keeps further taps from queuing it again. With
	/// the system off, script 1004 runs.
	/// </summary>
	void OnMain2 ()
	{
		if (REFCODE_SYSTEM_ENABLED) {  
			if (!RefFactory.internet_connevtion_ok && !GJPing.internet_available) {
				new SimpleWindow (GJL.L ("SW_NOINTERNET_HDR"), GJL.L ("SW_NOINTERNET_TXT"), string.Empty, null);
			} else if (!social_try_to_open) {
				social_try_to_open = true;
				WindowStacker.OpenWindow (new CallableAction(SocialWindow.ShowSocialWindow));
			}
		} else {
			GameScriptEngine.ExecuteScriptByID (1004);
		}
	}

	/// <summary>
	/// Each orthographic size is half the screen height, so one world unit is one pixel: a height
	/// of 1536 gives 768. The GUI particles and weather cameras are then divided by the retina
	/// factor: at 2 they get 384.
	/// </summary>
	private void InitCamerasSizes ()
	{
		foreach (Camera c in Camera.allCameras)
			c.orthographicSize = GJScreenCore.height / 2f;
		Camera cam = GameObject.Find ("GUI Particles Camera (no retina scale)").GetComponent<Camera> ();
		cam.orthographicSize /= GlobalPrefs.retina_factor;
		cam = GameObject.Find ("Weather Camera").GetComponent<Camera> ();
		cam.orthographicSize /= GlobalPrefs.retina_factor;
	}

	/// <summary>
	/// Ignores both arguments; every pack gets the castle atlas name of the current map.
	/// </summary>
	string OnSetDynamicAtlasListener (string atlas_name, GJIsoPack pack)
	{
		return player.GetCurrentMap ().GetCastleAtlasName ();
	}

	private void InitDummyResources ()
	{
		// Puts 80 copies of the GUI scene prefab into the reusable object pool.
		GJReusableGameObjects.AddDummyObjects (SOLRADORScene.prefab, 80);
	}

	private void InitDropItemTargetCoords ()
	{
	}

	/// <summary>
	/// A new player, created and marked as not new, is saved with true passed to SerializeAndSave,
	/// and the header stats are redrawn.
	/// </summary>
	public override void RestartGame ()
	{
		player = new Player ();
		player.CreatePlayer ();
		player.is_new = false;
		player.SerializeAndSave (true);
		GameGUI.UpdateHeaderStats ();
	}

	void InitGJIsoEngineLists ()
	{
	}

	private void StopAllAnimations ()
	{
		player.GetCurrentMap ().DrawMapGrid ();
	}

	public override void OnFinishBuildTestHouse ()
	{
		FinishBuilding ();
	}

	/// <summary>
	/// A placement still in progress is cancelled before the new one starts; the price override and
	/// inventory phase are cleared on every call.
	/// </summary>
	public override void BuildCO (int co_id)
	{
		override_build_price = false;
		build_from_inv_phase = 0;
		if (building_object != null)
			CancelBuilding ();
		StartBuilding (co_id);
	}

	/// <summary>
	/// Road building has its own state, interface and grid, and fills the grid map for it.
	/// </summary>
	public override void BuildRoad (int co_id)
	{
		SetGlobalState (GSTATE_OBJ_BUILDING_ROAD);
		player.GetCurrentMap ().StartBuildRoad (co_id);
		GameGUI.DrawRoadManipulationInterface ();
		BuildGrid.Show ();
		player.GetCurrentMap ().FillGridMap ();
	}

	/// <summary>
	/// Places the object at the iso point under the screen centre and moves the interface as if the
	/// pointer were there; when GetXYAvale(20) gives another spot, the object moves there and the
	/// map scrolls, and the interface follows once the scroll ends.
	/// </summary>
	void StartBuilding (int co_id)
	{
		UnityEngine.Debug.Log ("StartBuilding(" + co_id + ")");
		player.PlaceObjectForBuild (co_id, GJIsoMouseInput.GetIsoCoordCenter ());
		GameGUI.DrawObjectManipulationInterface ();
		(GJIsoMouseInput.me as MouseInput).OnBuildingMoved (GlobalPrefs.screen_width / 2, GlobalPrefs.screen_height / 2);
		GameGUI.MoveObjectManipulationInterface (building_object);
		if (building_object != null) {
			UnityEngine.Debug.LogWarning (building_object.x + "," + building_object.y);
			Vector2 pos = player.GetCurrentMap ().GetXYAvale (20);
			UnityEngine.Debug.LogWarning (pos.x + "," + pos.y);
			if (building_object.x != pos.x || building_object.y != pos.y) {
				MouseInput.OnBuildingMovedIsoCoords (pos);
				building_object.ScrollMapToMe (new CallableAction(MoveInterfaceToMe));
			}
		}
	}

	/// <summary>
	/// Callback for the map scroll in StartBuilding.
	/// </summary>
	private void MoveInterfaceToMe ()
	{
		GameGUI.MoveObjectManipulationInterface (building_object);
	}

	/// <summary>
	/// Shows the moving interface and grid for building_object, which must already be set, lowers
	/// it to z 0 and counts it as placeable until a move says otherwise.
	/// </summary>
	public override void StartMoving ()
	{
		UnityEngine.Debug.Log ("StartMoving");
		GameGUI.DrawObjectManipulationInterface ();
		GameGUI.MoveObjectManipulationInterface (building_object);
		GameGUI.CreateBuildHouseGrid (building_object);
		building_object_can_be_built = true;
		BuildGrid.Show ();
		building_object_has_been_moved = false;
		building_object.SetZ (0);
		if (building_object.co_type == CityObject.T_DECOR) {
			(building_object as CODecoration).linked_object.Clear ();
			// A decoration's links are rebuilt over the houses, farms, products and pop houses, so
			// its bonus shows for where it now stands.
			player.GetCurrentMap ().AddOrRemoveObjLinkedToDecor (building_object as CODecoration, player.GetCurrentMap ().map_house, 0);
			player.GetCurrentMap ().AddOrRemoveObjLinkedToDecor (building_object as CODecoration, player.GetCurrentMap ().map_farm, 0);
			player.GetCurrentMap ().AddOrRemoveObjLinkedToDecor (building_object as CODecoration, player.GetCurrentMap ().map_product, 0);
			player.GetCurrentMap ().AddOrRemoveObjLinkedToDecor (building_object as CODecoration, player.GetCurrentMap ().map_pophouse, 0);
			(building_object as CODecoration).ShowLinkedObjBonus ();
		}
		player.GetCurrentMap ().FillGridMap ();
	}

	/// <summary>
	/// Turns the object one step and marks the click as on the moving interface; nothing happens
	/// without an object.
	/// </summary>
	public override void RotateBuilding ()
	{
		UnityEngine.Debug.Log ("Object rotated");
		if (building_object != null) {
			MouseInput.click_on_moving_interface = true;
			building_object.SetRotation (building_object.rotation + 1);
			Sound.Play (Sound.SND_ROTATE_BUILDING);
		}
	}

	/// <summary>
	/// Refuses a spot that cannot be built on; otherwise charges by kind and state, and every path
	/// that charges passes OnFinishBuildSucceed as the callback.
	/// </summary>
	public override void FinishBuilding ()
	{
		UnityEngine.Debug.Log ("FinishBuilding 1");
		on_finish_build_cri_price = 0;
		if (!building_object_can_be_built) {
			UnityEngine.Debug.Log ("нельзя заплейсить объект =(");
			MouseInput.click_on_moving_interface = true;
		} else {
			int all_id = building_object.co_type;
			GameRes price = null;
			// Farms, decorations, dummies and junk bought from the shop pay their shop or junk
			// price; from the inventory they spend one inventory item; in map editing they cost
			// nothing.
			if (all_id == CityObject.T_FARM || all_id == CityObject.T_DECOR || all_id == CityObject.T_DUMMY
			    || all_id == CityObject.T_JUNK) {
				if (IfGlobalStateIs (GSTATE_OBJ_BUILDING)) {
					if (all_id == CityObject.T_JUNK)
						price = building_object.data.junk_buy_price;
					else
						price = building_object.data.shop_data.price;
					UnityEngine.Debug.Log ("FinishBuilding 1.5");
					StatCriSpend stat = new StatCriSpend ("CrystalsSpent", "buildco_" + building_object.data.all_id, 1);
					// A price in crystals is spent once the player confirms it.
					if (price != null && price.cri > 0)
						GameGUI.ShowSpendCriConfirm (new CallableAction (() => player.SpendRes (stat, price, OnFinishBuildSucceed)), null);
					else
						player.SpendRes (stat, price, OnFinishBuildSucceed);
				} else if (IfGlobalStateIs (GSTATE_INV_BUILDING)) {
					// The inventory item id: with ID_CITY_OBJECT as N, phase 0 spends all_id + N
					// and phase 1 spends all_id + 2N.
					price = new GameRes (
						building_object.data.all_id + (GameItem.ID_CITY_OBJECT) + (GameItem.ID_CITY_OBJECT) * build_from_inv_phase, 1);
					UnityEngine.Debug.Log ("FinishBuilding 2");
					player.SpendRes (null, price, OnFinishBuildSucceed);
				} else if (IfGlobalStateIs (GSTATE_MAP_EDITING)) {
					OnFinishBuildSucceed ();
				}
				on_finish_build_cri_price = price != null ? price.cri : 0;
			} else if (IfGlobalStateIs (GSTATE_INV_BUILDING)) {
				// Products and houses from the inventory spend an item only when the phase is not
				// 0; otherwise they are placed for nothing.
				if ((all_id == CityObject.T_PRODUCT || all_id == CityObject.T_HOUSE) && build_from_inv_phase != 0) {
					price = new GameRes (building_object.data.all_id + (GameItem.ID_CITY_OBJECT) + (GameItem.ID_CITY_OBJECT) * build_from_inv_phase, 1);
					UnityEngine.Debug.Log ("FinishBuilding 3");
					player.SpendRes (null, price, OnFinishBuildSucceed);
				} else {
					OnFinishBuildSucceed ();
				}
			} else {
				OnFinishBuildSucceed ();
			}
		}
	}

	/// <summary>
	/// Ends a paid placement: closes the grid and interface, checks the decoration and dummy
	/// quests, plays the sound and either finishes the object or, for repeatable junk, starts
	/// placing the next one at once.
	/// </summary>
	private void OnFinishBuildSucceed ()
	{
		GameGUI.only_build_id = -1;
		int all_id = building_object.co_type;
		// Junk marked for multiple placement repeats outside map editing; its id is kept in a
		// local, as the repeat starts after FinishObjectForBuild.
		bool multiple_junk_build = all_id == CityObject.T_JUNK && building_object.data.junk_multiple_put
		&& !IfGlobalStateIs (GSTATE_MAP_EDITING);
		int bo_all_id = building_object.data.all_id;
		// Inventory placements do not report a build place to the game scripts.
		if (!IfGlobalStateIs (GSTATE_INV_BUILDING)) {
			GameScriptEngine.BuildPlace (building_object.id);
		}
		BuildGrid.Hide ();
		GameGUI.RemoveObjectManipulationInterface ();
		if (IfGlobalStateIs (GSTATE_OBJ_BUILDING)) {
			if (all_id == CityObject.T_DECOR)
				player.quests.CheckQuestObjective (QuestObjective.ACT_PLACE_DECOR, -1);
			if (all_id == CityObject.T_DUMMY)
				player.quests.CheckQuestObjective (QuestObjective.ACT_PLACE_DUMMY, -1);
		}
		if (!IfGlobalStateIs (GSTATE_MAP_EDITING)) {
			GameGUI.ShowHUD ();
			Sound.Play (Sound.SND_PLACE_BUILDING);
			// From the inventory the repeat starts only while another item is left, and the phase
			// is saved around BuildCO, which resets it to 0.
			if (multiple_junk_build) {
				if (IfGlobalStateIs (GSTATE_INV_BUILDING)) {
					player.FinishObjectForBuild ();
					if (player.resources.IsEnough (
						new GameRes (bo_all_id + (GameItem.ID_CITY_OBJECT) + (GameItem.ID_CITY_OBJECT) * build_from_inv_phase, 1)
					    )) {
						SetGlobalState (GSTATE_INV_BUILDING);
						build_from_inventory = true;
						int s = build_from_inv_phase;
						me.BuildCO (bo_all_id);
						build_from_inv_phase = s;
					} else {
						CancelBuilding ();
					}
				} else {
					player.FinishObjectForBuild ();
					me.BuildCO (bo_all_id);
				}
			} else {
				player.FinishObjectForBuild ();
			}
		} else {
			// In map editing the object is finished and the iso order is sorted at once.
			player.FinishObjectForBuild ();
			GJIsoEngine.Sort ();
		}
		if (on_finish_build_cri_price != 0) {
			StatEngine.OnCriSpend (StatEngine.T_BUY_SHOP, on_finish_build_cri_price);
			on_finish_build_cri_price = 0;
		}
	}

	/// <summary>
	/// Does nothing while GameGUI.only_build_id holds an id; OnFinishBuildSucceed puts it back to
	/// -1.
	/// </summary>
	public override void CancelBuilding ()
	{
		if (GameGUI.only_build_id != -1)
			return;
		UnityEngine.Debug.Log ("CancelBuilding");
		GameGUI.RemoveObjectManipulationInterface ();
		player.CancelObjectForBuild ();
		if (!IfGlobalStateIs (GSTATE_MAP_EDITING))
			GameGUI.ShowHUD ();
		Sound.Play (Sound.SND_CANCEL_BUILDING);
	}

	/// <summary>
	/// True when the argument equals the current state; the longer overloads are true when any of
	/// their arguments does.
	/// </summary>
	public static bool IfGlobalStateIs (int state)
	{
		return state == global_state;
	}

	public static bool IfGlobalStateIs (int state, int or_state)
	{
		return state == global_state || or_state == global_state;
	}

	public static bool IfGlobalStateIs (int state, int or_state, int or_state2)
	{
		return state == global_state || or_state == global_state || or_state2 == global_state;
	}

	public static bool IfGlobalStateIs (int state, int or_state, int or_state2, int or_state3)
	{
		return state == global_state || or_state == global_state || or_state2 == global_state || or_state3 == global_state;
	}

	/// <summary>
	/// Any int is accepted and logged; nothing checks it against the state codes.
	/// </summary>
	public static void SetGlobalState (int state)
	{
		UnityEngine.Debug.Log ("State set as = " + state);
		global_state = state;
	}

	private void InitGameData ()
	{}

	/// <summary>
	/// Enters map editing, fills the grid map and tells the game scripts that the edit button was
	/// pressed.
	/// </summary>
	void OnObjModifyClicked ()
	{
		UnityEngine.Debug.Log ("<color=\"#bd2e86\">OnObjModifyClicked</color>");
		SetGlobalState (GSTATE_MAP_EDITING);
		player.GetCurrentMap ().FillGridMap ();
		GameGUI.ShowObjModifyMenu ();
		GameScriptEngine.DoEvent (GameScript.STATE_WAITING_EDIT_PRESS);
	}

	public override void OnAddRoad ()
	{
		BuildRoad (CORoad.ROAD_ID);
	}

	/// <summary>
	/// Only the object with id 15 reacts, and only in the main state.
	/// </summary>
	private static void OnGlobalCOClicked (GJIsoCityObject obj)
	{
		if (IfGlobalStateIs (GSTATE_MAIN) && obj.co.id == 15) {
			GameGUI.ShowStorage ();
		}
	}

	/// <summary>
	/// Stage 0 waits 2.5 s, stage 1 fades over 0.5 s and stage 2 holds 2 s. In the fade, t = 0.25
	/// gives alpha 1 - 0.5 = 0.5; at t = 0.5 the new castle atlas is swapped in once, and t = 0.75
	/// gives alpha (0.75 - 0.5) * 2 = 0.5 again.
	/// </summary>
	private void DoCastleUpgradeAnimation ()
	{
		float delay = castle_fx_stage == 0 ? CASTLE_FADE_DELAY_BEFORE : castle_fx_stage == 1 ? CASTLE_FADE_TIME : CASTLE_FADE_DELAY_AFTER;
		float t = (GJCommon.ticks_in_seconds - castle_fade_start_time) / delay;
		switch (castle_fx_stage) {
			case 0:
				// The stage timer restarts at each change of stage, so t is measured within the
				// current stage.
				if (t >= 1) {
					castle_fx_stage++;
					castle_fade_start_time = GJCommon.ticks_in_seconds;
				}
				break;
			case 1:
				if (t >= 1) {
					// Alpha is set to exactly 1 at the end, whatever the last frame's t was.
					Color col = castle_sprite.color;
					col.a = 1;
					castle_sprite.color = col;
					castle_fx_stage++;
					castle_fade_start_time = GJCommon.ticks_in_seconds;
				} else if (t < 0.5f) {
					float a = 1 - t * 2;
					Color col = castle_sprite.color;
					col.a = a;
					castle_sprite.color = col;
				} else {
					if (!castle_2_was_created) {
						castle_2_was_created = true;
						GJGfxCore.UnloadTK2DAtlas ("tcastle_" + castle_upgrade_from_level);
						tk2dSpriteCollectionData tk2d_col = GJGfxCore.LoadTK2DAtlas ("tcastle_" + castle_upgrade_to_level, false);
						castle_sprite.SetSprite (tk2d_col, 0);
						castle_sprite.FixCastleOffset ();
					}
					float a = (t - 0.5f) * 2;
					Color col = castle_sprite.color;
					col.a = a;
					castle_sprite.color = col;
				}
				break;
			default:
				// At the end the HUD comes back, the particle effect goes, the engine is turned
				// back on and the castle-up dialog opens.
				if (t >= 1) {
					GameGUI.ShowHUD ();
					if (castle_fx != null)
						Destroy (castle_fx);
					castle_fx = null;
					castle_upgrade_animating = false;
					GJGameEngine.is_enabled = true;
					StatEngine.OnGameAttribute ("castle_up", "castle_up", castle_upgrade_to_level, true);
					new CastleUpDialog ();
				}
				break;
		}
	}

	/// <summary>
	/// Resets the stage timer and swap flag and takes the current map's castle sprite, so a new
	/// upgrade starts from stage 0 each time.
	/// </summary>
	public override void StartCastleUpgrade (int from_level, int to_level)
	{
		castle_upgrade_animating = true;
		castle_upgrade_from_level = from_level;
		castle_upgrade_to_level = to_level;
		castle_fade_start_time = GJCommon.ticks_in_seconds;
		castle_2_was_created = false;
		castle_fx_stage = 0;
		castle_sprite = (player.GetCurrentMap () as PlayerMap).castle.spr [0];
		castle_fx = Particles.StartCastleUpgrade (castle_sprite.GetSprite ().gameObject);
	}

	/// <summary>
	/// The old object goes back into iso sorting and the new one is taken out of it; a decoration
	/// also shows the bonus grid.
	/// </summary>
	public static void SetBuildingObject (CityObject obj)
	{
		if (building_object != null)
			building_object.ignore_iso_sort = false;
		building_object = obj;
		if (building_object != null) {
			building_object.ignore_iso_sort = true;
			if (obj.co_type == CityObject.T_DECOR)
				BonusGrid.Show ();
		}
	}

	/// <summary>
	/// Unless on_close_do_nothing is set, collects all drops, schedules the notifications and, once
	/// init is done, cancels a placement left open in map editing and saves, then closes and
	/// flushes the statistics session.
	/// </summary>
	public override void MyOnAppClosed ()
	{
		UnityEngine.Debug.Log ("MyOnAppClosed");
		if (on_close_do_nothing) {
			UnityEngine.Debug.Log ("doing nothing...");
		} else {
			CollectAllDrop ();
			CreateLocalNotifications ();
			if (player != null && game_init_done) {
				if (building_object != null && IfGlobalStateIs (GSTATE_MAP_EDITING)) CancelBuilding ();
				player.SerializeAndSave (false, true);
			}
			StatEngine.OnSessionClosed ();
			StatEngine.FlushStats ();
		}
	}

	#region Local notifications
	/// <summary>
	/// Replaces all scheduled notifications with a new set; each type number is also the key that
	/// CreateLocalNotification groups by.
	/// </summary>
	void CreateLocalNotifications ()
	{
		if (!game_init_done)
			return;
		ClearNotifications();
		// The return reminder fires after 48 hours, 172800 seconds.
		CreateLocalNotification (0, GJL.L ("NOTIF_48H_TXT"), GJL.L ("NOTIF_H_BTN"), 3600 * 48);
		if (player.GetSecondsToNextTax () >= TAX_TIME_MIN_FOR_NOTIFY) {
			CreateLocalNotification (10, GJL.L ("NOTIF_TAX_READY_TXT"), GJL.L ("NOTIF_TAX_READY_BTN"), player.GetSecondsToNextTax ());
		}
		// Left times map to objects; the same time twice keeps the later object in the dictionary
		// but both entries in the list. With times 400, 1200 and 3000, the object at 400 gets its
		// own notice and the all-jobs notice fires at 3000.
		Dictionary<int, COProduct> cos_to_del = new Dictionary<int, COProduct> ();
		List<int> cos_to_del_sortable = new List<int> ();
		foreach (COProduct c in player.GetCurrentMap().map_product) {
			// Craft objects count only when their soonest order has at least 300 left; other
			// products and farms count whenever a product is in progress.
			if (c.is_craft) {
				if (c.is_build_ready && c.SomeOrderInProgress () && c.GetMinCraftLeftTimeProd () != null 
					&& c.GetMinCraftLeftTimeProd ().GetProdLeftTime () >= CRAFT_TIME_MIN_FOR_NOTIFY) {
					cos_to_del [c.GetMinCraftLeftTimeProd().GetProdLeftTime()] = c;
					cos_to_del_sortable.Add (c.GetMinCraftLeftTimeProd().GetProdLeftTime());
				}
				continue;
			}
			if (c.is_build_ready && c.product_in_progress) {
				cos_to_del [c.GetProductionLeftTime ()] = c;
				cos_to_del_sortable.Add (c.GetProductionLeftTime());
			}
		}
		foreach (COFarm c in player.GetCurrentMap().map_farm) {
			if (c.is_build_ready && c.product_in_progress) {
				cos_to_del [c.GetProductionLeftTime ()] = c;
				cos_to_del_sortable.Add (c.GetProductionLeftTime());
			}
		}
		if (cos_to_del_sortable.Count == 1) {
			CreateCOProductNotification (cos_to_del [cos_to_del_sortable [0]]);
		} else if (cos_to_del_sortable.Count > 0) {
			cos_to_del_sortable.Sort ();
			CreateCOProductNotification (cos_to_del [cos_to_del_sortable [0]]);
			CreateLocalNotification (15, GJL.L ("NOTIF_ALLJOBS_READY_TXT"), GJL.L ("NOTIF_ALLJOBS_READY_BTN"), cos_to_del_sortable [cos_to_del_sortable.Count - 1]);
		}
		SpecialOffer so = game_data.GetNearestSpecialOffer ();
		if (so != null) {
			// A special offer that has not started yet gets a notice at its start.
			int so_time = so.start_date - GJCommon.current_timestamp;
			if (so_time >= 0)
				CreateLocalNotification (30, GJL.L ("NEW_OFFER_TXT"), GJL.L ("NEW_OFFER_BTN"), so_time);
		}
		SpecialOffer so2 = GameData.GetSpecialOffersEndsSoonIn3H ();
		// true lists objects still being built and false those being upgraded; each gets a notice
		// at its end.
		List<CityObject> lc = player.GetCurrentMap ().GetAllBuildingCO (true);
		foreach (CityObject c in lc) {
			CreateLocalNotification (50, GJL.L ("NOTIF_BUILD_READY", GJL.L (c.data.all_name)), GJL.L ("NOTIF_BUILD_READY_BTN"), c.GetBuildLeftTime ());
		}
		lc = player.GetCurrentMap ().GetAllBuildingCO (false);
		foreach (CityObject c in lc) {
			CreateLocalNotification (60, GJL.L ("NOTIF_UPGRADE_READY", GJL.L (c.data.all_name)),
				GJL.L ("NOTIF_UPGRADE_READY_BTN"), c.GetUpgradeLeftTime ());
		}
		// The preset with the least time left gets a notice three hours (10800 s) before it ends,
		// with the x2 or x3 text by multiplier.
		GamePresets pr = GamePresets.GetBestLowestTimeLeftPreset (null);
		if (pr != null) {
			string s = string.Empty;
			int m = pr.bank_multiplyer;
			if (m == 2)
				s = "X2_ENDS_3H";
			else if (m == 3)
				s = "X3_ENDS_3H";
			CreateLocalNotification (70, GJL.L (s), GJL.L (s + "_BTN"), pr.time_left - 3600*3);
		}
		if (player.first_play_time != -1 && game_data.day_reward.day_list.Count > 0) {
			for (int i = 0; i < game_data.day_reward.day_list.Count; i++) {
				// Seconds until that reward day since the first play: for day 3 with one day
				// played, 259200 - 86400 = 172800.
				int day = 3600 * 24 * game_data.day_reward.day_list [i] - (GJCommon.current_timestamp - player.first_play_time);
				if (day > 0)
					CreateLocalNotification (80, GJL.L ("PLAY_TODAY_GET_REWARD"), GJL.L ("PLAY_TODAY_GET_REWARD_BTN"), day);
			}
		}
		foreach (LeaderBoardInfo lb in player.leaderbords.leaderbords_info) {
			if (lb == null)
				continue;
			if (lb == null)
				continue;
			if (!lb.PayGroupIsOk ())
				continue;
			// Leaderboards that pass their pay group check and start at least a minute ahead get a
			// start notice.
			int seconds_shift = lb.start_date - GJCommon.current_timestamp;
			if (seconds_shift >= 60)
				CreateLocalNotification (90, GJL.L ("NOTIF_LB_START"), GJL.L ("NOTIF_LB_START_BTN"), seconds_shift);
		}
		LeaderBoardInfo lbi = player.leaderbords.GetLiveLeaderbord ();
		if (lbi != null) {
			int time = GJCommon.current_timestamp;
			int time_to_end = lbi.end_date - time;
			// Notices 12, 3 and 1 hours before the live leaderboard ends: with 20 hours left they
			// fire in 8, 17 and 19 hours.
			if (time_to_end - 3600 * 12 > 0)
				CreateLocalNotification (100, GJL.L ("NOTIF_LB_12H"), GJL.L ("NOTIF_LB_12H_BTN"), time_to_end - 3600 * 12);
			if (time_to_end - 3600 * 3 > 0)
				CreateLocalNotification (110, GJL.L ("NOTIF_LB_3H"), GJL.L ("NOTIF_LB_3H_BTN"), time_to_end - 3600 * 3);
			if (time_to_end - 3600 * 1 > 0)
				CreateLocalNotification (120, GJL.L ("NOTIF_LB_1H"), GJL.L ("NOTIF_LB_1H_BTN"), time_to_end - 3600 * 1);
		}
		UnityEngine.Debug.LogWarning ("Making notification for co count = " + player.fasted_co.Count);
		foreach (COProduct p in player.fasted_co) {
			if (p.is_avtofasted > 0 && p.product_in_progress && p.order_in_production != null) {
				// Fires half way through the order, one second late: an order time of 600 with 100
				// elapsed gives 600 / 2 - 100 + 1 = 201 seconds.
				int seconds_shift = p.order_in_production.order_time / 2 - (GJCommon.current_timestamp - p.product_start_time) + 1;
				CreateLocalNotification (130, GJL.L ("PROD_AVTOFAST", GJL.L (p.data.all_name)), GJL.L ("PROD_AVTOFAST_BTN"),
					seconds_shift);
			}
		}
	}
	/// <summary>
	/// Craft objects use type 20 and the soonest craft order's name and time; other products use
	/// type 15 and their order in production.
	/// </summary>
	void CreateCOProductNotification (COProduct obj)
	{
		if (obj.is_craft)
			CreateLocalNotification (20, GJL.L ("NOTIF_CRAFT_READY_TXT", GJL.L (obj.GetMinCraftLeftTimeProd().order.name)), GJL.L ("NOTIF_CRAFT_READY_BTN"), obj.GetMinCraftLeftTimeProd().GetProdLeftTime());
		else
			CreateLocalNotification (15, GJL.L ("NOTIF_ORDER_READY_TXT", GJL.L (obj.order_in_production.name)), GJL.L ("NOTIF_ORDER_READY_BTN"), obj.GetProductionLeftTime());
	}

	/// <summary>
	/// Cancels every scheduled notification, but only once a player exists.
	/// </summary>
	private static void ClearNotifications ()
	{
		UnityEngine.Debug.Log ("ClearNotifications");
		if (player != null)
			ELANManager.CancelAllNotifications ();
		UnityEngine.Debug.Log ("ClearNotifications DONE");
	}
	/// <summary>
	/// Drops a notice 10 seconds or less ahead, or one whose local time lands from 23:00 to 08:59.
	/// Within a run of calls with one type, one notice per day of the month is kept; a call with
	/// another type clears the days. The button text is only logged.
	/// </summary>
	public override void CreateLocalNotification (int type, string body, string button, int seconds_shift)
	{
		if(seconds_shift <=10) return;
		DateTime dt = DateTime.Now;
		TimeSpan ts = new TimeSpan (0, 0, seconds_shift);
		dt = dt.Add (ts);
		if (dt.Hour >= 23 || dt.Hour < 9)
			return;
	
		if (type != last_notif_type){
			last_notif_type = type;
			day_list.Clear();
		}

		int day = dt.Day;

		if(day_list.Contains(day))return;
		day_list.Add(day);
		UnityEngine.Debug.Log("Try create LocalNotif");
		ELANNotification eNotification = new ELANNotification();
		eNotification.title = GJL.L("ANDROID_NOTIF_HDR");
		eNotification.message = body;
		eNotification.delay = seconds_shift;
		eNotification.useVibration = true;
		eNotification.useSound = true;
		eNotification.advancedNotification = true;
		eNotification.send();
		UnityEngine.Debug.Log ("CreateLocalNotification(" + body + ", " + button + ", " + seconds_shift + ")");
	}
	#endregion


	/// <summary>
	/// Collects every drop left on the scene, skipping null entries.
	/// </summary>
	public static void CollectAllDrop ()
	{		
		foreach (DropObject obj in GJIsoEngine.drop_on_scene) {
			if (obj != null)
				obj.Collect ();
		}
	}

	#region IphoneMethods
	public override void OnApplicationExit ()
	{
		UnityEngine.Debug.Log ("### OnApplicationQuit");
		MyOnAppClosed ();
	}

	/// <summary>
	/// Before init is done nothing happens; a pause closes the session as on exit, and a resume
	/// takes the focus path.
	/// </summary>
	public override void OnPauseApplication (bool pause)
	{
		UnityEngine.Debug.Log ("OnApplicationPause " + pause);
		if (!game_init_done)
			return;
		if (pause) {
			StatEngine.OnSessionPaused ();
			MyOnAppClosed ();
		} else
			OnApplicationFocus ();
	}

	/// <summary>
	/// The expansion file check runs even before init; after init the session resumes, the
	/// scheduled notifications are cleared and delayed quest objectives complete.
	/// </summary>
	public override void OnApplicationFocus ()
	{
		UnityEngine.Debug.Log ("OnApplicationFocus");
		InitOBB ();
		if (!game_init_done)
			return;
		StatEngine.OnSessionUnpaused ();
		ClearNotifications ();
		if (sponsor_pay != null)
			sponsor_pay.need_check_coins = true;
		if (player != null && player.quests != null)
			player.quests.CompleteDelayedQuestObjectives ();
	}
	#endregion
	#region fading
	/// <summary>
	/// Sets alpha 1 at once, then BlackSquareFadeUpdate tweens it from 0 to 1 over
	/// BLACK_SQUARE_FADE_TIME.
	/// </summary>
	public override void StartFadeIn ()
	{
		fading_black_square = true;
		black_square_fade_time_start = GJCommon.GetTicksInSeconds ();
		black_square_fading_in = true;
		SetBlackSquareAlpha (1);
	}

	/// <summary>
	/// Sets alpha 0 at once, then BlackSquareFadeUpdate tweens it from 1 to 0.
	/// </summary>
	public override void StartFadeOut ()
	{
		fading_black_square = true;
		black_square_fade_time_start = GJCommon.GetTicksInSeconds ();
		black_square_fading_in = false;
		SetBlackSquareAlpha (0);
	}

	/// <summary>
	/// At or below 0.01 the renderer is turned off; otherwise the tint alpha is half the value, so
	/// 1 gives 0.5.
	/// </summary>
	public override void SetBlackSquareAlpha (float a)
	{
		if (a <= 0.01f) {
			black_square.GetComponent<Renderer> ().enabled = false;
			return;
		}
		black_square.GetComponent<Renderer> ().enabled = true;
		black_square.GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color (1, 1, 1, a / 2));
	}

	/// <summary>
	/// t is the fraction of the 0.5 s fade that has passed: 0.25 s in gives t = 0.5; the fade stops
	/// once t reaches 1.
	/// </summary>
	private void BlackSquareFadeUpdate ()
	{
		float t = (GJCommon.GetTicksInSeconds () - black_square_fade_time_start) / BLACK_SQUARE_FADE_TIME;
		float a = black_square_fading_in ? 0 : 1;
		float b = black_square_fading_in ? 1 : 0;
		float s = GJTween.GetLinearTween (a, b, t);
		SetBlackSquareAlpha (s);
		if (t >= 1)
			fading_black_square = false;
	}

	/// <summary>
	/// The hold ends when Fire1 is held or after LOGO_SHOW_TIME seconds, and the fade-out starts.
	/// </summary>
	private void ShowLogoStartUpdate ()
	{
		if (Input.GetButton ("Fire1") || GJCommon.GetTicksInSeconds () - show_logo_start_time > LOGO_SHOW_TIME) {
			showing_logo = false;
			StartFadeOut ();
		}
	}

	#endregion
	/// <summary>
	/// 0 shows the first logo and fades in, 1 and 4 start the hold, 3 swaps to the second logo, 6
	/// removes it and starts the preloader with DoMainLoad; 2 and 5 only pass a frame after each
	/// fade-out.
	/// </summary>
	private void OnLogoPhase ()
	{
		switch (logo_phase) {
			case 0:
				logo = new DynamicPicture ("Preloader/logo_gg", string.Empty, true, new Vector2 (1024, 1024));
				logo.scale = GlobalPrefs.picture_1024_scale;
				StartFadeIn ();
				break;
			case 1:
			case 4:
				showing_logo = true;
				show_logo_start_time = GJCommon.GetTicksInSeconds ();
				break;
			case 3:
				logo.Destroy ();
				logo = new DynamicPicture ("Preloader/logo_cyrevex", string.Empty, true, new Vector2 (1024, 1024));
				logo.scale = GlobalPrefs.picture_1024_scale;
				StartFadeIn ();
				break;
			case 6:
				logo.Destroy ();
				Preloader.Create (DoMainLoad, 10, null);
				StartFadeIn ();
				white_square.GetComponent<Renderer> ().enabled = true;
				// The white square is tinted black unless the preloader is the white one.
				if (!Preloader.IS_WHITE_PRELOADER)
					white_square.GetComponent<Renderer> ().material.SetColor ("_TintColor", Color.black);
				break;
		}
	}

	/// <summary>
	/// A pack named in ExternalGFX is taken from there, else from the resources; a pack that fails
	/// to load is logged and returned as null without being added.
	/// </summary>
	private static GJIsoPack InitSpritePack (string resource_name)
	{
		GJIsoPack p = null;
		if (ExternalGFX.iso_objs_names != null && ExternalGFX.iso_objs_names.Contains (resource_name))
			p = ExternalGFX.iso_objs [ExternalGFX.iso_objs_names.IndexOf (resource_name)];
		else
			p = GJCommons.LoadResource<GJIsoPack> (GJIsoPack.RESOURCES_PATH + "/" + resource_name);
		if (p == null) {
			UnityEngine.Debug.LogError ("Error loading pack: " + resource_name);
			return null;
		}
		GJIsoEngineBase.sprite_packs.Add (p);
		p.Init ();
		return p;
	}

	/// <summary>
	/// Reports the end of the tutorial to two tracking calls.
	/// </summary>
	public static void OnTutorialEndTrigger ()
	{
		TapjoyMainSceneScript.OnTutorialEnded ();
		GJAdjust.SendEvent ("Tutorial");
	}

	public static void ShowAllBubbles ()
	{
		UnityEngine.Debug.Log ("ShowAllBubbles");
		GJIsoCityObject.bubbles_enabled = true;
	}

	/// <summary>
	/// Keeps seconds since the Unix epoch and resets the frame count, which Update raises each
	/// frame after start-up.
	/// </summary>
	public override void BenchmarkStart ()
	{
		System.DateTime UTC_start_time = new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		double ms = (System.DateTime.UtcNow - UTC_start_time).TotalMilliseconds;
		ms /= 1000;
		UnityEngine.Debug.Log ("Benchmark t = " + ms);
		benchmark_start_time = ms;
		benchmark_frames = 0;
	}

	public override void BenchmarkEnd ()
	{
		System.DateTime UTC_start_time = new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		double ms = (System.DateTime.UtcNow - UTC_start_time).TotalMilliseconds;
		ms /= 1000;
		UnityEngine.Debug.Log ("Benchmark t = " + ms);
		double result = ms - benchmark_start_time;
		// Frames per second over the measured time: 300 frames in 5 seconds gives 60; the result
		// is stored and passed to the preferences.
		double fps = benchmark_frames * 1f / result;
		PlayerPrefs.SetFloat ("benchmark_fps", (float)fps);
		prefs.ProcessBenchmarkFPS ((float)fps);
		UnityEngine.Debug.LogWarning ("Benchmark FPS: " + fps + " (t = " + result + ", frames = " + benchmark_frames + ")");
	}

	/// <summary>
	/// Does nothing until the constructor has set me.
	/// </summary>
	public static void ShowWaitingCircle (bool show)
	{
		if (me == null)
			return;
		me.waiting_circle.SetActive (show);
	}

	public static void HideAllBubbles ()
	{
		UnityEngine.Debug.Log ("HideAllBubbles");
		GJIsoCityObject.bubbles_enabled = false;
	}

	/// <summary>
	/// A version's gift, in its window: taking it pays it.
	/// </summary>
	static void ShowVersionReward (OneVersionRewData r)
	{
		new SimpleWindow (GJL.L ("NEW_VERSION"), GJL.L (r.txt), GJL.L ("TAKE_GIFT"), null, true, true, new CallableAction (r.rew.ProcessDrop));
		SimpleWindow.me.SetGameRes (r.rew, GJL.L (r.txt));
	}

	/// <summary>
	/// Three or four parts give a * 10 + b / 10 + c / 10000, and a fourth part is ignored: "1.2.3"
	/// gives 10.2003; two parts give a * 10 + b / 10, so "2.5" gives 20.5. Any other count logs and
	/// returns 0, and float.Parse throws on text that is not a number.
	/// </summary>
	public static float VersionToFloat (string v)
	{
		if (v == null)
			v = string.Empty;
		string[] a = v.Split ('.');
		int len = a.Length;
		if (len == 4 || len == 3) {
			return float.Parse (a [0]) * 10 + float.Parse (a [1]) / 10 + float.Parse (a [2]) / 10000;
		} else if (len == 2) {
			return float.Parse (a [0]) * 10 + float.Parse (a [1]) / 10;
		} else {
			UnityEngine.Debug.LogError ("Can't parse version to float: " + v);
			return 0;
		}
	}

	/// <summary>
	/// Reverses VersionToFloat: 10.2003 gives "1." from 10.2003 / 10, no unit since 10.2003 % 10 is
	/// below 1, then 0.2003 * 10000 rounded to 2003 gives "2." and "3", so "1.2.3". The rounding
	/// absorbs float error in the fraction.
	/// </summary>
	public static string VersionToString (float v)
	{
		string res = string.Empty;
		res += (Mathf.FloorToInt (v / 10)) + ".";
		int unit = Mathf.FloorToInt (v % 10);
		if (unit != 0)
			res += unit;
		float decimals = v - Mathf.FloorToInt (v);
		decimals = Mathf.Round (decimals * 10000);
		decimals = Mathf.RoundToInt (decimals);
		res += (Mathf.FloorToInt (decimals / 1000) + ".");
		res += (Mathf.FloorToInt (decimals % 1000));
		return res;
	}

	/// <summary>
	/// The action is ignored; every achievement progress item is marked uploaded.
	/// </summary>
	public static void OnReportSuccessfulAchievements (string action)
	{
		foreach (AchievementsProgressItem i in player.achievment_progress.items) {
			i.uploaded = true;
		}
	}
}
