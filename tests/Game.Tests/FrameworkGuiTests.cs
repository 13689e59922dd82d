using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The GJ framework's GUI engine and map input as taps reach them (finger down and up through the
/// engine's Input, a frame each, read by the game's MouseInput), and the rules of GJCommon and GJL.
/// </summary>
public class FrameworkGuiTests : IDisposable
{
	const int W = 960, H = 640;

	/// <summary>Lets the test hand the iso engine its setup (the game loads it from Resources).</summary>
	class IsoSetup : GJIsoEngine
	{
		public static void Use(GJIsoEngine setup) { _me = setup; }
	}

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
		// Active, as a prefab asset is: its copies are active.
		return go.AddComponent<GJSprite>();
	}

	/// <summary>
	/// What MainStartInit sets up for input: the screen, the map camera (scrolled away from the
	/// origin), the GUI engine with its prefab, the iso engine, and the map input component.
	/// MainGame's own object stays inactive so its start-up does not run.
	/// </summary>
	static void StartGame(exAtlas gui_atlas)
	{
		EngineLoop.Reset();
		Screen.SetSize(W, H);
		var cam_go = new GameObject("Movable Items Camera");
		cam_go.tag = "MainCamera";
		var cam = cam_go.AddComponent<Camera>();
		cam.orthographic = true;
		cam_go.transform.position = new Vector3(70, -30, -100);

		var main = new GameObject("Main Game");
		main.SetActive(false);
		var game = main.AddComponent<MainGame>();
		game.ex2d_sprite_prefab = SpritePrefab("ex2D Sprite Prefab", false);
		game.tk2d_sprite_prefab = SpritePrefab("tk2D Sprite Prefab", true);

		GJScreenCore.Init();
		MainGame.prefs = new GamePreferences();
		GJSpriteStruct s = GJex2D.CreateEx2DSprite("GUI Prefab");
		s.go.layer = 10;
		s.spr.anchor = exPlane.Anchor.TopLeft;
		s.go.transform.position = new Vector2(-99999, -99999);
		s.spr.SetSprite(gui_atlas, 0, false);
		SOLRADOREngine.Init(new GJAtlasDictionary(), s.go, GJScreenCore.width, GJScreenCore.height);
		SOLRADOREngine.multiplier = GlobalPrefs.retina_factor;
		cam.orthographicSize = GJScreenCore.height / 2f;
		GJIsoEngine.zoom_factor = 1;
		GJIsoEngine.Init(game);
		GJIsoEngine.objs_on_scene = new GJIsoCityObjectList();
		GJIsoEngine.drop_on_scene.Clear();

		GJMouseInput.ResetPresses();
		GJMouseInput.waiting_for_tap = false;
		GJIsoMouseInput.is_enabled = true;
		new GameObject("Input").AddComponent<MouseInput>();
		EngineLoop.RunFrame();
	}

	/// <summary>A finger down on the screen pixel (x, y from the bottom left) and up again.</summary>
	static void Tap(Vector2 px)
	{
		Input.BeginTouch(0, px);
		EngineLoop.RunFrame();
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	// The game's statics these tests set, given back afterwards.
	readonly MainGame prev_game = MainGame.me;
	readonly GJGameEngine prev_engine = GJGameEngine._me;
	readonly GamePreferences prev_prefs = MainGame.prefs;
	readonly GJAtlasDictionary prev_atlases = SOLRADOREngine.atlas_dict;
	readonly GameObject prev_gui_prefab = SOLRADORScene.prefab;
	readonly int prev_w = GlobalPrefs.screen_width, prev_h = GlobalPrefs.screen_height;

	public void Dispose()
	{
		foreach (SOLRADORScene s in scenes)
			SOLRADOREngine.RemoveScene(s);
		SOLRADOREngine.elements_on_screen.Clear();
		GJIsoEngine.SetOnObjectClickedListener(null);
		GJIsoEngine.objs_on_scene = new GJIsoCityObjectList();
		GJGameEngine.objects.Clear();
		IsoSetup.Use(null);
		if (iso_id != 0)
			GJIsoEngineBase.gj_iso_objs.Remove(iso_id);
		if (atlas_name != null)
			GJGfxCore.UnloadTK2DAtlas(atlas_name);
		GJL.langs.Remove("en");
		GJL.cur_lang = null;
		GJL.cur_locale = null;
		GJMouseInput.ResetPresses();
		MainGame.me = prev_game;
		GJGameEngine._me = prev_engine;
		MainGame.prefs = prev_prefs;
		SOLRADOREngine.atlas_dict = prev_atlases;
		SOLRADORScene.prefab = prev_gui_prefab;
		GlobalPrefs.screen_width = prev_w;
		GlobalPrefs.screen_height = prev_h;
		EngineLoop.Reset();
	}

	readonly List<SOLRADORScene> scenes = new List<SOLRADORScene>();
	int iso_id;
	string atlas_name;

	// ---- the GUI engine ----

	static SOLRADORElement Button(SOLRADORScene scene, string name, int x, int y, int w, int h)
	{
		SOLRADORElement e = SOLRADORElement.Create(scene);
		e.name = name;
		e.align_hor = SOLRADOREngine.ALIGN_HOR_LEFT;
		e.align_vert = SOLRADOREngine.ALIGN_VERT_TOP;
		e.spacing_hor = x;
		e.spacing_vert = y;
		e.texture = new Texture2D(w, h) { name = name };
		e.hitzone_type = SOLRADORElement.HITZONE_INHERIT_SPRITE;
		scene.elements.Add(e);
		return e;
	}

	static exAtlas Atlas(params string[] names)
	{
		var a = ScriptableObject.CreateInstance<exAtlas>();
		a.elements = Array.ConvertAll(names, n => new exAtlas.Element { name = n, originalWidth = 10, originalHeight = 10 });
		return a;
	}

	[Fact]
	public void GuiTapGoesToTheFrontMostElementUnderIt()
	{
		exAtlas atlas = Atlas("black_square", "btn_back", "btn_front");
		StartGame(atlas);
		SOLRADOREngine.LoadAtlas(atlas);
		SOLRADORScene scene = SOLRADORScene.Create("test_panel");
		// GUI units, y down from the top: the front button covers the back one's lower right.
		Button(scene, "btn_back", 100, 100, 200, 100);
		Button(scene, "btn_front", 250, 150, 100, 100);
		var taps = new List<string>();
		// A scene loaded from its asset starts with no name cache; adding elements here made one.
		scene.CreateElementsCache();
		scene.AddListener("btn_back", new CallableAction(() => taps.Add("back")));
		scene.AddListener("btn_front", new CallableAction(() => taps.Add("front")));
		scenes.Add(SOLRADOREngine.DrawScene(scene, 0, 0, 0));
		bool map_tapped = false;
		GJIsoEngine.SetOnObjectClickedListener(new CallableFunc(a => { map_tapped = true; return null; }));

		Tap(new Vector2(275, H - 175));
		Assert.Equal(new List<string> { "front" }, taps);
		Tap(new Vector2(150, H - 120));
		Assert.Equal(new List<string> { "front", "back" }, taps);
		// Beside both buttons the tap is not the GUI's.
		Tap(new Vector2(500, H - 500));
		Assert.Equal(2, taps.Count);
		Assert.False(map_tapped);
		// Two fingers down and up where the last tap was: the next tap is a tap again.
		Input.BeginTouch(0, new Vector2(500, H - 500));
		Input.BeginTouch(1, new Vector2(600, H - 500));
		EngineLoop.RunFrame();
		Input.EndTouch(0);
		Input.EndTouch(1);
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();
		Tap(new Vector2(275, H - 175));
		Assert.Equal(new List<string> { "front", "back", "front" }, taps);
		Assert.Null(EngineLoop.LastException);
	}

	// ---- the iso map ----

	GJIsoCityObject PlaceHouse(int x, int y)
	{
		var placed = new GJIsoObjectPlaced(iso_id, 0, x, y);
		var house = new GJIsoCityObject();
		house.InitStartValues(placed.obj_id, placed.x, placed.y, placed.rotation);
		house.co = placed.co;
		house.size_x = house.co.size_x;
		house.size_y = house.co.size_y;
		// No bubble: a bubble tap is its own path, and its text needs the font atlas.
		house.Init(false);
		MainGame.me.AddObject(house);
		// The screen engine puts the sprites on the cell when the object moves, as placing does.
		house.MoveTo(placed.x, placed.y);
		return house;
	}

	static Vector2 PixelOf(float wx, float wy)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(wx, wy, 1));
		return new Vector2(p.x, p.y);
	}

	[Fact]
	public void MapTapGoesToTheObjectInFrontUnderIt()
	{
		StartGame(Atlas("black_square"));
		var setup = ScriptableObject.CreateInstance<GJIsoEngine>();
		setup.layers.Add(new GJIsoLayerDescription { id = 1, name = "objects", clickable = true });
		IsoSetup.Use(setup);
		atlas_name = "test_houses";
		var col = ScriptableObject.CreateInstance<tk2dSpriteCollectionData>();
		col.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "test_house", width = 40, height = 30 } };
		GJGfxCore.ProcessLoadedBundle(col, atlas_name);
		iso_id = 990001;
		var frame = new GJIsoObjectFrame { _texture_name = "test_house" };
		var layer = new GJIsoObjectLayer();
		layer.frames.Add(frame);
		var anim = new GJIsoObjectAnimation { name = "idle" };
		anim.layers.Add(layer);
		var rot = new GJIsoObjectRotation();
		rot.anim.Add(anim);
		var iso = new GJIsoObject { id = iso_id, name = "test house", size_x = 2, size_y = 2, layer = 1 };
		iso.rotations.Add(rot);
		GJIsoEngineBase.gj_iso_objs[iso_id] = iso;

		// Cell (10,10) draws at world (0,-200); cell (11,11) 20 units lower, in front of it, and
		// their pictures (40x30, hanging below the point) overlap.
		GJIsoCityObject back = PlaceHouse(10, 10);
		GJIsoCityObject front = PlaceHouse(11, 11);
		GJIsoEngine.Sort();
		var tapped = new List<GJIsoCityObject>();
		GJIsoEngine.SetOnObjectClickedListener(new CallableFunc(a => { tapped.Add((GJIsoCityObject)a[0]); return null; }));

		Tap(PixelOf(20, -225));
		Assert.Equal(new List<GJIsoCityObject> { front }, tapped);
		Assert.True(front.is_clicked);
		Assert.False(back.is_clicked);

		Tap(PixelOf(20, -205));
		Assert.Equal(new List<GJIsoCityObject> { front, back }, tapped);
		Assert.True(back.is_clicked);

		Tap(PixelOf(300, -100));
		Assert.Equal(2, tapped.Count);

		// The front house moved behind it, then a third one built: the first still takes its tap.
		front.MoveTo(8, 8);
		PlaceHouse(20, 20);
		Tap(PixelOf(20, -215));
		Assert.Equal(new List<GJIsoCityObject> { front, back, back }, tapped);
		Assert.Null(EngineLoop.LastException);
	}

	// ---- GJCommon and GJL rules ----

	[Fact]
	public void TicksHoldWithinAFrameAndTimestampsFollowTheClock()
	{
		EngineLoop.Reset();
		long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		GJCommon.UpdateTicks();
		long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Assert.InRange(GJCommon.current_timestamp, before, after);
		Assert.InRange(GJCommon.GetNowTimestamp(), GJCommon.current_timestamp, after + 1);
		Assert.Equal(GJCommon.current_timestamp, (int)(GJCommon.current_timestamp_milliseconds / 1000));

		float t0 = GJCommon.ticks_in_seconds;
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();
		Assert.Equal(t0, GJCommon.ticks_in_seconds);
		GJCommon.UpdateTicks();
		Assert.Equal(t0 + 2 * EngineLoop.FrameStep, GJCommon.ticks_in_seconds, 4);
	}

	[Fact]
	public void NumbersGroupThousandsAndTimesShowTheTwoLargestUnits()
	{
		Assert.Equal("0", GJCommon.FormatInt(0));
		Assert.Equal("999", GJCommon.FormatInt(999));
		Assert.Equal("1 000", GJCommon.FormatInt(1000));
		Assert.Equal("1 234 567", GJCommon.FormatInt(1234567));
		Assert.Equal("-12 500", GJCommon.FormatInt(-12500));

		Assert.Equal("2d. 3hr", GJCommon.FormatTime(2 * 86400 + 3 * 3600 + 59 * 60, "d.", "hr", "min", "sec"));
		Assert.Equal("1hr 0min", GJCommon.FormatTime(3600 + 59, "d.", "hr", "min", "sec"));
		Assert.Equal("1min 5sec", GJCommon.FormatTime(65, "d.", "hr", "min", "sec"));
		Assert.Equal("0sec", GJCommon.FormatTime(-5, "d.", "hr", "min", "sec"));
	}

	[Fact]
	public void LocalisationLooksUpTheLoadedLanguageAndFallsBackToTheKey()
	{
		var en = ScriptableObject.CreateInstance<GJL>();
		en.keys.AddRange(new[] { "OK", "CHESTUP_TXT" });
		en.values.AddRange(new[] { "Fine", "Chest level {0} of {1}" });
		GJL.langs["en"] = en;
		GJL.cur_locale = "en";
		GJL.LoadLangugage();

		Assert.Equal("Fine", GJL.L("OK"));
		Assert.Equal("Chest level 3 of 5", GJL.L("CHESTUP_TXT", 3, 5));
		Assert.Equal("NO_SUCH_KEY", GJL.L("NO_SUCH_KEY"));
		Assert.Equal(string.Empty, GJL.L(null));
	}
}
