using UnityEngine;

/// <summary>
/// Input of the iso map on top of GJMouseInput: a drag that did not start on the GUI scrolls the
/// map (the moving cameras), a pinch or the zoom buttons zoom it, and a tap that no GUI element
/// took goes to the map (GJIsoEngine.OnMouseClick, which finds the object under it). The camera
/// stays within the map's bounds (InitMaxCoord). The game's subclass (MouseInput) adds placing of
/// buildings and roads through OnMapMouseDown / OnMapDrag / OnMapClick.
/// </summary>
public class GJIsoMouseInput : GJMouseInput
{
	private static GJIsoMouseInput _me;

	/// <summary>
	/// The map input: the one in the scene, else the game's MouseInput put on the main game
	/// object on first use (its listeners are taken before Init runs).
	/// </summary>
	public static GJIsoMouseInput me
	{
		get
		{
			if (_me == null)
				_me = MainGame.me.gameObject.AddComponent<MouseInput>();
			return _me;
		}
	}

	/// <summary>
	/// Input is ignored until the map is ready.
	/// </summary>
	public static bool is_enabled = true;
	public static bool was_2_touch_ever;
	public static bool map_clicks_enabled = true;
	/// <summary>
	/// When not -1, only taps whose front object has this id reach the map (tutorial).
	/// </summary>
	public static int map_clicks_only_by_id = -1;

	public static float ZOOM_STEP = 1.25f;
	public static float AUTO_MOVE_TIME = 0.5f;

	// Camera bounds in iso screen coordinates (y down), as PlayerMap gives them.
	protected static bool has_bounds;
	protected static float bound_min_x, bound_max_x, bound_min_y, bound_max_y;

	protected float pinch_start_zoom = 1;

	public virtual void Awake()
	{
		_me = this;
	}

	/// <summary>
	/// Called once the map is built: input is enabled.
	/// </summary>
	public static void Init()
	{
		// Reading me makes sure the map input exists.
		GJIsoMouseInput m = me;
		is_enabled = true;
		ClampCamera();
	}

	public static void InitMaxCoord(float min_x, float max_x, float min_y, float max_y)
	{
		has_bounds = true;
		bound_min_x = min_x;
		bound_max_x = max_x;
		bound_min_y = min_y;
		bound_max_y = max_y;
	}

	public override void Update()
	{
		if (Input.touchCount >= 2)
			was_2_touch_ever = true;
		if (!is_enabled)
			return;
		base.Update();
	}

	// ---- coordinates ----

	/// <summary>
	/// World units per screen pixel.
	/// </summary>
	protected static float WorldPerPixel()
	{
		return GJIsoEngine.GetZoomFactor() / MainGame.prefs.cam_size_divider;
	}

	/// <summary>
	/// The map cell under a screen point given in pixels.
	/// </summary>
	public static Vector2 GetIsoCoordAtPixel(float px, float py)
	{
		Vector3 c = Camera.main.transform.position;
		float k = WorldPerPixel();
		float wx = c.x + (px - Screen.width / 2f) * k;
		float wy = c.y + (py - Screen.height / 2f) * k;
		return GJIsoEngine.GetMe().ConvertToIsoCoords(wx, -wy);
	}

	/// <summary>
	/// The map cell at the centre of the screen.
	/// </summary>
	public static Vector2 GetIsoCoordCenter()
	{
		Vector3 c = Camera.main.transform.position;
		return GJIsoEngine.GetMe().ConvertToIsoCoords(c.x, -c.y);
	}

	// ---- camera ----

	/// <summary>
	/// Moves the map cameras by (dx, dy) world units, within the bounds, and tells the map what
	/// moved on the screen.
	/// </summary>
	public static void MoveCamera(float dx, float dy)
	{
		Vector3 before = Camera.main.transform.position;
		GJScreenCore.MoveCameras(dx, dy);
		ClampCamera();
		Vector3 after = Camera.main.transform.position;
		float zoom = GJIsoEngine.GetZoomFactor();
		if (after.x != before.x || after.y != before.y)
			GJIsoEngine.OnChangedCameraOffset(-(after.x - before.x) / zoom, -(after.y - before.y) / zoom);
	}

	protected static void ClampCamera()
	{
		if (!has_bounds || Camera.main == null)
			return;
		Vector3 p = Camera.main.transform.position;
		float x = Mathf.Clamp(p.x, bound_min_x, Mathf.Max(bound_min_x, bound_max_x));
		float y = Mathf.Clamp(p.y, -bound_max_y, Mathf.Max(-bound_max_y, -bound_min_y));
		if (x != p.x || y != p.y)
			GJScreenCore.MoveCameras(x - p.x, y - p.y);
	}

	/// <summary>
	/// Scrolls the map so that the world point (x, y) comes to the screen centre over
	/// AUTO_MOVE_TIME seconds, then calls on_done (may be null).
	/// </summary>
	public static void CameraAutoMove(int x, int y, Boo.Lang.ICallable on_done)
	{
		Vector3 start = Camera.main.transform.position;
		Vector2 from = new Vector2(start.x, start.y);
		Vector2 to = new Vector2(x, y);
		GJGameEngine.GetMe().AddTimer(AUTO_MOVE_TIME, delegate(float t)
		{
			Vector2 target = Vector2.Lerp(from, to, GJTween.GetEasedParameter(2, 2, 0, 1, Mathf.Min(1, t)));
			Vector3 cur = Camera.main.transform.position;
			MoveCamera(target.x - cur.x, target.y - cur.y);
		}, delegate
		{
			if (on_done != null)
				on_done.Call(new object[0]);
		});
	}

	// ---- zoom ----

	protected static void Zoom(float multiplier)
	{
		float applied = GJIsoEngine.MultiplyZoomFactorBy(multiplier);
		if (applied != 1)
		{
			GJIsoEngine.OnChangedCameraZoom(applied);
			ClampCamera();
		}
	}

	public void ZoomIn()
	{
		Zoom(1 / ZOOM_STEP);
	}

	public void ZoomOut()
	{
		Zoom(ZOOM_STEP);
	}

	protected override void OnPinchStarted()
	{
		pinch_start_zoom = GJIsoEngine.GetZoomFactor();
	}

	protected override void OnPinchDistanceChanged(float dist)
	{
		if (dist <= 0 || pinch_start_distance <= 0)
			return;
		// Fingers apart zoom in: the zoom factor is the visible part of the world.
		float wanted = pinch_start_zoom * pinch_start_distance / dist;
		Zoom(GJIsoEngine.CalcZoomFactor(wanted) / GJIsoEngine.GetZoomFactor());
	}

	// ---- presses, drags, taps ----

	protected override bool OnMouseDown(float x, float y)
	{
		bool on_gui = base.OnMouseDown(x, y);
		if (!on_gui)
			OnMapMouseDown(Input.mousePosition.x, Input.mousePosition.y);
		return on_gui;
	}

	protected override void OnMouseOffset(float dx, float dy)
	{
		if (mouse_down_on_gui)
			return;
		if (OnMapDrag(Input.mousePosition.x, Input.mousePosition.y))
			return;
		if (!GJIsoEngine.map_drag_available)
			return;
		float k = WorldPerPixel();
		MoveCamera(-dx * k, -dy * k);
	}

	protected override bool OnMouseClick(float x, float y)
	{
		if (base.OnMouseClick(x, y))
			return true;
		if (waiting_for_tap || mouse_down_on_gui || !map_clicks_enabled || SOLRADOREngine.IsModal())
			return false;
		OnMapClick(x, y);
		return false;
	}

	/// <summary>
	/// A press on the map (pixels).
	/// </summary>
	protected virtual void OnMapMouseDown(float px, float py)
	{
	}

	/// <summary>
	/// A drag on the map (pixels of the pointer); true when it was used, so the map is not
	/// scrolled.
	/// </summary>
	protected virtual bool OnMapDrag(float px, float py)
	{
		return false;
	}

	/// <summary>
	/// A tap on the map (pixels): the object under it is tapped.
	/// </summary>
	protected virtual void OnMapClick(float px, float py)
	{
		GJIsoEngine.OnMouseClick(px, py);
	}
}
