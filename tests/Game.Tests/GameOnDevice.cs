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
/// A game started as the start program starts it, apart from other tests: the game keeps its state
/// in statics, once a process as on a device, so the game, the start program, the engine stand-in
/// and the test class's steps (TTests) are loaded afresh in a load context of their own, on a
/// device folder of their own. As a class fixture it is a new player's town on the main screen.
/// </summary>
public class GameOnDevice<TTests> : AssemblyLoadContext, IDisposable
{
	static readonly string[] Own = { "start", "Game", "UnityEngine", "UnityScriptRuntime", "Plugins", "ex2D", "Game.Tests" };
	public readonly string device_dir = Path.Combine(Path.GetTempPath(), typeof(TTests).Name + "-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));

	protected override Assembly Load(AssemblyName name)
	{
		return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
	}

	public GameOnDevice() : this(true)
	{
	}

	/// <summary>A new device whose game is not started yet.</summary>
	public static GameOnDevice<TTests> NotStarted()
	{
		return new GameOnDevice<TTests>(false);
	}

	GameOnDevice(bool started)
	{
		// One server a process: HTTP_PROXY is read once, so the one ServerSyncTests starts is used.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ServerSyncTests).TypeHandle);
		Invoke(nameof(Play), nameof(Play.OnDevice), device_dir);
		if (started)
			Invoke(nameof(Play), nameof(Play.StartToMainScreen));
	}

	/// <summary>Runs one of TTests' public static steps on this device's game.</summary>
	public void Run(string step, params object[] args)
	{
		Invoke(typeof(TTests).FullName, step, args);
	}

	void Invoke(string type, string step, params object[] args)
	{
		try
		{
			LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType(type).GetMethod(step).Invoke(null, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	public void Dispose()
	{
		Invoke(nameof(Play), nameof(Play.Reset));
		try { Directory.Delete(device_dir, true); } catch (IOException) { }
	}
}

/// <summary>What a player does and sees on a started game: frames, taps, the scenes on screen.</summary>
public static class Play
{
	public static void OnDevice(string device_dir)
	{
		Application.SetPersistentDataPath(device_dir);
	}

	/// <summary>The start as the start program plays it, up to the HUD: the welcome window closed.</summary>
	public static void StartToMainScreen()
	{
		StartProgram.BuildScene();
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 1200, "main screen");
		SOLRADORScene welcome = OnScreen("maskot_window").FirstOrDefault();
		if (welcome != null)
			Tap(welcome.GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("maskot_window").Any(), 120, "HUD");
	}

	public static void Reset()
	{
		EngineLoop.Reset();
	}

	public static void FramesUntil(Func<bool> done, int max, string what)
	{
		for (int i = 0; i < max && !done(); i += 5)
			StartProgram.Frames(5);
		Assert.True(done(), what + ": not reached in " + max + " frames; on screen: " + StartProgram.Screenshot().Split('\n')[0]);
	}

	/// <summary>The GUI scenes on screen by name, as the screen listing finds them.</summary>
	public static IEnumerable<SOLRADORScene> OnScreen(string name)
	{
		var on_screen = (List<SOLRADORScene>)typeof(SOLRADOREngine)
			.GetField("scenes_on_screen", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return on_screen.Where(s => s.scene_name == name).ToList();
	}

	/// <summary>A scene shown and still.</summary>
	public static SOLRADORScene Shown(string name)
	{
		FramesUntil(() => OnScreen(name).Any(s => !s.is_animating_window), 150, name);
		return OnScreen(name).First(s => !s.is_animating_window);
	}

	public static Vector2 ScreenPoint(SOLRADORElement e)
	{
		return ScreenPoint(e.spr);
	}

	public static Vector2 ScreenPoint(exSprite spr)
	{
		Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << spr.gameObject.layer)) != 0).OrderByDescending(c => c.depth).First();
		return cam.WorldToScreenPoint(spr.GetVisibleWorldRect().center);
	}

	public static bool OnScreen(SOLRADORElement e)
	{
		Vector2 p = ScreenPoint(e);
		return p.x > 0 && p.y > 0 && p.x < Screen.width && p.y < Screen.height;
	}

	/// <summary>The screen centre of the first item of the screen listing that starts with what.</summary>
	public static Vector2 ListedCentre(string what)
	{
		string line = StartProgram.Screenshot().Split('\n').First(l => l.StartsWith(what));
		int[] r = line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1).Split(' ').Select(int.Parse).ToArray();
		return new Vector2(r[0] + r[2] / 2, r[1] + r[3] / 2);
	}

	/// <summary>A player's tap at the screen centre of a GUI element.</summary>
	public static void Tap(SOLRADORElement e)
	{
		Assert.True(e.visible, e.name + " is hidden");
		TapAt(ScreenPoint(e));
	}

	/// <summary>A tap at a screen point (origin bottom left).</summary>
	public static void TapAt(Vector2 p)
	{
		StartProgram.Run(string.Format("tap {0:0} {1:0}", p.x, p.y));
	}

	/// <summary>A tap on a building on the map, on its upper part (its lower part may lie behind what stands before it).</summary>
	public static void TapBuilding(CityObject co)
	{
		Rect r = co.GetBoundingRect();
		TapAt(Camera.main.WorldToScreenPoint(new Vector3(r.center.x, r.y + r.height * 0.8f, 0)));
	}

	/// <summary>Waits, in real time, for a dialog's slide-in or slide-out to end.</summary>
	public static void WaitForAnimation(SOLRADORScene scene)
	{
		FramesUntil(() => !scene.is_animating_window, 120, scene.scene_name + " animation");
	}

	/// <summary>What the process's one server keeps (its state.json), to be changed under its lock.</summary>
	public static object ServerState()
	{
		object server = typeof(Server.Program).GetField("api", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return server.GetType().GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server);
	}

	/// <summary>
	/// The process's one server forgets the Facebook links that other tests made, so that a test's
	/// Facebook test user logs in as on an app where it never linked a player.
	/// </summary>
	public static void ServerForgetsFacebookLinks()
	{
		object state = ServerState();
		lock (state)
		{
			var links = (Dictionary<string, string>)state.GetType().GetField("Links").GetValue(state);
			foreach (string key in links.Keys.Where(k => !k.StartsWith(CloudStorage.TYPES_STR[CloudStorage.TYPE_ID] + ":")).ToList())
				links.Remove(key);
		}
	}

	/// <summary>Closes those of the dialogs that are on screen, each once its animation is over.</summary>
	public static void CloseDialogs(params BigDialog[] dialogs)
	{
		foreach (BigDialog d in dialogs)
		{
			SOLRADORScene scene = d != null ? d.scene : null;
			if (scene == null || !OnScreen(scene.scene_name).Contains(scene))
				continue;
			WaitForAnimation(scene);
			d.Close();
			WaitForAnimation(scene);
		}
	}

	public static string Text(SOLRADORScene scene, string element)
	{
		return scene.GetElementByName(element).txt.text;
	}

	/// <summary>The part of a text element that is drawn (its world rectangle within its clip).</summary>
	public static Rect TextDrawn(SOLRADORScene scene, string text)
	{
		return scene.GetElementByName(text).go.GetComponent<exSpriteFont>().GetVisibleWorldRect();
	}

	/// <summary>Whether a text element is drawn within a sprite element (a button's label on its button).</summary>
	public static bool LiesOn(SOLRADORScene scene, string text, string sprite)
	{
		Rect t = TextDrawn(scene, text), s = scene.GetElementByName(sprite).spr.GetVisibleWorldRect();
		return t.xMin >= s.xMin && t.xMax <= s.xMax && t.yMin >= s.yMin && t.yMax <= s.yMax;
	}

	/// <summary>
	/// Whether each drawn sprite and text of a scene (a window, or a row of the given window) lies
	/// within the window's panel ("back"), and the panel on the screen.
	/// </summary>
	public static bool WithinPanel(SOLRADORScene scene, SOLRADORScene window = null)
	{
		exSprite back = (window ?? scene).GetElementByName("back").spr;
		Rect p = back.GetVisibleWorldRect();
		Vector2 size = new Vector2(p.width, p.height), lo = ScreenPoint(back) - size / 2, hi = lo + size;
		bool Inside(Rect r) => r.width <= 0 || (r.xMin >= p.xMin && r.xMax <= p.xMax && r.yMin >= p.yMin && r.yMax <= p.yMax);
		return lo.x >= 0 && lo.y >= 0 && hi.x <= Screen.width && hi.y <= Screen.height && scene.elements.All(e => e.go == null || !e.go.activeInHierarchy
			|| e.go.GetComponents<exPlane>().All(d => !d.isShown || (d is exSprite s && (s.atlas == null || s.color.a <= 0)) || Inside(d.GetVisibleWorldRect())));
	}

	/// <summary>Whether a text element is drawn just right of a shown sprite element, level with it (a count beside its icon).</summary>
	public static bool Beside(SOLRADORScene scene, string text, string sprite)
	{
		exSprite icon = scene.GetElementByName(sprite).spr;
		Rect t = TextDrawn(scene, text), s = icon.GetVisibleWorldRect();
		return icon.isShown && t.xMin >= s.xMax && t.xMin <= s.xMax + 20 && t.center.y >= s.yMin && t.center.y <= s.yMax;
	}

	/// <summary>Where an element is drawn: a text's letters, a sprite's picture.</summary>
	public static Rect Drawn(SOLRADORScene scene, string element)
	{
		SOLRADORElement e = scene.GetElementByName(element);
		return e.is_text_field ? TextDrawn(scene, element) : e.spr.GetVisibleWorldRect();
	}

	/// <summary>Whether the rectangles leave a gap of at least a pixel between each two.</summary>
	public static bool Apart(params Rect[] parts)
	{
		return Enumerable.Range(0, parts.Length).All(i => parts.Skip(i + 1).All(b => parts[i].xMax + 1 <= b.xMin || b.xMax + 1 <= parts[i].xMin || parts[i].yMax + 1 <= b.yMin || b.yMax + 1 <= parts[i].yMin));
	}
}
