/*
 * Builds one device profile when constructed and writes it into this object's fields and into
 * static layout constants of many GUI classes. The constructor first applies the low-effects
 * settings of Init_GalaxyTab2, then picks a profile from screen height and diagonal. It forces ETC
 * textures and calls DoAfterInit to scale the layout constants by GlobalPrefs.retina_factor. The
 * Init_ methods chain: Init_FullHDPhone runs Init_iPhone5, which runs Init_iPhone4s, which runs
 * Init_iPhone4. The later method in a chain overrides the earlier one. The statics are multiplied
 * in place, so building a second instance would scale them again.
 */
using UnityEngine;

[System.Serializable]
public class GamePreferences {
	public bool particle_fog_of_war = true;
	public bool particle_clouds = true;
	
	public string GUI_ATLASES_PATH = "";
	public string MAIN_GUI_ATLAS_NAME = "gui_atlas";
	public string star_blast_suffix = "";
	public string popup_prefab_name = "Popup text prefab txt";
	public string bonus_prefab_name = "Bonus text prefab txt";
	
	public string GUI_SCENES_PATH = "";
	public string GUI_SCENES_PATH_ROOT = "";
	public bool retina_drop = false;
	public bool retina_shop_icons = false;
	/// <summary>
	/// Each profile stores its atlas loader here, wrapped as a Boo ICallable; the last profile
	/// method to run decides which loader is kept.
	/// </summary>
	public Boo.Lang.ICallable custom_atlases_loader;
	public bool minimalistic_hud = false;
	
	
	public bool load_gui_4 = true;
	
	public bool is_480 = false;
	
	public bool is_ipad_1 = false;
	public bool full_hd_phone = false;
	
	
	
	public static float IPHONE_SHOPICONS_GUI_MODIFIER = 1.3f;
	
	/// <summary>
	/// Passed to GJScreenCore.InitZoomScreenMode by the profile methods; stays 1 unless a full HD
	/// profile or CalculateGUIScale changes it.
	/// </summary>
	public float cam_size_divider = 1.0f;
	/// <summary>
	/// The device's retina factor, kept in GlobalPrefs.
	/// </summary>
	public float retina_factor { get { return GlobalPrefs.retina_factor; } }
	
	/// <summary>
	/// Only ProcessBenchmarkFPS lowers this, to 0.5.
	/// </summary>
	public float world_zoom_factor = 1;
	
	public int device_id;
	
	static int MIN_ZOOM_IPHONE4 = (int)0.45f;
	
	// urls
	public static string GAME_STORE_URL = "https://play.google.com/store/apps/details?id=com.valnelin.fk";
	public static string FACEBOOK_GROUP_URL = "https://www.facebook.com/fairykingdomhd";
	public static string INSTAGRAM_URL = "https://instagram.com/fairy_kingdom_official";
	public static string SELSABEX_URL = "http://prizes.example/?mobId=айди&appId=MOBILE_GAME_FAIRY_KINGDOM";
	
	public GamePreferences ()
	{
		Debug.Log ("GC.GetTotalMemory: " + System.GC.GetTotalMemory (false));
		
		// Runs for every device, so clouds, rain and particle fog start off; profiles such as
		// Init_iPhone4s turn them back on.
		Init_GalaxyTab2 ();
		if (SystemInfo.graphicsDeviceName.IndexOf ("PowerVR") != -1) // ipad
		{
			if (SystemInfo.graphicsDeviceName.IndexOf ("SGX 540") != -1 || SystemInfo.graphicsDeviceName.IndexOf ("SGX 53") != -1 || SystemInfo.graphicsDeviceName.IndexOf ("SGX 52") != -1)
				Init_GalaxyTab2 ();
		}
		
		
		
		// Chooses the profile. For example, a 5.5 inch phone 1080 pixels high takes the middle
		// branch and gets Init_FullHDPhone. A 10 inch pad 1600 high gets Init_FullHDAndroidPad.
		// Any screen 600 or less high gets Init_iPhone4 whatever its size.
		if (GJScreenCore.height <= 600) {
			Init_iPhone4 ();
		}
		else if (GJScreenCore.GetDialonalSize () <= 6) {
			if (GJScreenCore.height <= 600) {
				Init_iPhone4 ();
			}			
			if (GJScreenCore.height >= 1000) {
				Init_FullHDPhone ();
			}			
		} else {
			if (GJScreenCore.height >= 1400) {
				Init_FullHDAndroidPad ();
			}			
		}
		
		GJCommon.PVR_SUPPORTED = false;
		GJCommon.USE_ETC_TEXTURES = true;
		GJCommon.PVR_SUPPORTED = false;
		GJCommon.USE_ETC_TEXTURES = true;
		// ETC is forced on above, so the default shader is always the ETC alpha-blended one.
		if (GJCommon.USE_ETC_TEXTURES) {
			GJCommon.PVR_SUPPORTED = false;
			GJCommon.DEFAULT_SHADER_NAME = "ex2D/Alpha Blended ETC";			
		}
		
		bool init = true;
		// Screens 540 or less high already ran Init_iPhone4 in the branch above, and
		// Init_Android480 runs it again before applying CalculateGUIScale.
		if (GJScreenCore.height <= 540 && init) {
			Init_Android480 ();		
		}
	
		// Must follow the profile code, because profiles reset constants such as
		// GameShop.ITEM_WIDTH to unscaled values that DoAfterInit then multiplies.
		DoAfterInit ();
		// Overwrites whatever the profile methods wrote to these two scales. For example, a
		// 2048x1536 screen gives 2.0 and 1.5.
		GlobalPrefs.picture_1024_scale = Screen.width / 1024.0f;
		GlobalPrefs.maskot_dialog_scale = Screen.height / 1024.0f;
		
		// fix generated GUI scales
		Preloader.SCALE /= 1.02f;
		
		// Keeps the dynamic atlas library on the same texture format chosen above.
		DynAtlasLibrary.USE_ETC = GJCommon.USE_ETC_TEXTURES;
		
		Debug.Log ("GFX init done. cam_size_divider = " + cam_size_divider + ", maskot_dialog_scale = " + GlobalPrefs.maskot_dialog_scale + ", Preloader.scale = " + Preloader.SCALE + ", maskot_dialog_scale = " + GlobalPrefs.maskot_dialog_scale + ", retina_factor = " + GlobalPrefs.retina_factor + ", pic_1024 = " + GlobalPrefs.picture_1024_scale + ", screen: + " + Screen.width + "x" + Screen.height);
	}
	
	/// <summary>
	/// Scales pixel constants by the retina factor and cuts the result to int. For example, an
	/// ITEM_WIDTH of 245 at factor 1.5 gives 367.5, which becomes 367. Zoom limits and parallax are
	/// divided instead, so on-screen behaviour stays matched to the denser pixels.
	/// </summary>
	void DoAfterInit ()
	{
		GameShop.ITEMS_X = (int)(GameShop.ITEMS_X * GlobalPrefs.retina_factor);
		GameShop.ITEMS_Y = (int)(GameShop.ITEMS_Y * GlobalPrefs.retina_factor);
		GameShop.ITEM_WIDTH = (int)(GameShop.ITEM_WIDTH * GlobalPrefs.retina_factor);
		GameShop.ITEM_HEIGHT = (int)(GameShop.ITEM_HEIGHT * GlobalPrefs.retina_factor);
		GameShop.ITEMS_CLIP_PADDING_X = (int)(GameShop.ITEMS_CLIP_PADDING_X * GlobalPrefs.retina_factor);
		GameShop.ITEMS_CLIP_DX = (int)(GameShop.ITEMS_CLIP_DX * GlobalPrefs.retina_factor);
		GameShop.RING_POS_Y = (int)(GameShop.RING_POS_Y * GlobalPrefs.retina_factor);
		// The extra 35 pixels apply only when the factor is exactly 2, after scaling.
		if (GlobalPrefs.retina_factor == 2)
			GameShop.RING_POS_Y += 35;
		GameShop.SHOP_INFO_Y = (int)(GameShop.SHOP_INFO_Y * GlobalPrefs.retina_factor);
		
		InventoryDialog.ITEMS_X = (int)(InventoryDialog.ITEMS_X * GlobalPrefs.retina_factor);
		InventoryDialog.ITEMS_Y = (int)(InventoryDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		InventoryDialog.ITEM_WIDTH = (int)(InventoryDialog.ITEM_WIDTH * GlobalPrefs.retina_factor);
		InventoryDialog.ITEM_HEIGHT = (int)(InventoryDialog.ITEM_HEIGHT * GlobalPrefs.retina_factor);
		
		InventoryDialog.CUT_RECT_PADDING = (int)(InventoryDialog.CUT_RECT_PADDING * GlobalPrefs.retina_factor);
		
		QuestDialog.ITEMS_X = (int)(QuestDialog.ITEMS_X * GlobalPrefs.retina_factor);
		QuestDialog.ITEMS_Y = (int)(QuestDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		QuestDialog.ITEM_HEIGHT = (int)(QuestDialog.ITEM_HEIGHT * GlobalPrefs.retina_factor);
		
		QuestBar.PADDING_Y = (int)(QuestBar.PADDING_Y * GlobalPrefs.retina_factor);
		
		GJIsoEngine.MAX_ZOOM /= GlobalPrefs.retina_factor;
		GJIsoEngine.MIN_ZOOM /= GlobalPrefs.retina_factor;
		OrdersWindow.ITEM_HEIGHT = (int)(OrdersWindow.ITEM_HEIGHT * GlobalPrefs.retina_factor);
		OrdersWindow.ITEM_WIDTH = (int)(OrdersWindow.ITEM_WIDTH * GlobalPrefs.retina_factor);
		OrdersWindow.ITEMS_X = (int)(OrdersWindow.ITEMS_X * GlobalPrefs.retina_factor);
		OrdersWindow.ITEMS_Y = (int)(OrdersWindow.ITEMS_Y * GlobalPrefs.retina_factor);
		
		CraftWindow.ITEMS_X = (int)(CraftWindow.ITEMS_X * GlobalPrefs.retina_factor);
		CraftWindow.ITEMS_Y = (int)(CraftWindow.ITEMS_Y * GlobalPrefs.retina_factor);
		CraftWindow.ITEMS_INTERVAL = (int)(CraftWindow.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		
		Birds.PARALLAX_K /= GlobalPrefs.retina_factor;
		GJMouseInput.MOVE_TRESHOLD = (int)(GJMouseInput.MOVE_TRESHOLD * GlobalPrefs.retina_factor);
		
		Achievements.ITEMS_INTERVAL = (int)(Achievements.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		Achievements.ITEMS_X = (int)(Achievements.ITEMS_X * GlobalPrefs.retina_factor);
		Achievements.ITEMS_Y = (int)(Achievements.ITEMS_Y * GlobalPrefs.retina_factor);
		
		SpecialOfferDialog.ITEMS_INTERVAL = (int)(SpecialOfferDialog.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		SpecialOfferDialog.ITEMS_X = (int)(SpecialOfferDialog.ITEMS_X * GlobalPrefs.retina_factor);
		SpecialOfferDialog.ITEMS_Y = (int)(SpecialOfferDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		
		// Assigned rather than multiplied, so earlier values of Preloader.SCALE are dropped here.
		Preloader.SCALE = GlobalPrefs.retina_factor;
		
		CollectionsDialog.ITEMS_INTERVAL = (int)(CollectionsDialog.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		CollectionsDialog.ITEMS_X = (int)(CollectionsDialog.ITEMS_X * GlobalPrefs.retina_factor);
		CollectionsDialog.ITEMS_Y = (int)(CollectionsDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		
		LeaderboardDialog.ITEMS_INTERVAL = (int)(LeaderboardDialog.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		LeaderboardDialog.ITEMS_X = (int)(LeaderboardDialog.ITEMS_X * GlobalPrefs.retina_factor);
		LeaderboardDialog.ITEMS_Y = (int)(LeaderboardDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		LeaderboardDialog.ORDERS_H = (int)(LeaderboardDialog.ORDERS_H * GlobalPrefs.retina_factor);
		LeaderboardDialog.ORDERS_W = (int)(LeaderboardDialog.ORDERS_W * GlobalPrefs.retina_factor);
		LeaderboardDialog.ORDERS_X = (int)(LeaderboardDialog.ORDERS_X * GlobalPrefs.retina_factor);
		LeaderboardDialog.ORDERS_Y = (int)(LeaderboardDialog.ORDERS_Y * GlobalPrefs.retina_factor);
		LeaderboardDialog.PRIZE_ITEMS_INTERVAL = (int)(LeaderboardDialog.PRIZE_ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		
		FriendSelectDialog.ITEMS_INTERVAL = (int)(FriendSelectDialog.ITEMS_INTERVAL * GlobalPrefs.retina_factor);
		FriendSelectDialog.ITEMS_X = (int)(FriendSelectDialog.ITEMS_X * GlobalPrefs.retina_factor);
		FriendSelectDialog.ITEMS_Y = (int)(FriendSelectDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		
		MarketDialog.ITEMS_X = (int)(MarketDialog.ITEMS_X * GlobalPrefs.retina_factor);
		MarketDialog.ITEMS_Y = (int)(MarketDialog.ITEMS_Y * GlobalPrefs.retina_factor);
		
		// A float, so it is multiplied without the int cut used above.
		QuestBar.SUPERQUEST_BACK_OFFSET *= GlobalPrefs.retina_factor;
	}
	
	/// <summary>
	/// Picks one of two object ids by the particle fog flag.
	/// </summary>
	public  int fog_of_war_co_id {
		get {
			if (particle_fog_of_war)
				return 9104;
			else
				return 9114;
		}
	}
	
	/// <summary>
	/// Turns off clouds, rain and particle fog and loads the shared iPad/iPhone atlas.
	/// </summary>
	void Init_GalaxyTab2 ()
	{
		GlobalPrefs.clouds = false;
		particle_fog_of_war = false;
		GlobalPrefs.rain = false;
		
		custom_atlases_loader = new AtlasLoaderCallable (iPadLoader);
	
		Debug.Log ("Init Galaxy Tab 2");
	}
		
	/// <summary>
	/// Starts from the full iPhone 5 chain, then enlarges the camera divider to 1.5.
	/// GlobalPrefs.picture_1024_scale goes from 1136/1024 ≈ 1.109 to ≈ 0.943, and the mascot moves
	/// 300 pixels left.
	/// </summary>
	void Init_FullHDPhone ()
	{		
		Init_iPhone5 ();
		
		full_hd_phone = true;
		cam_size_divider = 1.5f;
		GlobalPrefs.maskot_dialog_scale = 0.8f;
		GlobalPrefs.picture_1024_scale *= 0.85f;
		BackgroundPictureCS.MASKOT_X_POS -= 300;
		
		GJScreenCore.InitZoomScreenMode (cam_size_divider);
		
	}
	
	/// <summary>
	/// Builds on the low-effects settings with a camera divider of 2 and the mascot at x 0.
	/// </summary>
	void Init_FullHDAndroidPad ()
	{		
		Init_GalaxyTab2 ();
		cam_size_divider = 2;
		
		GlobalPrefs.maskot_dialog_scale = 1;
		
		BackgroundPictureCS.MASKOT_X_POS = 0;
		GlobalPrefs.picture_1024_scale *= 0.85f;
		
		GJScreenCore.InitZoomScreenMode (cam_size_divider);
	}
	
	void Init_iPad2 ()
	{
		custom_atlases_loader = new AtlasLoaderCallable (iPadLoader);
		
		GlobalPrefs.clouds = true;
		particle_fog_of_war = true;
		GlobalPrefs.rain = true;
	}
	
	void Init_iPad1 ()
	{
		is_ipad_1 = true;
		Init_iPad2 ();
	}
	
	/// <summary>
	/// Doubles the retina factors and switches atlas names, paths and prefab names to their retina
	/// forms. Because the prefab names are appended to, a second call would add " x2" twice.
	/// </summary>
	void Init_iPad3 ()
	{		
		GlobalPrefs.retina_int_factor = 2;
		GlobalPrefs.retina_factor = 2;
		MAIN_GUI_ATLAS_NAME = "gui_atlas_retina";
		GUI_ATLASES_PATH = "retina/";
		star_blast_suffix = " x2";
		popup_prefab_name += " x2";
		bonus_prefab_name += " x2";
		retina_drop = true;
		retina_shop_icons = true;
		load_gui_4 = false;
		
		custom_atlases_loader = new AtlasLoaderCallable (iPadRetinaLoader);
		
		// The chained assignment sets both scales to 2.
		GlobalPrefs.maskot_dialog_scale = GlobalPrefs.picture_1024_scale = 2;
		
		GlobalPrefs.clouds = true;
		particle_fog_of_war = true;
		GlobalPrefs.rain = true;
	}
	
	void iPadLoader ()
	{
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/common_ipad_iphone");
	}
	
	void iPadRetinaLoader ()
	{
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/retina/pb_retina");
	}
	
	
	/// <summary>
	/// Static, so the callable it is wrapped in holds no reference to this instance; it loads six
	/// atlases in order.
	/// </summary>
	static void iPhoneAtlasesLoader ()
	{
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/iPhone/iPhone_gui_1");
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/iPhone/iPhone_gui_2");
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/iPhone/iPhone_gui_3");
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/iPhone/iPhone_gui_hq");
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/retina/pb_retina");
		SOLRADOREngine.LoadAtlas ("SpriteAtlases/common_ipad_iphone");
	}
	
	
	/// <summary>
	/// k is the screen height divided by max. For example, 480 high with max 640 gives k = 0.75,
	/// which becomes the mascot scale and camera divider and multiplies the picture scale. Screens
	/// taller than max (k &gt; 1) are left unchanged.
	/// </summary>
	void CalculateGUIScale(float max){
		float k = GJScreenCore.height * 1.0f / max;
		
		if (k <= 1) {
			GlobalPrefs.picture_1024_scale *= k;
			GlobalPrefs.maskot_dialog_scale = k;
			cam_size_divider = k;
			
			GJScreenCore.InitZoomScreenMode (cam_size_divider);
			BackgroundPictureCS.MASKOT_X_POS -= 150;
			
			Debug.Log("CalculateGUIScale, k = " + k);
		}
		
	}
	
	/// <summary>
	/// Reuses the whole iPhone 4 layout, then shrinks the GUI for screens below 640 pixels high.
	/// </summary>
	void Init_Android480 ()
	{
		Debug.Log ("Init_Android480");
		Init_iPhone4 ();
		GUI_SCENES_PATH_ROOT = "iPhone/";

		CalculateGUIScale(640);
	}
	
	/// <summary>
	/// Sets the compact phone layout with absolute pixel values that DoAfterInit later scales. It
	/// turns effects off, narrows the zoom range to 0.5–1.3, uses vertical shop and inventory
	/// wheels, and sets a minimal HUD.
	/// </summary>
	void Init_iPhone4 ()
	{
		GUI_SCENES_PATH = "iPhone/";
		
		
		particle_fog_of_war = false;
		GlobalPrefs.clouds = false;
		GlobalPrefs.rain = false;
		
		GJIsoEngine.MIN_ZOOM = 0.5f;
		GJIsoEngine.MAX_ZOOM = 1.3f;
		
		GJMouseInput.MOVE_TRESHOLD = 32;
		
		custom_atlases_loader = new AtlasLoaderCallable (iPhoneAtlasesLoader);
		
		minimalistic_hud = true;
		
		
		GameShop.WHEEL_IS_HORIZONTAL = false;
		GameShop.ITEM_COLS = 2;
		GameShop.ITEM_WIDTH = 350;
		GameShop.ITEM_HEIGHT = 245;
		
		GameShop.RING_POS_Y = 0;
		GameShop.RING_POS_X = -40;
		
		GameShop.ITEMS_X = 26;
		GameShop.ITEMS_Y = 72;
		
		GameShop.ITEMS_CLIP_PADDING_X = 20;
		
		
		LeaderboardDialog.ORDERS_W = 290;
		LeaderboardDialog.ORDERS_H = 220;
		LeaderboardDialog.ORDERS_Y = 70;
		LeaderboardDialog.ORDERS_X = 45;
		LeaderboardDialog.ITEMS_Y = 65;
		LeaderboardDialog.PLACE_ITEMS_Y = 10;
		
		LeaderboardDialog.ITEMS_ON_SCREEN = 10;
		LeaderboardDialog.PRIZE_ITEMS_ON_SCREEN = 3;
		
		QuestDialog.ITEMS_Y = 241;
		
		GlobalPrefs.retina_phone = true;
		
		GameGUI.HOMEW_RES_DX = 50;
		
		CraftWindow.ITEMS_Y = 170;
		CraftWindow.ITEMS_X = 45;
		
			
		InventoryDialog.WHEEL_IS_HORIZONTAL = false;
		InventoryDialog.RING_POS_X = -50;
		InventoryDialog.RING_POS_Y = 68;
		
		InventoryDialog.ITEM_HEIGHT = 228;
		InventoryDialog.ITEM_WIDTH = 235;
		
		// The chained assignments keep the gift and inventory grids on the same origin, padding
		// and column count.
		GiftItemsDialog.ITEMS_Y = InventoryDialog.ITEMS_Y = 48;
		GiftItemsDialog.ITEMS_X = InventoryDialog.ITEMS_X = 2;
		InventoryDialog.WHEEL_CAT_ADJUST = 2;
		
		
		GiftItemsDialog.ITEMS_X_RECT_PADDING = InventoryDialog.ITEMS_X_RECT_PADDING = 10;
		
		GiftItemsDialog.ITEM_COLS = InventoryDialog.ITEM_COLS = 3;
		
		GlobalPrefs.maskot_dialog_scale = 0.8f;
		
		// Centres a 1024-wide picture on the screen and shifts it by 104. For example, width 1136
		// gives 56 + 104 = 160.
		BackgroundPictureCS.MASKOT_X_POS = (int)(Mathf.Round ((GJScreenCore.width - 1024) / 2)) + 104;
		
		Achievements.ITEMS_INTERVAL = 128;
		Achievements.ITEMS_Y = 104;
		
		Preloader.PRL_PREFIX = "i_";
		
		Preloader.BAR_X = 21;
		Preloader.BAR_Y = -294;
		Preloader.LOCALE_NAME_X = 11;
		Preloader.LOCALE_NAME_Y = -160;
		
		CollectionsDialog.ITEMS_INTERVAL = 218;
		CollectionsDialog.ITEMS_X = 10;
		CollectionsDialog.ITEMS_Y = 10;
		
		
		SpecialOfferDialog.ITEMS_INTERVAL = 600;
	}
	
	/// <summary>
	/// Same layout as Init_iPhone4, but with clouds, rain and particle fog on again.
	/// </summary>
	void Init_iPhone4s ()
	{
		Init_iPhone4 ();
		
		GlobalPrefs.clouds = true;
		particle_fog_of_war = true;
		GlobalPrefs.rain = true;
	}
	
	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool IsNonRetinaPad ()
	{
		return false;
	}
	
	/// <summary>
	/// Below 28 FPS, the world zoom factor becomes 0.5 and MAX_ZOOM shrinks by 0.785, so 1.3 gives
	/// about 1.02. Each low reading shrinks MAX_ZOOM again, while world_zoom_factor is only set.
	/// </summary>
	public void ProcessBenchmarkFPS (float fps)
	{
		if (fps < 28) {
			world_zoom_factor = 0.5f;
			GJIsoEngine.MAX_ZOOM *= 0.785f;
			Debug.LogWarning ("Benchmark FPS is below the limit");
		}			
	}
	
	/// <summary>
	/// Picture scale for a 1136-wide screen, about 1.109.
	/// </summary>
	void Init_iPhone5 ()
	{		
		Init_iPhone4s ();
		GlobalPrefs.picture_1024_scale = 1136 / 1024.0f;
	}
	
	/// <summary>
	/// Wraps a parameterless Action so that it can be stored in the Boo ICallable field.
	/// </summary>
	class AtlasLoaderCallable : Boo.Lang.ICallable {
		readonly System.Action _loader;
		
		public AtlasLoaderCallable (System.Action loader)
		{
			_loader = loader;
		}
		
		/// <summary>
		/// Ignores its arguments and always returns null.
		/// </summary>
		public object Call (object[] args)
		{
			_loader ();
			return null;
		}
	}
	
}
