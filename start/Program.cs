// The start program: the host's part that Unity plays for the game. It builds the objects the
// game's scene holds (cameras, squares, prefabs, the object with MainGame and its inspector
// fields), then runs frames on the engine stand-in and feeds it the commands of a file or of
// stdin, one a line:
//   frames N | tap X Y | drag X1 Y1 X2 Y2 | key NAME | type TEXT | pause | resume | quit | screen
// Screen coordinates are pixels with the origin at the bottom left, as `screen` prints them.
// It also starts the server stand-in (stubs/Server) on 127.0.0.1 and points HTTP_PROXY at it, so
// the game's fixed server hosts reach it; GAME_SERVER=off leaves the server out. GAME_DATA_DIR
// is the device's storage folder (the save) and the server's data folder lives beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class StartProgram
{
	public const int SCREEN_W = 1024;
	public const int SCREEN_H = 768;

	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(data))
			data = Path.Combine(Path.GetTempPath(), "game-device");
		Application.SetPersistentDataPath(Path.Combine(data, "device"));
		// Facebook's logins and app requests are kept with the server's data; GAME_LAUNCH_URI is the
		// link the app is opened with (a deep link).
		Facebook.FB.SetDataFolder(Path.Combine(data, "server"));
		AndroidJavaObject.LaunchUri = Environment.GetEnvironmentVariable("GAME_LAUNCH_URI") ?? "";
		if (Environment.GetEnvironmentVariable("GAME_SERVER") != "off")
			StartServer(Path.Combine(data, "server"));
		BuildScene();
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!Run(line))
				break;
		}
		if (!EngineLoop.QuitRequested)
			EngineLoop.Quit();
		return 0;
	}

	static void StartServer(string dir)
	{
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var thread = new System.Threading.Thread(() => Server.Program.Main(new[] { "--port", port.ToString(), "--data", dir }));
		thread.IsBackground = true;
		thread.Start();
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
		System.Threading.Thread.Sleep(200);
	}

	static GameObject Camera(string name, int layer_mask, float depth)
	{
		var go = new GameObject(name);
		var cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = SCREEN_H / 2f;
		cam.cullingMask = layer_mask;
		cam.depth = depth;
		go.transform.position = new Vector3(0, 0, -100);
		return go;
	}

	static GameObject Square(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Particles/Additive"));
		return go;
	}

	static GJSprite SpritePrefab(string name, bool tk2d)
	{
		var go = new GameObject(name);
		// A GUI sprite holds a picture of its own beside its ex2D sprite (a building's shop icon),
		// on the GUI camera's layer.
		var child = new GameObject(name + " picture");
		child.AddComponent<tk2dSprite>();
		child.transform.parent = go.transform;
		if (!tk2d)
		{
			go.AddComponent<exSprite>();
			child.layer = 10;
		}
		go.transform.position = new Vector3(-99999, -99999, 0);
		return go.AddComponent<GJSprite>();
	}

	static WaitingCircle Circle(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<exSprite>();
		return go.AddComponent<WaitingCircle>();
	}

	/// <summary>
	/// What the game's scene holds before MainGame starts.
	/// </summary>
	public static MainGame BuildScene()
	{
		Screen.SetSize(SCREEN_W, SCREEN_H);
		Camera("Movable Items Camera", ~(1 << 10), 0).tag = "MainCamera";
		Camera("GUI Camera", (1 << 10) | (1 << 9), 10);
		Camera("GUI Particles Camera (no retina scale)", 1 << 8, 11).layer = 8;
		Camera("Weather Camera", 1 << 12, 5);
		Square("Black Plane Build Dimmer");

		var main = new GameObject("Main Game");
		main.SetActive(false);
		var game = main.AddComponent<MainGame>();
		game.gui_camera = GameObject.Find("GUI Particles Camera (no retina scale)").GetComponent<Camera>();
		game.black_square = Square("Black Square");
		game.black_square2 = Square("Black Square 2");
		game.white_square = Square("White Square");
		game.cinematic_top = new GameObject("Cinematic Top").AddComponent<exSprite>();
		game.cinematic_bot = new GameObject("Cinematic Bottom").AddComponent<exSprite>();
		game.ex2d_sprite_prefab = SpritePrefab("ex2D Sprite Prefab", false);
		game.tk2d_sprite_prefab = SpritePrefab("tk2D Sprite Prefab", true);
		game.waiting_circle = Circle("Waiting Circle");
		game.waiting_circle_2 = Circle("Waiting Circle 2");
		game.grid_cell_prefab = new GameObject("Grid Cell");
		game.grid_cell_prefab.AddComponent<exSprite>();
		game.grid_cell_prefab.transform.position = new Vector3(-99999, -99999, 0);
		game.black_hole = new GameObject("Black Hole").AddComponent<BlackHole>();
		game.bin_cfg = new BinarySplitConfig();
		main.SetActive(true);
		return game;
	}

	static System.Diagnostics.Stopwatch clock;
	static float clock_start, clock_last;

	/// <summary>
	/// Runs frames at the engine's pace (a frame's step of wall-clock time each), as a device does:
	/// some of the game's animations read the real clock.
	/// </summary>
	public static void Frames(int n)
	{
		// The engine's clock starts again after a reset (a test's new start).
		if (clock == null || Time.realtimeSinceStartup < clock_last)
		{
			clock = System.Diagnostics.Stopwatch.StartNew();
			clock_start = Time.realtimeSinceStartup;
		}
		for (int i = 0; i < n && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.RunFrame();
			clock_last = Time.realtimeSinceStartup;
			int ahead = (int)((clock_last - clock_start - clock.Elapsed.TotalSeconds) * 1000);
			if (ahead > 0)
				System.Threading.Thread.Sleep(ahead);
		}
	}

	public static bool Run(string line)
	{
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return true;
		Console.WriteLine("> " + line.Trim());
		switch (a[0])
		{
			case "frames":
				Frames(int.Parse(a[1]));
				break;
			case "tap":
				Input.BeginTouch(0, new Vector2(float.Parse(a[1]), float.Parse(a[2])));
				Frames(1);
				Input.EndTouch(0);
				Frames(2);
				break;
			case "drag":
			{
				var from = new Vector2(float.Parse(a[1]), float.Parse(a[2]));
				var to = new Vector2(float.Parse(a[3]), float.Parse(a[4]));
				Input.BeginTouch(0, from);
				Frames(1);
				for (int i = 1; i <= 10; i++)
				{
					Input.MoveTouch(0, Vector2.Lerp(from, to, i / 10f));
					Frames(1);
				}
				Input.EndTouch(0);
				Frames(2);
				break;
			}
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				Frames(2);
				break;
			case "type":
				TouchScreenKeyboard.Type(line.Trim().Substring(4).Trim());
				Frames(2);
				break;
			// As Android sends them: the focus goes before the pause, and comes back after it.
			case "pause":
				EngineLoop.Focus(false);
				EngineLoop.Pause(true);
				break;
			case "resume":
				EngineLoop.Pause(false);
				EngineLoop.Focus(true);
				Frames(1);
				break;
			case "quit":
				EngineLoop.Quit();
				return false;
			case "screen":
				Console.Write(Screenshot());
				break;
			default:
				Console.WriteLine("unknown command: " + a[0]);
				break;
		}
		return !EngineLoop.QuitRequested;
	}

	static Camera CameraFor(GameObject go)
	{
		return UnityEngine.Camera.allCameras.Where(c => (c.cullingMask & (1 << go.layer)) != 0)
			.OrderByDescending(c => c.depth).FirstOrDefault();
	}

	// The screen rectangle of a world rectangle, or null when none of it is on screen.
	static string ScreenRect(Camera cam, Rect world)
	{
		Vector3 a = cam.WorldToScreenPoint(new Vector3(world.xMin, world.yMin, 0));
		Vector3 b = cam.WorldToScreenPoint(new Vector3(world.xMax, world.yMax, 0));
		float x = Mathf.Min(a.x, b.x), y = Mathf.Min(a.y, b.y), w = Mathf.Abs(b.x - a.x), h = Mathf.Abs(b.y - a.y);
		if (w <= 0 || h <= 0 || x >= Screen.width || y >= Screen.height || x + w <= 0 || y + h <= 0)
			return null;
		return string.Format("[{0:0} {1:0} {2:0} {3:0}]", x, y, w, h);
	}

	// A textured mesh (the game's full-screen pictures: logos, loading screen, mascots). A prefab's
	// mesh with no vertices is the engine's built-in plane: 10 x 10 units in X-Z around the centre.
	static Rect MeshWorldRect(GameObject go)
	{
		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] v = mesh != null && mesh.vertexCount > 0 ? mesh.vertices
			: new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, 5) };
		float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
		foreach (Vector3 p in v)
		{
			Vector3 w = go.transform.TransformPoint(p);
			x0 = Mathf.Min(x0, w.x); y0 = Mathf.Min(y0, w.y); x1 = Mathf.Max(x1, w.x); y1 = Mathf.Max(y1, w.y);
		}
		return Rect.MinMaxRect(x0, y0, x1, y1);
	}

	/// <summary>
	/// The renderer's stand-in: the GUI scenes on screen by name, then each shown sprite, text and
	/// picture that lies on screen, with its screen rectangle [x y w h] (origin bottom left), and
	/// each playing particle system, with its screen point [x y], front-most first.
	/// </summary>
	public static string Screenshot()
	{
		var sb = new System.Text.StringBuilder();
		var on_screen = typeof(SOLRADOREngine).GetField("scenes_on_screen", BindingFlags.Static | BindingFlags.NonPublic)
			.GetValue(null) as List<SOLRADORScene>;
		sb.AppendLine("scenes: " + string.Join(", ", on_screen.Select(s => s.scene_name)));
		var items = new List<KeyValuePair<double, string>>();
		void Add(GameObject go, Camera cam, string what, Rect world)
		{
			string r = ScreenRect(cam, world);
			if (r != null)
				items.Add(new KeyValuePair<double, string>(go.transform.position.z - cam.depth * 10000.0, what + " " + r + " (" + go.name + ")"));
		}
		foreach (GameObject go in EngineLoop.AllObjects)
		{
			if (!go.activeInHierarchy)
				continue;
			Camera cam = CameraFor(go);
			if (cam == null)
				continue;
			bool drawn = false;
			foreach (exPlane p in go.GetComponents<exPlane>())
			{
				drawn = true;
				if (!p.isShown)
					continue;
				string what = p is exSpriteFont f ? "text \"" + f.text + "\"" : p is exSprite s ? "sprite " + s.spriteName : null;
				if (what == null || (p is exSprite sp && (sp.atlas == null || sp.color.a <= 0)))
					continue;
				Add(go, cam, what, p.GetVisibleWorldRect());
			}
			foreach (tk2dBaseSprite t in go.GetComponents<tk2dBaseSprite>())
			{
				drawn = true;
				Renderer ren = t.GetComponent<Renderer>();
				if (!t.enabled || (ren != null && !ren.enabled) || t.Collection == null)
					continue;
				Add(go, cam, "map " + t.spriteName, t.GetWorldRect());
			}
			foreach (ParticleSystem ps in go.GetComponents<ParticleSystem>())
			{
				Vector3 p = cam.WorldToScreenPoint(go.transform.position);
				if (ps.isPlaying && p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height)
					items.Add(new KeyValuePair<double, string>(go.transform.position.z - cam.depth * 10000.0, string.Format("particles [{0:0} {1:0}] ({2})", p.x, p.y, go.name)));
			}
			MeshRenderer mr = drawn ? null : go.GetComponent<MeshRenderer>();
			if (mr != null && mr.enabled && go.GetComponent<MeshFilter>() != null && mr.sharedMaterial != null
				&& mr.sharedMaterial.mainTexture != null && mr.sharedMaterial.GetColor("_TintColor").a > 0)
			{
				Texture tex = mr.sharedMaterial.mainTexture;
				Add(go, cam, "picture " + (tex.name != "" ? tex.name : tex.width + "x" + tex.height), MeshWorldRect(go));
			}
		}
		foreach (var i in items.OrderBy(i => i.Key))
			sb.AppendLine(i.Value);
		return sb.ToString();
	}
}
