using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The start as the start program plays it (start/Program.cs): its scene, its frames at the
/// device's pace, its taps and its screen listing, against the server stand-in.
/// </summary>
public class StartTests : IDisposable
{
	/// <summary>
	/// A process of its own for one start: the game keeps its state in statics, once a process as
	/// on a device, so the start program, the game and the engine stand-in are loaded afresh here,
	/// apart from the other tests'.
	/// </summary>
	class StartProcess : AssemblyLoadContext
	{
		static readonly string[] Own = { "start", "Game", "UnityEngine", "UnityScriptRuntime", "Plugins", "ex2D" };

		protected override Assembly Load(AssemblyName name)
		{
			return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}

		public StartProcess()
		{
			foreach (string name in Own)
				LoadFromAssemblyName(new AssemblyName(name));
		}

		Type Find(string type)
		{
			return Assemblies.Select(a => a.GetType(type)).First(t => t != null);
		}

		public object Call(string type, string method, params object[] args)
		{
			return Find(type).GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(null, args);
		}

		public object Get(string type, string field)
		{
			return Find(type).GetField(field).GetValue(null);
		}
	}

	readonly string device_dir = Path.Combine(Path.GetTempPath(), "start-tests-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));
	readonly StartProcess app = new StartProcess();

	public StartTests()
	{
		// One server a process: HTTP_PROXY is read once, so the one ServerSyncTests starts is used.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ServerSyncTests).TypeHandle);
		app.Call("UnityEngine.Application", "SetPersistentDataPath", device_dir);
	}

	public void Dispose()
	{
		try { Directory.Delete(device_dir, true); } catch (IOException) { }
	}

	string Screen()
	{
		return (string)app.Call("StartProgram", "Screenshot");
	}

	/// <summary>Frames until done holds (at most max frames); the screen listing then.</summary>
	string FramesUntil(Func<bool> done, int max)
	{
		for (int i = 0; i < max && !done(); i += 10)
			app.Call("StartProgram", "Frames", 10);
		Assert.True(done(), "not reached in " + max + " frames");
		return Screen();
	}

	/// <summary>The centre of the first listed item that starts with what, as tap arguments.</summary>
	static string Centre(string screen, string what)
	{
		string line = screen.Split('\n').First(l => l.StartsWith(what));
		int[] r = line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1)
			.Split(' ').Select(int.Parse).ToArray();
		return (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2);
	}

	[Fact]
	public void FirstStartShowsLogosLoadingAndTheTownThenQuitSavesThePlayer()
	{
		app.Call("StartProgram", "BuildScene");

		app.Call("StartProgram", "Frames", 30);
		Assert.Contains("picture 1024x1024 [0 -128 1024 1024] (DynamicPicture Sprite)", Screen());

		// The loading screen: its picture and the percent done.
		FramesUntil(() => (bool)app.Get("Preloader", "visible") && Regex.IsMatch(Screen(), @"\ntext ""\d+%"" "), 300);

		// The main screen: the sync with the server reached OK, the town with its castle, and the
		// tutorial's welcome window over the HUD.
		string main = FramesUntil(() => (bool)app.Get("MainGame", "game_fully_started")
			&& app.Get("RefFactory", "cur_state").Equals(app.Get("RefFactory", "OK")), 600);
		Assert.StartsWith("scenes: game_scene, maskot_window\n", main);
		Assert.Contains("map castle_1 ", main);
		Assert.Contains("text \"Welcome!\"", main);

		app.Call("StartProgram", "Run", "tap " + Centre(main, "sprite gui_close "));
		string hud = FramesUntil(() => (bool)app.Get("GameGUI", "hud_really_visible") && Screen().StartsWith("scenes: game_scene\n"), 90);
		foreach (string item in new[] { "sprite hud_level [8 704 56 56]", "sprite hud_btn_shop [936 8 80 80]",
			"sprite hud_quest_bar ", "text \"300\" ", "map castle_1 " })
			Assert.Contains(item, hud);

		// Quit saves; the next start loads the save as DoMainLoad does.
		object player = app.Get("MainGame", "player");
		string played = (string)player.GetType().GetMethod("Encode").Invoke(player, null);
		Assert.False((bool)app.Call("StartProgram", "Run", "quit"));
		app.Call("UnityEngine.EngineLoop", "Reset");
		Assert.Equal(played, app.Call("UnityEngine.PlayerPrefs", "GetString", app.Get("Player", "SAVE_KEY")));
		object saved = app.Call("Player", "DeserializeAndLoad", false);
		Assert.Equal(player.GetType().GetField("unique_id").GetValue(player), saved.GetType().GetField("unique_id").GetValue(saved));
	}
}
