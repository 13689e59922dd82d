/*
 * Holds a list of GUI elements and named animations as a ScriptableObject, creates sprite objects
 * for them at a screen offset, and runs two kinds of motion: per-element animations and
 * whole-scene window effects (slide in, slide out, zoom in, zoom out), with an optional dimming
 * square. Name and id lookups go through dictionaries that are built on first use and flagged by
 * cache_created. Update must run each frame. It tints elements for glow and blinking, advances the
 * window effect and drags linked scenes by the same delta, then advances the current animation
 * until its longest element ends. DrawOnScreen creates the objects and OnRemovedFromScreen gives
 * them back. Input enters through OnMouseDown and OnMouseClick, which hit-test elements from last
 * to first and call the listeners set by AddListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ICallable = Boo.Lang.ICallable;

/// <summary>
/// Fields marked NonSerialized hold runtime state that is not saved with the asset.
/// </summary>
[Serializable]
public class SOLRADORScene: ScriptableObject {
	/// <summary>
	/// List order matters in three places. Later elements get smaller z in DrawOnScreen.
	/// Hit-testing starts from the end, so a later element wins where elements overlap. A group
	/// entry names the elements that come before it, as RefreshGroupNames shows.
	/// </summary>
	public List<SOLRADORElement> elements = new List<SOLRADORElement>();
	public List<SOLRADORAnimation> animations = new List<SOLRADORAnimation>();

	/// <summary>
	/// Lookup caches filled by CreateElementsCache. Nothing in this class clears cache_created, so
	/// entries added to the lists afterwards are found only after CreateElementsCache is called
	/// again.
	/// </summary>
	private Dictionary<string, SOLRADORElement> elements_names = new Dictionary<string, SOLRADORElement>();
	private Dictionary<int, SOLRADORElement> elements_ids = new Dictionary<int, SOLRADORElement>();

	private Dictionary<string, SOLRADORAnimation> animations_names = new Dictionary<string, SOLRADORAnimation>();
	private Dictionary<int, SOLRADORAnimation> animations_ids = new Dictionary<int, SOLRADORAnimation>();

	/// <summary>
	/// Not saved, so a freshly loaded scene rebuilds its lookup caches on the first lookup.
	/// </summary>
	[NonSerialized]
	public bool cache_created;

	/// <summary>
	/// Used to build filename; Clone appends "_" to it.
	/// </summary>
	public string scene_name = string.Empty;
	/// <summary>
	/// Base z for every element of the scene, and the sort key used by CompareScenes.
	/// </summary>
	public float scene_z_offset = 0;

	//не сохранять это, и так с летучки ок
	protected long last_time;
	protected float time_elapsed;

	[NonSerialized]
	public static string ASSETS_PATH = "Assets/GJ_GUI_Scenes/Resources";

	protected bool _is_playing;
	public bool has_custom_offset = false;
	[NonSerialized]
	private static float Z_STEP = 0.001f;

	//Не сохранять
	protected float stop_time;
	[NonSerialized]
	protected SOLRADORAnimation cur_animation = null;
	[NonSerialized]
	public static GameObject prefab;

	/// <summary>
	/// A parameterless method given as a listener (AddListener and the like).
	/// </summary>
	public class Listener : ICallable {
		private Action action;
		public Listener(Action action) {
			this.action = action;
		}
		/// <summary>
		/// Ignores the arguments and always returns null, so only the Action's side effects matter.
		/// </summary>
		public object Call(object[] args) {
			action();
			return null;
		}
	}

	[NonSerialized]
	protected bool is_on_screen = false;
	[NonSerialized]
	public int draw_offset_x = 0;
	[NonSerialized]
	public int draw_offset_y = 0;
	[NonSerialized]
	public int draw_offset_z = 0;

	/// <summary>
	/// Until a listener is added, OnMouseDown and OnMouseClick return false without hit-testing.
	/// Starting FX_DISSAPPEAR_TO_BOT or FX_ZOOM_OUT turns it off again.
	/// </summary>
	protected bool listen_for_click = false;
	/// <summary>
	/// End-of-animation callback, cleared just before StopAnimation calls it.
	/// </summary>
	protected ICallable on_anim_end_listener = null;

	//НЕ сохранять это, точно нет
	protected bool _visible = true;
	[NonSerialized]
	public int temp_id = 0;
	private bool _is_moving = false;

	public SOLRADORScene() {
	}

	//Сериализовать это тоже не надо
	[NonSerialized]
	public float coord_dx = 0, coord_dy = 0, coord_zoom = 1;

	[NonSerialized]
	protected int playing_fx = 0;
	[NonSerialized]
	protected float playing_fx_time = 0;
	[NonSerialized]
	protected int playing_fx_timer_start = 0;
	[NonSerialized]
	public static int FX_NONE = 0;
	[NonSerialized]
	public static int FX_APPEAR_FROM_TOP = 1;
	[NonSerialized]
	public static int FX_DISSAPPEAR_TO_BOT = 2;
	[NonSerialized]
	public static int FX_ZOOM_IN = 3;
	[NonSerialized]
	public static int FX_ZOOM_OUT = 4;
	[NonSerialized]
	public static float FINAL_DIM_ALPHA = 0.5f;
	[NonSerialized]
	public static float GLOW_EFFECT_END_COLOR = 0.7f;
	[NonSerialized]
	public static float GLOW_EFFECT_DURATION = 0.12f;
	[NonSerialized]
	public static float UNGLOW_EFFECT_DURATION = 0.1f;
	[NonSerialized]
	public static int MIRROR_H_X_SHIFT = 1;

	[NonSerialized]
	protected int scene_anim_s_x = 0, scene_anim_s_y = 0;
	[NonSerialized]
	protected float scene_anim_s_scale = 1;
	[NonSerialized]
	protected float scene_anim_s_rotation = 0;
	[NonSerialized]
	protected int scene_anim_e_x = 0, scene_anim_e_y = 0;
	[NonSerialized]
	protected float scene_anim_e_scale = 1;
	[NonSerialized]
	protected float scene_anim_e_rotation = 0;
	[NonSerialized]
	protected ICallable scene_anim_listener = null;
	[NonSerialized]
	protected ICallable every_frame_listener = null;


	[NonSerialized]
	protected ICallable scene_on_pos_changed = null;
	[NonSerialized]
	protected int _layer = 0;

	[NonSerialized]
	public int scene_anim_x = 0, scene_anim_y = 0;
	[NonSerialized]
	public float scene_anim_scale = 1;
	[NonSerialized]
	public float scene_anim_rotation = 0;
	[NonSerialized]
	protected int scene_anim_tween=(int)0;
	[NonSerialized]
	protected float scene_anim_tween_param = 2;

	[NonSerialized]
	protected bool is_pressed = false;

	[NonSerialized]
	public SOLRADORCamera camera = null;
	[NonSerialized]
	public bool is_moving_gui = false;

	[NonSerialized]
	public Vector2 last_under_object_shift = Vector2.zero;

	[NonSerialized]
	protected List<SOLRADORScene> linked_scenes = new List<SOLRADORScene>();
	[NonSerialized]
	protected SOLRADORScene linked_to_scene = null;

	[NonSerialized]
	protected GameObject dim_square_go = null;
	[NonSerialized]
	protected exSprite dim_square_spr = null;
	[NonSerialized]
	protected bool dim_square = false;
	[NonSerialized]
	protected bool dim_square_enabled = false;

	[NonSerialized]
	protected float _scale = 1;
	[NonSerialized]
	protected float _alpha = 1;

	[NonSerialized]
	private bool use_reusable = true;

	[NonSerialized]
	private string single_interaction_element = string.Empty;

	[NonSerialized]
	protected ICallable leftover_listener = null;

	//не запускается если -1
	[NonSerialized]
	public float constant_animate_dim_alpha = -1;

	[NonSerialized]
	public static bool global_dim_square = false;

	[NonSerialized]
	public bool interactive = true;

	public virtual void Init () {
	}

	/// <summary>
	/// Gives each element and animation a reference back to this scene. It runs on asset load and
	/// is called again by DrawOnScreen and Clone.
	/// </summary>
	public virtual void OnEnable () {
		foreach (SOLRADORElement e in elements.ToArray ())
		{
			e.SetParentScene(this);
		}
		foreach (SOLRADORAnimation a in animations.ToArray ())
			a.SetParentScene(this);
	}

	/// <summary>
	/// Walks backward, so each non-group element takes the name of the nearest group after it in
	/// the list. For example, [a, b, G1, c, G2, d] gives a and b "G1", c "G2", and d the empty
	/// string.
	/// </summary>
	public virtual void RefreshGroupNames(){
		string prev_group_name = string.Empty;
		for (int i = elements.Count - 1; i >= 0; i--) {
			if (elements[i].is_group)
				prev_group_name = elements[i].name;
			else
				elements[i].cur_group_name = prev_group_name;
		}
	}

	/// <summary>
	/// Init runs before scene_name is set, so an override of Init sees an empty name.
	/// </summary>
	public static SOLRADORScene Create (string name) {
		SOLRADORScene guiscene = CreateInstance(typeof(SOLRADORScene)) as SOLRADORScene;
		guiscene.Init ();
		guiscene.scene_name = name;
		return guiscene;
	}

	/// <summary>
	/// For a scene_name of "menu", this gives "Assets/GJ_GUI_Scenes/Resources/menu.asset".
	/// </summary>
	public virtual string filename {
		get { return ASSETS_PATH + "/" + scene_name + ".asset"; }
	}

	public virtual int elements_num {
		get { return elements.Count; }
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void ChangeTextureOfElement (string element_name, string texture_name) {
		// With atlas_idx at -1, UpdateSpriteForElement looks up the atlas of the element's
		// texture_name and then finds texture_name by name inside it. The new texture must
		// therefore sit in that same atlas, unless overload_atlas is already set.
		SOLRADORElement e = GetElementByName (element_name);
		e.overload_texture = texture_name;
		e.atlas_idx = -1;
		UpdateSpriteForElement (e);
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void ChangeTextureOfElement (string element_name, exAtlas atlas, string texture_name) {
		if (atlas == null) {
			Debug.LogError ("ChangeTextureOfElement error: atlas is null, element_name = " + element_name + ", texture_name = " + texture_name);
			return;
		}
		SOLRADORElement e = GetElementByName (element_name);
		e.overload_texture = texture_name;
		e.overload_atlas = atlas;
		e.atlas_idx = atlas.GetIndexByName(texture_name);
		UpdateSpriteForElement (e);
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void CreateElementsCache () {
		elements_names = new Dictionary<string, SOLRADORElement>();
		elements_ids = new Dictionary<int, SOLRADORElement>();
		animations_names = new Dictionary<string, SOLRADORAnimation>();
		animations_ids = new Dictionary<int, SOLRADORAnimation>();

		foreach (SOLRADORElement e in elements) {
			try {
				elements_names.Add(e.name, e);
			} catch (System.Exception ex) {
				e.name += "_" + UnityEngine.Random.Range(0, 1000000);
				elements_names.Add(e.name, e);
			}
			elements_ids.Add(e.id, e);
		}

		foreach (SOLRADORAnimation a in animations) {
			animations_names.Add(a.name, a);
			animations_ids.Add(a.id, a);
		}
		cache_created = true;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual bool IsElementPresent (string name) {
		if (!cache_created)
			CreateElementsCache();

		return elements_names.ContainsKey(name);
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetElementVisible (string name, bool vis) {
		SOLRADORElement element = GetElementByName (name);
		if (element == null)
			return;
		element.visible = vis;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetTextEnoughColor (string name, GameRes need_res) {
		SOLRADORElement element = GetElementByName(name);
		if (element == null)
			return;
		element.SetTextEnoughColor(need_res);
	}

	//--------------------------------------------------------------------------------------------------

	public virtual SOLRADORElement GetElementByName (string name) {
		if (!cache_created)
			CreateElementsCache();
		
		try {
			return elements_names[name];
		} catch (System.Exception ex) {
			Debug.LogWarning("GUIScene.GetElementByName('" + name + "') - object not found!");
			return null;
		}
	}

	//--------------------------------------------------------------------------------------------------

	public virtual SOLRADORElement GetElementByID (int id) {
		if (!cache_created)
			CreateElementsCache();

		try {
			return elements_ids[id];
		} catch (System.Exception ex) {
			return null;
		}
	}

	public virtual SOLRADORAnimation GetAnimationByID (int id) {
		if (!cache_created)
			CreateElementsCache();

		try {
			return animations_ids[id];
		} catch (System.Exception ex) {
			Debug.LogWarning ("GUIScene.GetAnimationByID(" + id + ") - object not found!");
			return null;
		}
	}

	public virtual SOLRADORAnimation GetAnimationByName (string name) {
		if (!cache_created)
			CreateElementsCache();

		try {
			return animations_names[name];
		} catch (System.Exception ex) {
			Debug.LogWarning ("GUIScene.GetAnimationByName('" + name + "') - object not found!");
			return null;
		}
	}

	public virtual bool is_playing {
		get { return _is_playing; }
	}

	/// <summary>
	/// Replaces any earlier listener. Only one end listener is kept at a time.
	/// </summary>
	public virtual void AddAnimationEndListener (ICallable listener) {
		on_anim_end_listener = listener;
	}

	public virtual void StopAnimation () {
		// Needs cur_animation to be set, so PlayAnimation must have run first. Clearing the flag
		// first makes Update stop advancing the animation.
		_is_playing = false;
		// Stores the final offsets before the end listener runs, so the listener sees the stored
		// state.
		foreach (SOLRADORAnimationElement e in CollectionViews.GetArray<SOLRADORAnimationElement>(cur_animation.objects)) {
			e.element._StoreAnimDiffs();
		}
		if (on_anim_end_listener != null) {
			// The listener is cleared before it is called, so it fires only once for each
			// animation.
			ICallable listener = on_anim_end_listener;
			on_anim_end_listener = null;
			listener.Call (new object[]{});
		}
	}

	//--------------------------------------------------------------------------------------------------

	const float blinking_speed = 6.0f;
	const float blinking_amplitude = 0.45f;

	/// <summary>
	/// Gives a factor between 0.55 and 1.45 (1 ± 0.45). It repeats every 2π/6 ≈ 1.05 seconds of
	/// GJCommon.ticks_in_seconds.
	/// </summary>
	static float GetBlinkingPhase() {
		return Mathf.Cos (GJCommon.ticks_in_seconds * blinking_speed) * blinking_amplitude + 1.0f;
	}

	public virtual void Update () {
		Color c = new Color ();
		//Blinking in game
		if (playing_fx == FX_NONE) {
			int n = elements.Count;
			for (int i = 0; i < n; i++) {
				SOLRADORElement e = elements[i];
				if (e.additional_fx_playing != 0 || is_pressed) {
					// For example, a glow started at 10.00 s with a total time of 0.12 s gives t =
					// 0.5 at 10.06 s.
					float t = (GJCommon.ticks_in_seconds - e.additional_fx_start_time) / e.additional_fx_total_time; //0..1
					int am_tween_type = e.additional_fx_playing;
					if (am_tween_type == SOLRADORElement.AFX_GLOW) {
						// sin(t·π/2) rises from 0 to 1, so the factor falls from 1 to 0.7. At t =
						// 0.5 it is 1 - 0.3·0.707 ≈ 0.79.
						float _f = (Mathf.Sin (t * 0.5f * Mathf.PI) * (GLOW_EFFECT_END_COLOR - 1) + 1);
						c = new Color(_f, _f, _f, 1);
						if (t >= 1) {
							c = new Color(GLOW_EFFECT_END_COLOR, GLOW_EFFECT_END_COLOR, GLOW_EFFECT_END_COLOR, 1);
							e.additional_fx_playing =0;
							// The element stays at 0.7, and is_pressed keeps elements out of the
							// blinking branch until an unglow runs.
							is_pressed = true;
						}
						e.spr.color = c;
					} else if (am_tween_type == SOLRADORElement.AFX_UNGLOW) {
						is_pressed = false;
						// sin((t/2 + 1/2)·π) falls from 1 to 0, so the factor climbs back from 0.7
						// to 1. At t = 0.5 it is about 0.79.
						float _f = (Mathf.Sin ((t* 0.5f + 0.5f) * Mathf.PI) * (GLOW_EFFECT_END_COLOR - 1) + 1);
						c = new Color(_f, _f, _f, 1);
						if (t >= 1) {
							c = new Color(1, 1, 1, 1);
							e.additional_fx_playing = 0;
						}
						e.spr.color = c;
					}
				} else {
					if (e.blinking) {
						float _f = GetBlinkingPhase();
						c = new Color(_f, _f, _f, 1);
						e.spr.color = c;
					}
				}
			}
		}


		//GUIScene FX
		bool anim_fx_update_input = false;
		if (playing_fx != FX_NONE) {
			anim_fx_update_input = true;
			int now = (int)System.DateTime.Now.Ticks;
			// Runs from 0 at the start to 1 at the end. For example, 0.3 s into a 0.6 s effect
			// gives 0.5. It is not clamped, so the last frame can pass 1.
			float param =(float)(now - playing_fx_timer_start) / 10000000.0f / playing_fx_time;	//convert ticks to seconds
			float last_dx = scene_anim_x, last_dy = scene_anim_y;

			if (playing_fx == FX_ZOOM_IN) {
				// Zoom in changes only the scale. The other effects ease x, y and scale between
				// the s_ and e_ values set by AnimateFX.
				scene_anim_scale = GJTween.GetZoomInBounceParameter (param);

			} else {
				scene_anim_x = (int)GJTween.GetEasedParameter (scene_anim_tween, (float)scene_anim_tween_param, (float)scene_anim_s_x, (float)scene_anim_e_x, param);
				scene_anim_y = (int)GJTween.GetEasedParameter (scene_anim_tween, (float)scene_anim_tween_param, (float)scene_anim_s_y, (float)scene_anim_e_y, param);
				scene_anim_scale = GJTween.GetEasedParameter (scene_anim_tween, (float)scene_anim_tween_param, (float)scene_anim_s_scale, (float)scene_anim_e_scale, param);
			}

			if (scene_on_pos_changed != null)
				scene_on_pos_changed.Call(new object[]{});

			SOLRADORScene linked_scene = null;
			// Deltas are truncated to int and passed to MoveBy, so linked scenes slide with this
			// one.
			float dx = scene_anim_x - last_dx, dy = scene_anim_y - last_dy;
			if (dx != 0 || dy != 0) {
				foreach (SOLRADORScene s in CollectionViews.GetArray<SOLRADORScene>(linked_scenes)) {
					linked_scene = s;
					linked_scene.MoveBy(((int)dx), ((int)dy));
				}
			}

			//camera, dim square
			float square_alpha = 0;
			if (playing_fx == FX_ZOOM_IN) {
				if (camera != null) camera.scale = scene_anim_scale;
				if (param >= 1) { KillCamera(); }
				square_alpha = GJTween.GetEasedParameter(2, (float)scene_anim_tween_param, 0, FINAL_DIM_ALPHA, param);
			} else if (playing_fx == FX_ZOOM_OUT) {
				if (camera != null) camera.scale = scene_anim_scale;
				if (param >= 1) { KillCamera(); }
				square_alpha = GJTween.GetEasedParameter(1, (float)scene_anim_tween_param, FINAL_DIM_ALPHA, 0, param);
			} else if (playing_fx == FX_APPEAR_FROM_TOP) {
				square_alpha = GJTween.GetEasedParameter(2, (float)scene_anim_tween_param, 0, FINAL_DIM_ALPHA, param);
			} else if (playing_fx == FX_DISSAPPEAR_TO_BOT) {
				square_alpha = GJTween.GetEasedParameter(1, (float)scene_anim_tween_param, FINAL_DIM_ALPHA, 0, param);
			}

			//update offset for zoom in and out
			if (playing_fx == FX_ZOOM_IN || playing_fx == FX_ZOOM_OUT)
			if (param < 1 && camera != null) {
				// For a scale of 2, inv_scale is 0.5, so a draw_offset_x of 100 puts the camera at
				// x = 50. The y offset is negated.
				float inv_scale = 1.0f - 1.0f/scene_anim_scale;
				float dcx = (draw_offset_x) * inv_scale;
				float dcy = -(draw_offset_y) * inv_scale;
				camera.camera.transform.position = new Vector3(dcx, camera.camera.transform.position.y, camera.camera.transform.position.z);
				camera.camera.transform.position = new Vector3(camera.camera.transform.position.x, dcy, camera.camera.transform.position.z);
			}

			if (param >= 1) {
				// Cleared before the listener runs, so a listener that starts a new AnimateFX is
				// not undone here.
				playing_fx = FX_NONE;
				if (scene_anim_listener != null)
					scene_anim_listener.Call(new object[]{});
				// A listener that removed this scene (a dialog's close) gave its objects back for
				// reuse: they are no longer this scene's to move.
				if (!is_on_screen)
					return;
			}

			if (dim_square_enabled) {
				// A constant_animate_dim_alpha other than -1 pins the alpha instead of the eased
				// value.
				float sqa = constant_animate_dim_alpha != -1 ? constant_animate_dim_alpha : square_alpha;
				Color cur_color = dim_square_spr.color;
				cur_color.a = sqa;
				dim_square_spr.color = cur_color;
			}
		}

		//Scene animation
		if (cur_animation == null || !is_playing) {
			if (anim_fx_update_input)
				UpdatePosition();
			if (playing_fx != FX_NONE && every_frame_listener != null)
				every_frame_listener.Call(new object[]{});
			return;
		}
		// Seconds since PlayAnimation, from DateTime ticks.
		time_elapsed = (System.DateTime.Now.Ticks - last_time) / 10000000.0f;
		foreach (SOLRADORAnimationElement e1 in CollectionViews.GetArray<SOLRADORAnimationElement>(cur_animation.objects)) {
			// Each object runs on its own timeline. For example, delay 0.2 and time 0.5 at 0.45 s
			// elapsed give param 0.5. Before the delay the value is negative, and after the end it
			// is above 1.
			float param = (time_elapsed - e1.delay) / e1.time;

			// Offsets ease from dx0/dy0 to dx/dy and are divided by SOLRADOREngine.multiplier.
			e1.element._SetAnimDiff(GJTween.GetEasedParameter(e1.tween, (float)e1.tween_param, (float)e1.dx0, (float)e1.dx, param) / SOLRADOREngine.multiplier,
			                        GJTween.GetEasedParameter (e1.tween, (float)e1.tween_param, (float)e1.dy0, (float)e1.dy, param) / SOLRADOREngine.multiplier);
			// alpha_fade 1 fades the element in and 2 fades it out, both with tween 0. Any other
			// value leaves alpha alone.
			if (e1.alpha_fade == 1) {
				e1.element._SetAnimAlpha(GJTween.GetEasedParameter(0, (float)1, ((float)0), ((float)1), param));
			} else if (e1.alpha_fade == 2) {
				e1.element._SetAnimAlpha(GJTween.GetEasedParameter(0, (float)1, ((float)1), ((float)0), param));
			}

			if (is_on_screen && e1.element.spr != null) {
				// Puts the transform at scene origin plus the element's x and y, keeping z.
				e1.element.transform.position = new Vector3(draw_offset_x + e1.element.x, e1.element.transform.position.y, e1.element.transform.position.z);
				e1.element.transform.position = new Vector3(e1.element.transform.position.x, draw_offset_y + e1.element.y, e1.element.transform.position.z);
			}
		}
		UpdatePosition();

		// Stops once the longest object (time + delay) has passed.
		if (time_elapsed > stop_time)
			StopAnimation();

		if (playing_fx != FX_NONE && every_frame_listener != null)
			every_frame_listener.Call(new object[]{});
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void MoveTo (int x, int y) {
		draw_offset_x = x;
		draw_offset_y = y;
		UpdatePosition();
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void MoveBy (int dx, int dy) {
		draw_offset_x += dx;
		draw_offset_y += dy;
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			e.MoveBy(dx, dy);
		}
		if (scene_on_pos_changed != null)
			scene_on_pos_changed.Call(new object[]{});
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void UpdatePosition () {
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			e._UpdatePosition();
		}
		if (scene_on_pos_changed != null)
			scene_on_pos_changed.Call(new object[]{});
	}


	//--------------------------------------------------------------------------------------------------

	public virtual void PlayAnimationByName (string name, ICallable listener) {
		PlayAnimationByName(name);
		AddAnimationEndListener(listener);
	}
	//--------------------------------------------------------------------------------------------------

	public virtual void PlayAnimationByName (string name) {
		PlayAnimation(GetAnimationByName(name));
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void PlayAnimationByID (int id) {
		PlayAnimation(GetAnimationByID(id));
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void PlayAnimation (SOLRADORAnimation animation) {
		last_time = System.DateTime.Now.Ticks;
		time_elapsed = 0;
		_is_playing = true;
		cur_animation = animation;
		stop_time = 0;
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			e._SetAnimAlpha((float)1);
		}
		foreach (SOLRADORAnimationElement e in CollectionViews.GetArray<SOLRADORAnimationElement>(cur_animation.objects)) {
			if (e.time + e.delay > stop_time)
				stop_time = e.time + e.delay;
			e.SetParentScene(this);
		}
		Update ();
	}

	public virtual float x {
		get {
			return draw_offset_x;
		}
		set {
			// Values are truncated to int. For example, 12.9 becomes 12.
			draw_offset_x = (int)value;
			this.MoveTo(draw_offset_x, draw_offset_y);
		}
	}

	public virtual float y {
		get {
			return draw_offset_y;
		}
		set {
			draw_offset_y = (int)value;
			this.MoveTo (draw_offset_x, draw_offset_y);
		}
	}

	/// <summary>
	/// Moves by the truncated difference. For example, from an origin of 100 to 130.7, it moves by
	/// 30.
	/// </summary>
	public virtual void FastMoveTo (float x, float y) {
		float dx = x - draw_offset_x, dy = y - draw_offset_y;
		MoveBy(((int)dx), ((int)dy));
	}

	/// <summary>
	/// Back to no offset, no rotation and scale 1.
	/// </summary>
	public virtual void ResetAnimationFXOffsets () {
		scene_anim_x = scene_anim_y = scene_anim_s_x = scene_anim_s_y = scene_anim_e_x = scene_anim_e_y = 0;
		scene_anim_rotation = scene_anim_s_rotation = scene_anim_e_rotation = 0;
		scene_anim_scale = scene_anim_s_scale = scene_anim_e_scale = 1.0f;
	}

	public virtual bool is_animating_window {
		get { return playing_fx != FX_NONE;	}
	}
//--------------------------------------------------------------------------------------------------
	public virtual void AnimateFX (int fx_id, float seconds, ICallable on_end_listener, bool disable_gj_particles, ICallable on_every_frame_listener) {
		scene_anim_listener = on_end_listener;
		every_frame_listener = on_every_frame_listener;
		constant_animate_dim_alpha = -1;
		playing_fx = fx_id;
		playing_fx_time = seconds;
		playing_fx_timer_start = (int)System.DateTime.Now.Ticks;

		ResetAnimationFXOffsets();
		foreach (SOLRADORScene s in linked_scenes.ToArray()) {
			s.ResetAnimationFXOffsets();
			s.UpdatePosition();
		}


		Rect bounds = GetBounds();
		camera = null;
		if (fx_id == FX_APPEAR_FROM_TOP) {
			scene_anim_s_y = (int)(bounds.height);
			scene_anim_tween = 2;
			scene_anim_tween_param = 2;
			//Disable 2D scene particles
			if (disable_gj_particles) {
				// Effects that bring a window in stop the 2D particles and game engine; effects
				// that take it out restore them.
				GJParticleSystem.FadeOutAllParticleSystems();
				GJGameEngine.is_enabled = false;
			}
		} else if (fx_id == FX_DISSAPPEAR_TO_BOT) {
			listen_for_click = false;
			scene_anim_e_y = (int)(-bounds.height);
			scene_anim_tween = 1;
			scene_anim_tween_param = 2;
			//Enable 2D scene particles
			if (disable_gj_particles) {
				GJParticleSystem.FadeInAllParticleSystems();
				GJGameEngine.is_enabled = true;
			}
		} else if (fx_id == FX_ZOOM_IN) {
			CreateCamera();
			scene_anim_s_scale = 0.4f;
			scene_anim_tween_param = 2;
			scene_anim_tween = 2;
			if (disable_gj_particles) {
				GJParticleSystem.FadeOutAllParticleSystems();
				GJGameEngine.is_enabled = false;
			}
		} else if (fx_id == FX_ZOOM_OUT) {
			listen_for_click = false;
			CreateCamera();
			scene_anim_e_scale = 0.3f;
			scene_anim_tween_param = 1.5f;
			scene_anim_tween = 1;
			if (disable_gj_particles) {
				GJParticleSystem.FadeInAllParticleSystems();
				GJGameEngine.is_enabled = true;
			}
		}


		// The dim square shows only if DrawOnScreen created it and no other scene has already
		// taken the global flag.
		if (!global_dim_square && dim_square) {
			dim_square_go.GetComponent<Renderer>().enabled = true;
			dim_square_enabled = true;
			global_dim_square = true;
		}
		// Applies the first frame right away.
		Update ();
	}
	
	//--------------------------------------------------------------------------------------------------

	public virtual void AnimateFX (int fx_id, float seconds, ICallable on_end_listener, bool disable_gj_particles) {
		// The shorter overloads default to toggling particles and to no listeners.
		AnimateFX(fx_id, seconds, on_end_listener, disable_gj_particles, (ICallable)null);
	}

	public virtual void AnimateFX (int fx_id, float seconds, ICallable on_end_listener) {
		AnimateFX(fx_id, seconds, on_end_listener, true);
	}

	public virtual void AnimateFX (int fx_id, float seconds) {
		AnimateFX(fx_id, seconds, (ICallable)null);
	}
	
	//--------------------------------------------------------------------------------------------------

	public virtual void OnRemovedFromScreen () {
		_is_playing = false;
		is_on_screen = false;
		if (elements != null) {
			foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
				SOLRADOREngine.elements_on_screen.Remove(e);
				e.blinking = false;
				GJReusableGameObjects.Destroy(e.go, use_reusable && e.reuse ? e.global_id : -1);
			}
		}
		if (linked_to_scene != null)
			linked_to_scene.UnlinkScene(this);
		KillCamera();
		_OnDestroy ();
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void DrawOnScreen (float x, float y, float z, bool use_reusable) {
		// Group names are recomputed and effect state reset before anything is drawn.
		RefreshGroupNames();
		this.use_reusable = use_reusable;
		constant_animate_dim_alpha = -1;
		ResetAnimationFXOffsets();
		draw_offset_x = (int)x;
		draw_offset_y = (int)y;
		draw_offset_z = (int)z;
		float z_offset = scene_z_offset;
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			// Group entries get no object and use up no z step.
			if (e.is_group) continue;

			//reset anim diffs
			e.atlas_idx = -1;
			e.overload_atlas = null;
			e._SetAnimDiff(0, 0);			//Made for ending panels
			e._CalculateDefOffsets();

			// Each draw gives the element a new id from the shared counter, which serves as its
			// reuse key.
			e.global_id = GJReusableGameObjects.global_id_counter;
			GJReusableGameObjects.global_id_counter++;
			if (e.is_text_field) {
				if (e.txt_prefab == null) Debug.LogError("Text prefab is null!"); else {
					e.def_x = e.def_y = 0;
					e.InstantiateTextField(z + z_offset + e.z_offset);
					e.txt.rotation = -e.rotation;
				}
			} else {
				// An empty texture name leaves the element with no object or sprite.
				if (e.texture_name == string.Empty) {
					e.go = null; e.spr = null;
				} else {
					// For a mirrored element with def_x 200 and width 64, x is 200 - 65 = 135.
					Vector3 v = new Vector3(Mathf.Round((float)(e.def_x - (e.mirror_h ? (e.width + MIRROR_H_X_SHIFT) : 0))),
					                        Mathf.Round((float)e.def_y), z + z_offset + e.z_offset);
					e.go = GJReusableGameObjects.Instantiate(prefab, v, new Vector3(0,0,e.rotation),
					                                         !use_reusable ? -1 : e.global_id);
					e.go.name = "GUI item " + e.name;
					e.spr = e.go.GetComponent("exSprite") as exSprite;
					e.transform = e.spr.transform;
					e.transform.localScale = new Vector3(1, 1 , 1);

					// Mirroring is done with a negative x scale.
					if (e.mirror_h) {
						e.scale_x = -e.scale;
						e.scale_y = e.scale;
					} else {
						e.scale_xy = e.scale;
					}

					UpdateSpriteForElement(e);
				}
			}

			z_offset -= Z_STEP;
		}

		is_on_screen = true;

		// Runs after objects exist, so elements are bound to this scene with their sprites in
		// place.
		OnEnable ();

		// Placed 20 px beyond the top-left of the screen, 0.01 behind the scene's base z.
		dim_square_go = (GameObject)Instantiate(prefab, new Vector3(-GlobalPrefs.screen_width / 2 - 20, GlobalPrefs.screen_height / 2 + 20, z + scene_z_offset + 0.01f),
		                                        Quaternion.Euler(Vector3.zero));
		dim_square_spr = dim_square_go.GetComponent ("exSprite") as exSprite;
		if (dim_square_spr == null) Debug.LogError("dim_square_spr is null!");
		if (dim_square_spr.atlas == null) Debug.LogError("dim_square_spr.atlas is null!");
		exAtlas dim_square_atlas = SOLRADOREngine.atlas_dict.GetAtlasForSprite("black_square");
		if (dim_square_atlas  == null) {
			Debug.LogError("black_square sprite not found");
		} else {
			dim_square_spr.SetSprite (dim_square_atlas, dim_square_atlas.GetIndexByName("black_square"), false);
		}
		// Hidden until AnimateFX turns it on.
		dim_square_go.GetComponent<Renderer> ().enabled = false;
		// Covers the screen plus 40 px on each axis, with 10% extra in width. For example, a
		// 1024-wide screen and a 32-px sprite give an x scale of 1064 / 32 · 1.1 ≈ 36.6.
		dim_square_spr.scale = new Vector2((GlobalPrefs.screen_width + 40) / dim_square_spr.width * 1.1f, (GlobalPrefs.screen_height + 40) / dim_square_spr.height);
		dim_square = true;
	}

	public virtual void DrawOnScreen (float x, float y, float z) {
		DrawOnScreen(x, y, z, true);
	}

	protected virtual void _OnDestroy () {
		Destroy(dim_square_go);
		// Releases the shared flag only if this scene was the one that set it.
		if (dim_square_enabled)
			dim_square_enabled = global_dim_square = false;
		dim_square = false;
		playing_fx = 0;
	}

	//--------------------------------------------------------------------------------------------------

	private static void UpdateSpriteForElement (SOLRADORElement e) {
		bool use_overload_atlas = e.overload_atlas != null;
		bool use_overload_texture = e.overload_texture != null;

		int idx = 0;
		exAtlas atlas = null;
		if (e.atlas_idx != -1) {
			atlas = e.overload_atlas;
			idx = e.atlas_idx;
		} else {
			GJAtlasDictItem atlas_info = SOLRADOREngine.atlas_dict.GetSprite(e.texture_name);
			if (atlas_info == null) {
				Debug.LogError("AtlasInfo is null in SOLRADORElement '" + e.name + "', texture = '" + e.texture_name + "'");
				return;
			}

			atlas = use_overload_atlas ? e.overload_atlas : atlas_info.atlas;
			if (atlas == null) {
				Debug.LogError("Atlas is null in SOLRADORElement '" + e.name + "', texture = '" + e.texture_name + "'");
				return;
			}

			if (use_overload_texture)
				idx = atlas.GetIndexByName (e.overload_texture);
			else
				idx = atlas_info.index;

			if (idx == -1) idx = 0;
			else {
				e.atlas_idx = idx;
				e.overload_atlas = atlas;
			}
		}
		e.spr.SetSprite (atlas, idx, false);
		//avoid black lines
		tk2dSprite tk2d_sprite = (tk2dSprite)e.spr.GetComponentInChildren(typeof(tk2dSprite));
		if ((bool)tk2d_sprite)
			tk2d_sprite.enabled = false;
		// Non-retina sprites are scaled up by the engine multiplier.
		if ((!e.is_text_field) &&
		    (!e.has_retina))
			e.spr.scale = new Vector2(SOLRADOREngine.multiplier, SOLRADOREngine.multiplier);
	}
	
	public virtual void SetMovingMode () {
		_is_moving = true;
	}

	/// <summary>
	/// Orders scenes by ascending scene_z_offset, for sorting.
	/// </summary>
	public static int CompareScenes(SOLRADORScene s1, SOLRADORScene s2) {
		return s1.scene_z_offset == s2.scene_z_offset ? 0 : (s1.scene_z_offset > s2.scene_z_offset ? 1 : -1);
	}

	/// <summary>
	/// Flips y and removes the scene origin. For example, with a screen height of 768, a touch at
	/// (300, 100) and an origin of (50, 20), the result is (250, 648).
	/// </summary>
	public virtual Vector2 ConvertCoordinatesFromScreen (int x, int y) {
		return new Vector2(x - draw_offset_x, GlobalPrefs.screen_height - y - draw_offset_y);
	}

	/// <summary>
	/// Checks elements from last to first and returns the first hit. Hidden elements are skipped
	/// except in the editor, where elements hidden in the editor are skipped instead. Text is
	/// skipped when ignore_text is true. ignore_null_hitzones treats HITZONE_NONE as the sprite
	/// rectangle.
	/// </summary>
	public virtual SOLRADORElement GetElementUnderXY (int x, int y, bool ignore_null_hitzones, bool use_camera_offset, bool is_editor, bool ignore_text) {
		bool use_single_interaction_trick = single_interaction_element != string.Empty;
		Vector2 under_object_shift = ConvertCoordinatesFromScreen(x, y);
		last_under_object_shift = Vector2.zero;
		for (int i = elements.Count - 1; i >= 0; i--) {
			SOLRADORElement e = elements[i];
			int hitzone_type = e.hitzone_type;
			if (ignore_null_hitzones && (hitzone_type == SOLRADORElement.HITZONE_NONE)) hitzone_type = SOLRADORElement.HITZONE_INHERIT_SPRITE;
			if (hitzone_type == SOLRADORElement.HITZONE_NONE || (!e.visible && !is_editor)) {
				continue;
			}
			if (is_editor
			    && (!e._visible_in_editor)) {
				continue;
			}

			string element_name = e.name;
			// Several element names are mapped to one name before the single-interaction check.
			if ((
				element_name == "bar_cri" ||
				element_name == "btn_cr2" ||
				element_name == "btn_cr3" ||
				element_name == "btn_cr4" ||
				element_name == "btn_cr5") //removing critical button behaviour, render hitzones separately
			   )
				element_name = "btn_cri";

			if (element_name == "bar_money")
				element_name = "btn_money";

			if (use_single_interaction_trick) {
				if (element_name != single_interaction_element) {
					continue;
				}
			}

			//no click listening for text
			if (e.is_text_field && ignore_text != false) {
				continue;
			}

			int item_x = (int)(e.x + e._GetAnimDiffDX ());
			int item_y = (int)(e.y + e._GetAnimDiffDY ());

			if (use_camera_offset && !is_moving_gui) {
				item_x = (int)(item_x - Camera.main.transform.position.x);
				item_y = (int)(item_y + Camera.main.transform.position.y);
			}
			if (e.hitzone_type == SOLRADORElement.HITZONE_ROUND) {
				// The round test uses hitzone_h as the radius. For example, an item at (100, 200)
				// with hitzone offset (10, 10), radius 20 and a point at (105, 215) gives dx 5 and
				// dy -5, r ≈ 7.07, so it is a hit.
				int dx = (int)(item_x  + e.hitzone_x - under_object_shift.x);
				int dy = (int)(item_y + e.hitzone_y - under_object_shift.y);
				float r = Mathf.Sqrt (dx * dx + dy*dy);
				if (r <= e.hitzone_h) {
					last_under_object_shift = new Vector2(dx, dy);
					return e;
				}
			} else {
				Rect hitzone = new Rect();
				// Custom sizes are scaled by the multiplier but offsets are not. Any other type
				// leaves an empty Rect that contains no point.
				switch (hitzone_type) {
				case SOLRADORElement.HITZONE_INHERIT_SPRITE:
				{
					hitzone = new Rect(item_x,
					                   item_y,
					                   e.width, e.height);
				}
					break;
				case SOLRADORElement.HITZONE_CUSTOM:
				{
					hitzone = new Rect (item_x + e.hitzone_x,
					                    item_y + e.hitzone_y,
					                    e.hitzone_w * SOLRADOREngine.multiplier, e.hitzone_h * SOLRADOREngine.multiplier);
				}
					break;
				};

				if (hitzone.Contains(under_object_shift)) {
					// For example, a 64×32 rectangle at (100, 200) and a point at (120, 210) store
					// a shift of (20, 10).
					last_under_object_shift = new Vector2(under_object_shift.x - hitzone.x, under_object_shift.y - hitzone.y);
					return e;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Shorter overloads default to not the editor, skipping text and applying the camera offset.
	/// </summary>
	public virtual SOLRADORElement GetElementUnderXY (int x, int y, bool ignore_null_hitzones, bool use_camera_offset) {
		return GetElementUnderXY (x, y, ignore_null_hitzones, use_camera_offset, false, true);
	}

	public virtual SOLRADORElement GetElementUnderXY (int x, int y) {
		return GetElementUnderXY (x, y, false, true);
	}
	
	public virtual SOLRADORElement GetElementUnderXY (int x, int y, bool ignore_null_hitzones) {
		return GetElementUnderXY (x, y, ignore_null_hitzones, true);
	}

	public virtual void AddLeftoverListener (ICallable listener) {
		listen_for_click = true;
		leftover_listener = listener;
	}
	
	/// <summary>
	/// listen_for_click is turned on even when the element is not found.
	/// </summary>
	public virtual void AddListener (string element_name, ICallable listener, bool only_one_time) {
		listen_for_click = true;
		SOLRADORElement e = GetElementByName(element_name);
		if (e == null) {
			Debug.LogError("AddListener on element '" + element_name + "' error - element not found in scene '" + filename + "'!");
			return;
		}
		if (only_one_time)
			e.SetOneTimeListener(listener);
		else
			e.SetListener(listener);
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void AddListener (string element_name, ICallable listener) {
		AddListener(element_name, listener, false);
	}
	
	//--------------------------------------------------------------------------------------------------
	
	public virtual void AddListenerMouseDown (string element_name, ICallable listener) {
		listen_for_click = true;
		SOLRADORElement e = GetElementByName(element_name);
		if (e == null) {
			Debug.LogError("AddListener on element '" + element_name + "' error - element not found in scene '" + filename + "'!");
			return;
		}
		e.SetListenerMouseDown(listener);
	}
	
	//--------------------------------------------------------------------------------------------------

	//x, y без всяких изменений (передаём input.touches.pos)
	public virtual bool OnMouseDown (int x, int y) {
		if (!listen_for_click)
			return false;
		SOLRADORElement e = GetElementUnderXY(x, y);
		if (e == null) {
			if (leftover_listener != null) {
				leftover_listener.Call(new object[]{});
				return true;
			}
			return false;
		}
		if (e.listener_mouse_down != null)
			e.listener_mouse_down.Call(new object[]{});
		if (e.hightlight_when_clicked)
			e.PlayGlowEffect();
		return true;
	}


	//--------------------------------------------------------------------------------------------------

	public virtual bool OnMouseClick (int x, int y) {
		if (!listen_for_click)
			return false;
		SOLRADORElement e = GetElementUnderXY(x, y);
		if (e == null)
			return false;
		
		Debug.Log("GUI click: " + e.name);
		if (e.listener_click != null) {
			e.listener_click.Call(new object[]{});
			if (e.listener_only_once)
				e.listener_click = null;
		}
		return true;
	}

	//--------------------------------------------------------------------------------------------------
	
	public virtual SOLRADORScene Clone () {
		SOLRADORScene source = CreateInstance(typeof(SOLRADORScene)) as SOLRADORScene;

		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			source.elements.Add(e.Clone());
		}
		foreach (SOLRADORAnimation a in CollectionViews.GetArray<SOLRADORAnimation>(animations)) {
			source.animations.Add(a.Clone());
		}
		source.scene_name = scene_name + "_";

		source.scene_z_offset = scene_z_offset;
		
		source.OnEnable();

		return source;
	}
	
	//--------------------------------------------------------------------------------------------------

	public virtual bool visible {
		get { return _visible; }
		set {
			if (value == _visible)
				return;
			foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
				if (e.go != null) {
					tk2dSprite _spr = (tk2dSprite) e.go.GetComponent(typeof(tk2dSprite));
					if (_spr != null) _spr.gameObject.GetComponent<Renderer>().enabled = false;
					e.go.GetComponent<Renderer>().enabled = value;
				}
			}
			_visible = value;
		}
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetGroupVisible (string group_name, bool vis) {
		RefreshGroupNames();
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			if (e.cur_group_name != group_name) continue;
			e.visible = vis;
		}
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetItemsVisible (string[] items, bool vis) {
		foreach (string name in items)
			GetElementByName(name).visible = vis;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual Rect GetBounds () {
		Rect bounds = new Rect(0, 0, 0, 0);
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			if (e.x < bounds.xMin) bounds.xMin = e.x;
			if (e.y < bounds.yMin) bounds.yMin = e.y;
			if (e.x + e.width > bounds.xMax) bounds.xMax = e.x + e.width;
			if (e.y + e.height > bounds.yMax) bounds.yMax = e.y + e.height;
		}
		return bounds;
	}

	/// <summary>
	/// All elements move to the camera's layer while a zoom effect runs.
	/// </summary>
	protected virtual void CreateCamera () {
		camera = new SOLRADORCamera();
		camera.z = -11;
		SetLayer(camera.layer);
	}

	/// <summary>
	/// Puts elements back on the prefab's layer.
	/// </summary>
	protected virtual void KillCamera () {
		if (camera == null)
			return;
		camera.Destroy();
		camera = null;
		SetLayer(prefab.layer);
	}

	public virtual void LinkScene (SOLRADORScene scene) {
		if (!linked_scenes.Contains (scene))
			linked_scenes.Add(scene);
		// Every scene added here is stored in the list and keeps this scene as its
		// linked_to_scene.
		scene.linked_to_scene = this;
	}

	public virtual void RemoveLinkedScenesFromScreen () {
		// Each removed scene unlinks itself from this one, so the list is walked as a copy.
		foreach (SOLRADORScene s in linked_scenes.ToArray()) {
			SOLRADOREngine.RemoveScene(s);
		}
		UnlinkAllScenes();
	}

	/// <summary>
	/// Also clears the back reference on the unlinked scene.
	/// </summary>
	public virtual void UnlinkScene (SOLRADORScene scene) {
		linked_scenes.Remove(scene);
		scene._OnUnlinked();
	}

	public virtual void UnlinkAllScenes () {
		linked_scenes = new List<SOLRADORScene>();
	}

	public virtual void _OnUnlinked () {
		linked_to_scene = null;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetLayer (int layer_n) {
		foreach (SOLRADORElement elem in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			elem.layer = layer_n;
		}
		_layer = layer_n;
	}
//--------------------------------------------------------------------------------------------------
	public virtual float scale {
		get { return _scale; }
		set {
			_scale = value;
			foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
				e.scale_x = e.scale_y = value;
			}
		}
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetCustomOffset (float x, float y) {
		has_custom_offset = (x != 0) || (y != 0);
		foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
			e._SetAnimDiff(x, y);
		}
		UpdatePosition();
	}

	/// <summary>
	/// Negative values clamp to 0; there is no upper clamp.
	/// </summary>
	public virtual float alpha {
		get { return _alpha; }
		set {
			if (value < 0) value = 0;
			_alpha = value;
			foreach (SOLRADORElement e in CollectionViews.GetArray<SOLRADORElement>(elements)) {
				e._SetAnimAlpha((float)value);
			}

		}
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void SetOnPositionChangedListener (ICallable listener) {
		scene_on_pos_changed = listener;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual void CopyIndexCacheToPrefabScene (SOLRADORScene prefab_scene) {
		if (prefab_scene.elements.Count == 0) return;
		if (prefab_scene.elements.Count != elements.Count) {
			Debug.LogError ("CopyIndexCacheToPrefabScene: prefab elements count != current scene."); return;
		} else {
			if (prefab_scene.elements[0].atlas_idx != -1) return;
			int n = elements.Count;
			for (int i = 0; i < n; i++)
				prefab_scene.elements[i].atlas_idx = elements[i].atlas_idx;
		}
	}

	public virtual bool is_moving {
		get { return _is_moving; }
	}
	
	//--------------------------------------------------------------------------------------------------

	public virtual void SetSingleInteractionMode (string element_name) {
		single_interaction_element = element_name;
	}

	//--------------------------------------------------------------------------------------------------

	public virtual int layer {
		get { return _layer; }
	}
}
