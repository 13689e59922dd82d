/*
 * A drop item spawns a sprite, bounces it outward along a randomized arc for a fixed number of
 * frames, and, once collected, moves it to the static camera layer. There it eases toward a target
 * point, then grows, fades and asks the engine to remove it. Init creates and registers the
 * sprite, and setting drop_object_type picks its image. Update advances whichever phase flag is
 * set, checking scaling, then flying, then dropping. SetCameras must run before Collect, because
 * Collect converts coordinates through both static cameras.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoDropObject : GJIsoGameObject {
	[System.NonSerialized] public GameObject go;
	[System.NonSerialized] public exSprite spr;

	// Drop object type
	[SerializeField] protected int				_drop_object_type;
	[System.NonSerialized] protected bool		_is_flying;
	[System.NonSerialized] protected bool		_is_dropping;
	[System.NonSerialized] protected bool		_is_scaling;
	[System.NonSerialized] protected float		dx;
	[System.NonSerialized] protected float 		dy;
	[System.NonSerialized] protected float		start_x, start_y;
	[System.NonSerialized] protected GJIsoDropObjectTypeDescription	data;
	[System.NonSerialized] protected int		timer;
	[System.NonSerialized] protected int		drop_sign;
	[System.NonSerialized] protected float		drop_angle;
	[System.NonSerialized] public	float		target_dx;
	[System.NonSerialized] public	float		target_dy;
	[System.NonSerialized] protected bool		is_dead;
	[System.NonSerialized] protected static Camera 	moving_camera;	// moving layer camera
	[System.NonSerialized] protected static Camera	static_camera;	// static layer camera
	
	[System.NonSerialized] float _target_x, _target_y, _start_x, _start_y;

	
	[System.NonSerialized] public static int	spr_width;
	/// <summary>
	/// Shared by all instances, so each new drop's angle differs from the previous drop's angle by
	/// at least one radian.
	/// </summary>
	[System.NonSerialized] static float 		prev_angle;
	
	// ------------------------------
	[System.NonSerialized] private static int FLY_FRAMES = 22;
	[System.NonSerialized] private static float DROP_TIME = 50;
	[System.NonSerialized] private static float FLY_TIME = 0.65f;
	[System.NonSerialized] private static float SCALING_TIME = 0.35f;
	// ------------------------------
	
	// ------------------------------
	float fly_start_time;
	// ------------------------------
	
	public GJIsoDropObject() {
		// Init runs first so that spr exists before its renderer is hidden; it stays hidden until
		// drop_object_type is set to a nonzero value.
		Init ();
		is_dead = false;
		spr.GetComponent<Renderer>().enabled = false;
	}
	
	public GJIsoDropObject(int type) {
		Init ();
		this.drop_object_type = type;
	}
	
	public static void SetCameras(	Camera	moving_camera,
	                                Camera	static_camera) {
		GJIsoDropObject.moving_camera = moving_camera;
		GJIsoDropObject.static_camera = static_camera;
	}
	
	protected override string spr_name_suffix {
		get 
		{
			return string.Empty;
		}
	}
	
	public 
	override void Init ()
	{
		// The integer Random.Range gives 0..999, so z lies between 1.0 and 1.0999; for example,
		// 437 gives z = 1.0437.
		go = (GameObject) Instantiate(
			GJIsoEngine.dropitem_prefab,
			new Vector3(0, 0, 1.0f + UnityEngine.Random.Range(0, 1000) / 10000.0f),
			Quaternion.Euler(Vector3.zero)
		);
		spr = go.GetComponent("exSprite") as exSprite;
		spr_width = (int) spr.width;
		
		// ------------------------------		
		GJIsoEngine.OnDropItemAddedOnScreen(this);	
		GJIsoEngine.stats_objects ++;	
		_is_dropping = true;
		// The integer range yields -10..9, and Mathf.Sign(0) is 1, so -1 and +1 each come from ten
		// of the twenty values.
		drop_sign = (int) Mathf.Sign(UnityEngine.Random.Range(-10, 10));
		
		// Rejection sampling within about ±1.047 radians always ends, since that span exceeds one
		// radian on at least one side of any previous angle; for example, after 0.9 the new angle
		// must be at most -0.1.
		while (true) {
			drop_angle = UnityEngine.Random.Range((float) (-Mathf.PI / 3.0f), (float) (Mathf.PI / 3.0f));
			
			if (Mathf.Abs(drop_angle - prev_angle) >= 1.0f) break;
		}
		
		prev_angle = drop_angle;
		
		timer = 0;
		
		
	}
	
	protected override
	string GetSpriteName()
	{
		return GJIsoEngine.GetDropObjectTypeDescriptionByID(_drop_object_type).spr_name + string.Empty;
	}
	
	protected override int drop_object_type {
		get {
			return _drop_object_type;
		}
		set {
			_drop_object_type = value;
			
			string sprite_name = null;
			
			// Type 0 means no sprite: the renderer is switched off and no image is looked up.
			if (_drop_object_type != 0) {
				
				spr.GetComponent<Renderer>().enabled = true;
				// If the lookup throws, the error is logged and sprite_name stays null when it is
				// passed to SetSprite.
				try {
					sprite_name = GetSpriteName();
				} catch (System.Exception e) {
					Debug.LogError("Set drop_object_type = " + value + " error!\n" + e);
				}	
				
				SOLRADOREngine.atlas_dict.SetSprite(spr, sprite_name);
				spr_width = (int) spr.width;
				
				if (!MainGame.prefs.retina_drop)
				    spr.scale = Vector2.one * GlobalPrefs.retina_factor;
				
			} else {
				spr.GetComponent<Renderer>().enabled = false;
			}

		}
	}
	
	public override Rect GetBoundingRect () {
		
		float factor = GJIsoEngine.GetZoomFactor();
		
		// Origin y sits one sprite height below the transform, and the size includes both the zoom
		// factor and the sprite's own scale.
		return new Rect(
			spr.transform.position.x * factor,
			(spr.transform.position.y - spr.height) * factor,
			spr.width * factor * spr.scale.x,
			spr.height * factor * spr.scale.y
		);
	}
	
	public 
	override 
	void MoveSprite (float x, float y) {		
		// x and y are written separately while z keeps the depth chosen in Init.
		Vector3 position = spr.transform.position;
		position.x = x;
		spr.transform.position = position;
		
		position = spr.transform.position;
		position.y = y;
		spr.transform.position = position;
	}
	
	public override
	void OnClick()
	{
		_is_clicked = true;
	}
	
	public static Vector2 ConvertDropObjectCoordsToScreen(Vector2 p) {
		
		// A world point seen by the moving camera becomes screen pixels, then a world point under
		// the static camera.
		Vector2 screen_point = moving_camera.WorldToScreenPoint(new Vector3(p.x, p.y, 0));
		screen_point = static_camera.ScreenToWorldPoint(new Vector3(screen_point.x, screen_point.y, 0));
		
		return screen_point;
	}
	
	public override
	void Collect()
	{		
		Vector2 a = ConvertDropObjectCoordsToScreen(spr.transform.position);
		
		go.layer = GJIsoEngine.LAYER_STATIC_ITEMS;
		
		spr.transform.position = a;
		_x = a.x;
		_y = a.y;
		
		// The target is captured once, so later changes to the target do not bend the flight path.
		_target_x = target_x;
		_target_y = target_y;
		
		fly_start_time = GJCommon.ticks_in_seconds;

		_is_flying = true;
		_is_dropping = false;
		
		dx = -(x - target_x * 1.0f) / FLY_FRAMES;
		dy = -(y - target_y * 1.0f) / FLY_FRAMES;
		
		_start_x = x;
		_start_y = y;
	}
	
	// ---------------------------
	
	protected override float target_x { get { return data.target.x * SOLRADOREngine.multiplier - spr.width / 2.0f; } }
	protected override float target_y { get { return data.target.y * SOLRADOREngine.multiplier + spr.height / 2.0f; } }
	
	public 
	override 
	void Update () {
		// ------------------
		// FLYING OBJECT
		// ------------------
		if (_is_scaling) {
			// Growth lasts SCALING_TIME seconds; s eases from 1.0 to 1.5, and alpha = 3 - 2s fades
			// from 1 to 0.
			float t = (GJCommon.ticks_in_seconds - fly_start_time) / SCALING_TIME;
			
			if (t >= 1) {
				spr.scale = Vector2.one;
				GJIsoEngine.RemoveDropObject(this);
			} else {
				float s = GJTween.GetEasedParameter(2, 2.0f, 1.0f, 1.5f, t);
				spr.scale = new Vector2(s, s);
				float alpha = 3.0f - s * 2;
				Color new_color = spr.color;
				new_color.a = alpha;
				spr.color = new_color;
				
				// This offset keeps the sprite centred while it grows; with width 40 and s = 1.5,
				// x shifts 10 units left.
				MoveTo(_target_x - spr.width * (s - 1)/2.0f, _target_y + spr.height * (s - 1)/2.0f);
			}
		} else
		if (_is_flying) {
			
			// At t >= 1 the final position is still drawn, then the clock restarts for the scaling
			// phase.
			float t = (GJCommon.ticks_in_seconds - fly_start_time) / FLY_TIME;
			
			float tx = GJTween.GetEasedParameter(2, 1.11f, _start_x, _target_x, t);
			float ty = GJTween.GetEasedParameter(2, 1.11f, _start_y, _target_y, t);
			
			MoveTo(tx, ty);
			
			if (t >= 1) {
				_is_flying = false;
				is_dead = true;
				_is_scaling = true;
				fly_start_time = GJCommon.ticks_in_seconds;
			}
		}
		
		// ------------------
		// DROPPING OBJECT
		// ------------------
		else if (_is_dropping) {
			// The first frame of the drop records the origin that every offset is added to.
			if (timer == 0) {
				start_x = x;
				start_y = y;
			}
			
			timer ++;
			
			// Drop progress is counted in frames, not seconds, so t advances by 0.02 each Update.
			float t = (float) timer / (float) DROP_TIME;
			Vector2 p = GJTween.GetBounceBall(t) * GlobalPrefs.retina_factor;
			float rx = p.x * (float) drop_sign * 100;
			float ry = p.y * 50;
			float fall = Mathf.Sin(drop_angle) * t * rx * 0.7f;
			
			MoveTo(start_x + rx, start_y + ry + fall);
			RoundCoordinates();
			
			// The drop stops when timer reaches 51, after a last frame at t = 1.02.
			if (timer > DROP_TIME) {
				_is_dropping = false;
				OnDropStopped();
			}
		}
	}
	
	protected 
	override 
	void OnDropStopped () {
	}
	
	public override
	bool is_flying {
		get
		{ 
			// This is true only during the flight toward the target, not during the final scaling.
			return _is_flying;
		}
	}
}
