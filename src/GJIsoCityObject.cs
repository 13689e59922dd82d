/*
 * Draws one placed city object as a stack of sprites, one per layer of its current animation, plus
 * an optional floating bubble sprite and a bonus text label, both parented under the first sprite.
 * Init resets the per-instance state and creates the bubble. UpdateSprite then picks a rotation
 * from co, resolves atlases and calls OnAnimationChanged, which grows or shrinks the sprite list
 * to the layer count, refreshes frames, position and depth, and respawns particle effects. Update
 * steps the animation only while some layer sprite is visible, keeps bubble visibility in step
 * with the global switch, and drives alpha fades and the click-bounce tint. Static lists track
 * which objects show a bubble, text or tutorial arrow, and a static stack of pre-made sprite
 * objects is used before any new sprite is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class GJIsoCityObject : GJIsoGameObject
{
	[NonSerialized]
	public GameObject bubble_go;

	[NonSerialized]
	bool bubble_has_parent;

	[NonSerialized]
	bool txt_has_parent;

	/// <summary>
	/// Angular speed, in radians per second, of the cosine in GetBubbleY. Its result is scaled by
	/// BUBBLE_WAVING_AMPLITUDE, the zoom factor and the retina factor.
	/// </summary>
	[NonSerialized]
	private static float BUBBLE_WAVING_SPEED = 3.2f;

	[NonSerialized]
	private static float BUBBLE_WAVING_AMPLITUDE = 7;

	/// <summary>
	/// Length of the click-bounce tint pulse that Update plays after DoClickBounce.
	/// </summary>
	[NonSerialized]
	private static float CLICK_BOUNCE_TIME_SECS = 0.2f;

	/// <summary>
	/// SetBubble adds the object on each change to a non-empty sprite without checking membership,
	/// so an object can appear more than once. SetBubble with an empty name removes one entry,
	/// while KillMe removes every entry.
	/// </summary>
	[NonSerialized]
	public static List<GJIsoCityObject> bubbled_objects = new List<GJIsoCityObject>();

	[NonSerialized]
	public static List<GJIsoCityObject> texted_objects = new List<GJIsoCityObject>();

	/// <summary>
	/// Objects whose tutorial arrow is showing. ShowTutorialArrow adds to it, HideTutorialArrow
	/// removes from it, and HideCurrentTutorialArrow empties it.
	/// </summary>
	[NonSerialized]
	protected static List<GJIsoCityObject> cur_tutorial_arrow = new List<GJIsoCityObject>();

	/// <summary>
	/// Global bubble switch. SetBubble reads it when a bubble is shown, and Update pushes its
	/// changes to each visible bubble's renderer.
	/// </summary>
	[NonSerialized]
	public static bool bubbles_enabled = true;

	/// <summary>
	/// When temporary_disabled is set, UpdateAnimationFrames multiplies the frame alpha by this
	/// factor instead of cur_alpha. A frame alpha of 1 becomes 0.28.
	/// </summary>
	[NonSerialized]
	public static float TEMPORARY_DISABLED_ALPHA = 0.28f;

	/// <summary>
	/// Set by InitBubble once the bubble and text objects exist. It stops them being created twice
	/// and gates bubble work in SetBubble, Update and UpdateAllBubbledObjects.
	/// </summary>
	[NonSerialized]
	protected bool bubble_go_present;

	[NonSerialized]
	public exSprite bubble_spr;

	/// <summary>
	/// A non-zero value replaces my_z as the base depth of the bubble in SetZ. Zero means the
	/// bubble depth follows my_z.
	/// </summary>
	[NonSerialized]
	public float bubble_custom_z;

	[NonSerialized]
	public bool bubble_weaving = true;

	/// <summary>
	/// Last renderer state that Update applied to the bubble, so the renderer is only touched when
	/// bubbles_enabled flips.
	/// </summary>
	[NonSerialized]
	bool bubble_enabled_vis = true;

	[NonSerialized]
	GameObject back_go;

	[NonSerialized]
	public exSprite back_spr;

	/// <summary>
	/// go, spr and spr_coords are parallel lists with one entry per animation layer.
	/// OnAnimationChanged adds and removes entries in all three together.
	/// </summary>
	[NonSerialized]
	protected List<GameObject> go = new System.Collections.Generic.List<GameObject>();

	[NonSerialized]
	public List<GJSprite> spr = new System.Collections.Generic.List<GJSprite>();

	[NonSerialized]
	public GJIsoObject co;

	[NonSerialized]
	public GJIsoObjectAnimationProgress anim = new GJIsoObjectAnimationProgress();

	[NonSerialized]
	GameObject text_go;

	[NonSerialized]
	public exSpriteFont text_spr;

	[NonSerialized]
	int _bubble_type = 0;

	[NonSerialized]
	protected string _bubble_spr_name = string.Empty;

	/// <summary>
	/// Last x/y that MoveSprite gave each layer sprite. The scale setter re-applies these after
	/// rescaling.
	/// </summary>
	[NonSerialized]
	protected List<Vector2> spr_coords = new System.Collections.Generic.List<Vector2>();

	[NonSerialized]
	protected GJIsoObjectRotation current_rt;

	[NonSerialized]
	protected List<GJParticleEffect> fxs = new System.Collections.Generic.List<GJParticleEffect>();

	[NonSerialized]
	private static GameObject txt_prefab;

	/// <summary>
	/// Position where particle effects were last placed. UpdateParticleEffectsPosition moves
	/// effects by the difference from it.
	/// </summary>
	[NonSerialized]
	protected Vector2 cur_coords = new Vector2();

	[NonSerialized]
	protected GJIsoObjectAnimation cur_anim;

	[NonSerialized]
	protected GJIsoLayerDescription _layer;

	[NonSerialized]
	protected string cur_anim_name = string.Empty;

	/// <summary>
	/// Base depth of the object. Layer sprites sit at or above it in steps of
	/// DIST_BETWEEN_SPR_LAYERS, and the bubble and text sit below it.
	/// </summary>
	[NonSerialized]
	protected float my_z;

	[NonSerialized]
	protected bool playing_changing_animation;

	[NonSerialized]
	protected float bubble_dy;

	/// <summary>
	/// While true, SetBubble with a non-empty name records the name but neither swaps the sprite
	/// nor shows the bubble. ShowTutorialArrow clears it.
	/// </summary>
	[NonSerialized]
	protected bool do_not_change_bubble;

	/// <summary>
	/// SetText compares against this and does nothing when the requested text is unchanged.
	/// </summary>
	[NonSerialized]
	protected string current_text = "100500 shitty texT";

	[NonSerialized]
	public static string TUTORIAL_ARROW_NAME = "tutorial_arrow_down";

	[NonSerialized]
	protected bool _flipped;

	[NonSerialized]
	protected int flip_sign = 1;

	[NonSerialized]
	protected static int FX_CLICK_BOUNCE = 1;

	/// <summary>
	/// Effect currently played by Update: 0 means none, and FX_CLICK_BOUNCE means the click pulse.
	/// </summary>
	[NonSerialized]
	protected int playing_fx;

	[NonSerialized]
	protected float playing_fx_time_start;

	[NonSerialized]
	protected float _scale = 1;

	[NonSerialized]
	protected bool animating_alpha;

	[NonSerialized]
	protected float animating_alpha_from;

	[NonSerialized]
	protected float animating_alpha_to;

	[NonSerialized]
	protected float animating_alpha_time_start;

	[NonSerialized]
	protected float animating_alpha_time_len;

	[NonSerialized]
	protected bool showing_tutorial_arrow;

	[NonSerialized]
	protected bool bubble_visible;

	/// <summary>
	/// Alpha multiplier applied on top of each frame's own alpha. It is set by the alpha property
	/// and by the fade in Update.
	/// </summary>
	[NonSerialized]
	protected float cur_alpha = 1;

	/// <summary>
	/// When false, InitBubble creates no text object and SetText ignores every call.
	/// </summary>
	[NonSerialized]
	protected bool need_text = true;

	[NonSerialized]
	public int _iso_center_sort_y;

	/// <summary>
	/// When false, effects whose names contain neither "Build" nor "Tending" are not spawned.
	/// Spawning in the tending phase sets it back to true.
	/// </summary>
	[NonSerialized]
	public bool _particle_fx_enabled = true;

	/// <summary>
	/// Unlike the surrounding fields, these two offsets carry no NonSerialized attribute. Their
	/// setters move the sprites by the change in value rather than to an absolute position.
	/// </summary>
	protected float _x_offset;

	protected float _y_offset;

	/// <summary>
	/// Depth step between layers. With my_z = 5 and three layers, SetZ puts spr[0] at 5.0002,
	/// spr[1] at 5.0001 and spr[2] at 5.0.
	/// </summary>
	[NonSerialized]
	public static float DIST_BETWEEN_SPR_LAYERS = 0.0001f;

	/// <summary>
	/// Pool of sprite objects pre-made from GJIsoEngine.sprite_prefab. OnAnimationChanged pops from
	/// it before creating sprites, and dummy_prefabs_n tracks its size.
	/// </summary>
	[NonSerialized]
	public static Stack<GameObject> dummy_prefabs = new System.Collections.Generic.Stack<GameObject>();

	/// <summary>
	/// Left at its default of 0, GenerateDummyObjectsPack returns at once, because dummy_prefabs_n
	/// is never below 0.
	/// </summary>
	[NonSerialized]
	public static int MAX_DUMMY_OBJECTS;

	[NonSerialized]
	private static GJTextFieldProperties bonus_txt_prop;

	[NonSerialized]
	private static int dummy_prefabs_n;

	/// <summary>
	/// Neighbour links set through the prev/next setters, which also cache whether each link is
	/// null.
	/// </summary>
	[NonSerialized]
	public GJIsoCityObject _prev;

	[NonSerialized]
	public GJIsoCityObject _next;

	[NonSerialized]
	public bool prev_is_null = true;

	[NonSerialized]
	public bool next_is_null = true;

	[NonSerialized]
	public bool ignore_iso_sort;

	/// <summary>
	/// Makes UpdateAnimationFrames use TEMPORARY_DISABLED_ALPHA, and stops Update from applying
	/// fades and click bounces.
	/// </summary>
	[NonSerialized]
	public bool temporary_disabled;

	public GJIsoCityObject() : base()
	{
		OnPreInit();
	}

	public GJIsoCityObject(int id, Dictionary<string, object> table) : base(id, table)
	{
		OnPreInit();
	}

	/// <summary>
	/// Empty here, so both constructors do nothing beyond the base constructor.
	/// </summary>
	protected override void OnPreInit()
	{
	}

	public override object prev
	{
		set
		{
			// The cast requires the value to be a GJIsoCityObject or null. The null test is stored
			// in prev_is_null so readers can check the flag instead of comparing.
			_prev = (GJIsoCityObject)value;
			prev_is_null = RuntimeServices.EqualityOperator(_prev, null);
		}
	}

	public override object next
	{
		set
		{
			_next = (GJIsoCityObject)value;
			next_is_null = RuntimeServices.EqualityOperator(_next, null);
		}
	}

	public override void Init()
	{
		Init(true);
	}

	public override bool flipped
	{
		get
		{
			return _flipped;
		}
		// Besides flipping the sprites, this calls UpdateAnimationFrames, which recomputes the
		// flip from both mirrored rotation and _flipped and re-applies the per-layer offsets with
		// it.
		set
		{
			_flipped = value;
			flip_sign = !_flipped ? 1 : -1;
			foreach (GJSprite sprite in CollectionViews.GetArray<GJSprite>(spr))
			{
				sprite.SetFlipX(_flipped);
			}
			UpdateAnimationFrames();
		}
	}

	public override float z
	{
		get
		{
			return my_z;
		}
	}

	/// <summary>
	/// Starts from empty sprite lists, so InitBubble cannot parent the bubble yet. The following
	/// UpdateSprite reaches OnAnimationChanged with go.Count of 0, creates every layer sprite, and
	/// then parents the bubble and text to spr[0]. If cur_co is null, UpdateSprite logs and
	/// returns, yet the object is still registered with the engine.
	/// </summary>
	public override void Init(bool need_bubble)
	{
		anim = new GJIsoObjectAnimationProgress();
		go = new System.Collections.Generic.List<GameObject>();
		spr = new System.Collections.Generic.List<GJSprite>();
		fxs = new System.Collections.Generic.List<GJParticleEffect>();
		bubble_go = null;
		bubble_go_present = false;
		bubble_spr = null;
		back_go = null;
		back_spr = null;
		text_go = null;
		text_spr = null;
		_bubble_type = 0;
		_layer = null;
		showing_tutorial_arrow = false;
		if (need_bubble)
		{
			InitBubble();
		}
		UpdateSprite();
		if (RuntimeServices.EqualityOperator(cur_co, null))
		{
			Debug.LogError("Init CO #" + id + " failed!");
		}
		GJIsoEngine.OnObjectAddedOnScreen(this);
	}

	/// <summary>
	/// The limit is checked only before a pack, and each pack adds ten objects. With
	/// MAX_DUMMY_OBJECTS = 15, the first call takes the count from 0 to 10 and the second from 10
	/// to 20.
	/// </summary>
	public static void GenerateDummyObjectsPack()
	{
		if (dummy_prefabs_n >= MAX_DUMMY_OBJECTS)
		{
			return;
		}
		for (int i = 0; i < 10; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)GJIsoEngine.sprite_prefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
			dummy_prefabs.Push(gameObject);
			dummy_prefabs_n++;
		}
	}

	public static void GenerateDummyObjectsPack(int packs)
	{
		for (int i = 0; i < packs; i++)
		{
			GenerateDummyObjectsPack();
		}
	}

	/// <summary>
	/// The bubble is destroyed and the object is removed from the static lists, the game and the
	/// scene before the layer sprites are destroyed. The sprite lists are then cleared, and the
	/// text object is destroyed last.
	/// </summary>
	public override void KillMe()
	{
		if (bubble_go != null)
		{
			UnityEngine.Object.Destroy(bubble_go);
		}
		bubble_go_present = false;
		bubbled_objects.RemoveAll(o => o == this);
		texted_objects.RemoveAll(o => o == this);
		KillParticleEffects();
		MainGame.me.RemoveObject(this);
		GJIsoEngine.RemoveObjOnScene(this);
		foreach (GameObject item in CollectionViews.GetArray<GameObject>(go))
		{
			UnityEngine.Object.Destroy(item);
		}
		go.Clear();
		spr.Clear();
		spr_coords.Clear();
		UnityEngine.Object.Destroy(text_go);
	}

	protected override void OnFlippedRotationUpdate()
	{
		// Used for mirrored rotations, where every non-zero rotation is drawn as rotation 0
		// flipped horizontally.
		bool flag = _rotation != 0 || _flipped;
		foreach (GJSprite sprite in CollectionViews.GetArray<GJSprite>(spr))
		{
			sprite.SetFlipX(flag);
		}
	}

	protected override string GetCurFrame0TextureName()
	{
		// Requires the current rotation to have at least one animation, layer and frame.
		return current_rt.anim[0].layers[0].frames[0].texture_name;
	}

	/// <summary>
	/// With mirrored rotations, rotation 0 is always used and flipping stands in for the others.
	/// Otherwise an out-of-range rotation is logged and _rotation reset to 0, and the method gives
	/// up only when the object has no rotations at all. The atlas found for the first frame is
	/// cached on cur_co, so the lookup happens once per object type. Playback is reset to the
	/// rotation's first animation.
	/// </summary>
	public override void UpdateSprite()
	{
		if (RuntimeServices.EqualityOperator(cur_co, null))
		{
			Debug.LogError("GJIsoCityObject.UpdateSprite() error: co in null! id = " + id);
			return;
		}
		if (co.mirrored_rotations)
		{
			current_rt = cur_co.rotations[0];
		}
		else
		{
			if (cur_co.rotations.Count <= rotation)
			{
				Debug.LogError("GJIsoCityObject.UpdateSprite() error: no rotation #" + rotation + " (" + cur_co.rotations.Count + " total), coid #" + id);
				_rotation = 0;
				if (cur_co.rotations.Count == 0)
				{
					return;
				}
			}
			current_rt = cur_co.rotations[rotation];
		}
		if (cur_co.tk_atlas == null)
		{
			string cur_frame0TextureName = GetCurFrame0TextureName();
			cur_co.tk_atlas = GJGfxCore.FindAtlasForSprite(cur_frame0TextureName);
			if (cur_co.tk_atlas == null && cur_co.id != 99999 && cur_frame0TextureName != "waterfall_retina0001")
			{
				Debug.LogError("Atlas for sprite '" + cur_frame0TextureName + "' is not found in the dictionary! (co: " + cur_co + ")");
			}
		}
		cur_anim = current_rt.anim[0];
		anim.Init(cur_anim);
		OnAnimationChanged();
		if (co.mirrored_rotations)
		{
			OnFlippedRotationUpdate();
		}
		InstantiateParticleEffects();
		UpdateBubblePos();
	}

	protected override void OnAnimationChanged()
	{
		// Bubble and text are detached before layer objects are destroyed, because they are
		// children of spr[0] and Unity destroys children along with their parent. Extra layers are
		// removed from the front, so going from 3 layers to 1 keeps the last one. New layers take
		// a pooled object when one is left and otherwise create a sprite. When the count is
		// unchanged, only the refresh steps at the end run.
		int count = anim.anim_link.layers.Count;
		if (go.Count != count)
		{
			if (bubble_go != null)
			{
				bubble_go.transform.parent = null;
			}
			if (text_spr != null)
			{
				text_spr.transform.parent = null;
			}
			while (go.Count > count)
			{
				UnityEngine.Object.Destroy(go[0]);
				go.RemoveAt(0);
				spr[0].DestroyMe();
				spr.RemoveAt(0);
				spr_coords.RemoveAt(0);
				GJIsoEngine.stats_objects--;
			}
			while (go.Count < count)
			{
				GameObject gameObject = null;
				GJSprite gJSprite = null;
				string newName = "IsoCityObject " + id;
				if (dummy_prefabs_n > 0)
				{
					gameObject = dummy_prefabs.Pop();
					dummy_prefabs_n--;
					gameObject.name = newName;
					gJSprite = gameObject.GetComponent<GJSprite>();
					gJSprite.Init();
				}
				else
				{
					gJSprite = GJex2D.CreateTK2DSprite(newName);
					gameObject = gJSprite.gameObject;
				}
				go.Add(gameObject);
				spr.Add(gJSprite);
				spr_coords.Add(Vector2.zero);
				GJIsoEngine.stats_objects++;
			}
			// Re-parent to the current first sprite, which may be a new object after the loops
			// above.
			if (bubble_go != null)
			{
				bubble_go.transform.parent = spr[0].transform;
				bubble_has_parent = true;
			}
			if (text_spr != null)
			{
				text_spr.transform.parent = spr[0].transform;
				txt_has_parent = true;
			}
		}
		UpdateAnimationFrames();
		UpdatePosition();
		SetZ(my_z);
		InstantiateParticleEffects(cur_coords);
	}

	protected override void ResetAnimation()
	{
		// Layers marked random_start begin at a random frame index, and the others at 0.
		int num = 0;
		foreach (GJIsoObjectLayer layer in CollectionViews.GetArray<GJIsoObjectLayer>(anim.anim_link.layers))
		{
			anim.layer_frame[num] = (!layer.random_start) ? 0 : UnityEngine.Random.Range(0, anim.layer_frame.Count - 1);
			num++;
		}
	}

	protected override int GetCustomSpriteIndex()
	{
		return -1;
	}

	protected override void UpdateAnimationFrames()
	{
		// When the layer count no longer matches the sprite count, OnAnimationChanged resizes the
		// lists and then calls back here.
		if (anim.anim_link.layers.Count != spr.Count)
		{
			OnAnimationChanged();
			return;
		}
		// && binds tighter than ||, so this is (mirrored and rotated) or explicitly flipped.
		bool flag = co.mirrored_rotations && _rotation != 0 || _flipped;
		for (int i = 0; i < anim.anim_link.layers.Count; i++)
		{
			GJIsoObjectLayer gJIsoObjectLayer = anim.anim_link.layers[i];
			GJSprite gJSprite = spr[i];
			gJSprite.Init();
			int num2 = anim.layer_frame[i];
			// A frame index past the layer's end falls back to frame 0. A layer with no frames is
			// logged and its sprite is left as it was.
			if (num2 >= gJIsoObjectLayer.frames.Count)
			{
				num2 = 0;
				if (gJIsoObjectLayer.frames.Count == 0)
				{
					Debug.LogError("Iso Object #" + id + " has no frames in layer #" + i);
					continue;
				}
			}
			GJIsoObjectFrame gJIsoObjectFrame = gJIsoObjectLayer.frames[num2];
			// An empty texture name hides that layer for this frame.
			if (gJIsoObjectFrame.texture_name == string.Empty)
			{
				gJSprite.SetVisible(false);
				continue;
			}
			gJSprite.SetVisible(true);
			gJSprite.SetFlipX(flag);
			// The atlas and sprite index are cached on the frame, so the name lookup runs once per
			// frame.
			if (gJIsoObjectFrame.spr_atlas == null)
			{
				gJIsoObjectFrame.spr_atlas = GJGfxCore.FindAtlasForSprite(gJIsoObjectFrame.texture_name);
				if (gJIsoObjectFrame.spr_atlas != null)
				{
					gJIsoObjectFrame.spr_index = gJIsoObjectFrame.spr_atlas.GetSpriteIdByName(gJIsoObjectFrame.texture_name, 0);
				}
			}
			if (gJIsoObjectFrame.spr_atlas != null)
			{
				gJSprite.SetSprite(gJIsoObjectFrame.spr_atlas, gJIsoObjectFrame.spr_index);
			}
			// Rotation, frame and layer offsets are summed. The y parts are negated before being
			// passed on.
			gJSprite.SetOffset(current_rt.offset_x + gJIsoObjectFrame.x + gJIsoObjectLayer.x, -current_rt.offset_y - gJIsoObjectFrame.y - gJIsoObjectLayer.y, flag);
			// Example: frame alpha 0.5 with cur_alpha 0.8 gives 0.4. With temporary_disabled set
			// it gives 0.5 × 0.28 = 0.14, whatever cur_alpha is.
			float num3 = (cur_alpha != 1f) ? (gJIsoObjectFrame.GetAlpha() * cur_alpha) : gJIsoObjectFrame.GetAlpha();
			if (temporary_disabled)
			{
				num3 = gJIsoObjectFrame.GetAlpha() * TEMPORARY_DISABLED_ALPHA;
			}
			gJSprite.color = new Color(gJSprite.color.r, gJSprite.color.g, gJSprite.color.b, num3);
		}
	}

	/// <summary>
	/// Moves every layer to the first sprite's x/y, so that sprites just added by
	/// OnAnimationChanged line up with the rest.
	/// </summary>
	public override void UpdatePosition()
	{
		MoveSprite(new Vector2(spr[0].transform.position.x, spr[0].transform.position.y));
	}

	/// <summary>
	/// Sets only x and y, so the depth set by SetZ is kept. The bubble and particle effects then
	/// follow the new position.
	/// </summary>
	public override void MoveSprite(Vector2 c)
	{
		int num = 0;
		foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
		{
			Vector3 position = item.transform.position;
			position.x = c.x;
			item.transform.position = position;
			Vector3 position2 = item.transform.position;
			position2.y = c.y;
			item.transform.position = position2;
			spr_coords[num] = c;
			num++;
		}
		UpdateBubblePos();
		UpdateEffectsPos();
	}

	protected override void UpdateEffectsPos()
	{
		// Particle positions follow spr[0], so an object without sprites only logs.
		if (spr.Count == 0)
		{
			Debug.LogError("No sprites at IsoObject #" + id);
		}
		else
		{
			UpdateParticleEffectsPosition(spr[0].transform.position.x, spr[0].transform.position.y);
		}
	}

	public override void OnPreClick()
	{
		OnClick();
	}

	public override void OnClick()
	{
		_is_clicked = true;
	}

	public override void SetText(string txt)
	{
		// Does nothing when text is disabled, unchanged, or has no sprite. An empty string hides
		// the label and removes one list entry. Any other string shows the label over the first
		// sprite's origin, keeping its depth.
		if (need_text && !(current_text == txt) && !(text_spr == null))
		{
			current_text = txt;
			if (txt == string.Empty)
			{
				text_go.GetComponent<Renderer>().enabled = false;
				texted_objects.Remove(this);
			}
			else
			{
				text_go.GetComponent<Renderer>().enabled = true;
				texted_objects.Add(this);
				text_spr.text = txt;
				text_spr.transform.localPosition = new Vector3(0, 0, text_spr.transform.localPosition.z);
			}
		}
	}

	public override void SetBubble(string spr_name)
	{
		SetBubble(spr_name, 0f);
	}

	public override void SetBubble(string spr_name, float custom_z)
	{
		// The custom depth is stored even when the call returns early below.
		bubble_custom_z = custom_z;
		// A call with the same sprite name on an existing bubble changes only bubble_custom_z.
		if (!bubble_go_present || !(_bubble_spr_name == spr_name))
		{
			if (!bubble_go_present || bubble_spr == null || bubble_go == null)
			{
				// With no bubble yet, an empty name has nothing to hide, so there is nothing to
				// create.
				if (spr_name == string.Empty)
				{
					return;
				}
				InitBubble();
			}
			if (spr_name == string.Empty)
			{
				bubble_visible = false;
				bubble_go.GetComponent<Renderer>().enabled = false;
				bubbled_objects.Remove(this);
			}
			else if (!do_not_change_bubble)
			{
				bubble_visible = true;
				try
				{
					SOLRADOREngine.atlas_dict.SetSprite(bubble_spr, spr_name);
				}
				catch (Exception data)
				{
					Debug.LogError("co #" + id + ", error: " + data);
				}
				if (bubbles_enabled)
				{
					bubble_go.GetComponent<Renderer>().enabled = true;
				}
				else
				{
					bubble_go.GetComponent<Renderer>().enabled = bubble_enabled_vis;
				}
				bubbled_objects.Add(this);
			}
			// Recorded even when do_not_change_bubble blocked the sprite swap, so a later call
			// with the same name is skipped.
			_bubble_spr_name = spr_name;
			if (spr_name == TUTORIAL_ARROW_NAME)
			{
				int num = -10;
				Vector3 position = bubble_go.transform.position;
				position.z = num;
				bubble_go.transform.position = position;
			}
			else
			{
				// This passes a lowered value to SetZ, which also stores it in my_z and moves the
				// layer sprites before placing the bubble below them.
				SetZ(my_z - 0.0001f);
			}
			// Applies the current zoom to every bubbled object, this new one included.
			if (spr_name != string.Empty)
			{
				UpdateAllBubbledObjects();
			}
		}
	}

	public override Rect GetBubbleBoundingRect()
	{
		Rect result;
		// Hidden or missing bubbles give an empty rect.
		if (!bubble_go_present || bubble_go == null || !bubble_visible)
		{
			result = new Rect(0f, 0f, 0f, 0f);
		}
		else
		{
			float zoomFactor = GJIsoEngine.GetZoomFactor();
			// The bubble is anchored at its bottom centre. The rect therefore starts half the
			// zoomed width left of the bubble position, with its y at that position.
			Rect rect = new Rect(bubble_go.transform.position.x - bubble_spr.width * zoomFactor / 2f, bubble_go.transform.position.y, bubble_spr.width * zoomFactor, bubble_spr.height * zoomFactor);
			result = rect;
		}
		return result;
	}

	public override Rect GetBoundingRect()
	{
		Rect result;
		// Only the first sprite is measured, offset by the rotation offset and the first layer's
		// offset.
		if (spr.Count == 0 || spr[0] == null)
		{
			Debug.LogError("GetBoundingRect called for GJIsoCityObjects without sprites! (id=" + id + ")");
			result = new Rect(0f, 0f, 0f, 0f);
		}
		else
		{
			Rect rect = new Rect(spr[0].transform.position.x + current_rt.offset_x + cur_anim.layers[0].x, spr[0].transform.position.y - spr[0].height - current_rt.offset_y - cur_anim.layers[0].y, (float)spr[0].width, (float)spr[0].height);
			result = rect;
		}
		return result;
	}

	public override int offset_x
	{
		get
		{
			return current_rt.offset_x;
		}
	}

	public override int offset_y
	{
		get
		{
			return current_rt.offset_y;
		}
	}

	public override void SetZDuringSort(float z)
	{
		SetZ(z);
	}

	/// <summary>
	/// Skips the sprite and bubble update when the depth has not changed.
	/// </summary>
	public override void SetZDuringSortSmart(float z)
	{
		if (my_z != z)
		{
			SetZ(z);
		}
	}

	/// <summary>
	/// Layers are spaced so spr[0] gets the largest z. The bubble goes to -10 for the tutorial
	/// arrow, to bubble_custom_z when that is non-zero, and otherwise one step below my_z, each
	/// minus 0.0001. With my_z = 5 the bubble lands at 4.9998 and the text at 4.9999.
	/// </summary>
	public override void SetZ(float z)
	{
		my_z = z;
		int num = 0;
		int num2 = spr.Count - 1;
		foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
		{
			item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, z + DIST_BETWEEN_SPR_LAYERS * (float)(num2 - num));
			num++;
		}
		if (bubble_go != null)
		{
			float num3 = 0f;
			num3 = ((!(_bubble_spr_name == TUTORIAL_ARROW_NAME)) ? ((!(bubble_custom_z != 0f)) ? (my_z - DIST_BETWEEN_SPR_LAYERS) : bubble_custom_z) : (-10));
			bubble_go.transform.position = new Vector3(bubble_go.transform.position.x, bubble_go.transform.position.y, num3 - 0.0001f);
		}
		if (text_go != null)
		{
			text_go.transform.position = new Vector3(text_go.transform.position.x, text_go.transform.position.y, my_z - DIST_BETWEEN_SPR_LAYERS);
		}
	}

	/// <summary>
	/// Runs once per object. The bubble is created hidden and is parented only if layer sprites
	/// already exist; otherwise OnAnimationChanged parents it later. The text prefab is loaded once
	/// and shared by every instance.
	/// </summary>
	protected override void InitBubble()
	{
		if (!bubble_go_present)
		{
			GJSpriteStruct gJSpriteStruct = GJex2D.CreateEx2DSprite("Bubble CO #" + id);
			bubble_go = gJSpriteStruct.go;
			bubble_spr = gJSpriteStruct.spr;
			bubble_spr.anchor = exPlane.Anchor.BotCenter;
			bubble_spr.useTextureOffset = false;
			bubble_go_present = true;
			bubble_go.GetComponent<Renderer>().enabled = false;
			bubble_visible = false;
			if (spr.Count > 0)
			{
				bubble_go.transform.parent = spr[0].transform;
			}
			if (txt_prefab == null)
			{
				txt_prefab = GJCommons.LoadResource<GameObject>(MainGame.prefs.bonus_prefab_name);
				MainGame.FixTextPrefab(txt_prefab);
			}
			if (need_text)
			{
				text_go = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)txt_prefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
				text_spr = text_go.GetComponent<exSpriteFont>();
				text_go.GetComponent<Renderer>().enabled = false;
				text_go.name = "Bonus text CO #" + id;
				if (spr.Count > 0)
				{
					text_spr.transform.parent = spr[0].transform;
					text_spr.transform.localPosition = new Vector3(0, 0, text_spr.transform.localPosition.z);
				}
			}
			if (bubble_go == null)
			{
				Debug.LogError("Couldn't init bubble! It is impossable.");
			}
			else
			{
				UpdateBubblePos();
			}
		}
	}

	protected override int GetFlipSign()
	{
		// -1 when the sprites are drawn mirrored, so bubble x offsets can be reflected.
		bool flag = co.mirrored_rotations && _rotation != 0 || _flipped;
		return (!flag) ? 1 : (-1);
	}

	/// <summary>
	/// An object whose co.id equals CityObject.CASTLE_CO_ID gets a fixed local bubble position and
	/// has its bubble created if missing. co id 9104 also gets a fixed position.
	/// </summary>
	public override void UpdateBubblePos()
	{
		if (co.id == CityObject.CASTLE_CO_ID)
		{
			if (bubble_spr == null)
			{
				InitBubble();
			}
			bubble_spr.transform.localPosition = new Vector3(65f, -73f, -0.1f);
		}
		else if (!(bubble_spr == null) && !RuntimeServices.EqualityOperator(current_rt, null))
		{
			if (co.id == 9104)
			{
				bubble_spr.transform.localPosition = new Vector3(0f, -150f, -200f);
				return;
			}
			Vector2 bubbleOffset = GetBubbleOffset();
			// x = (bubble_pos.x + offset_x) × flip sign and y = -bubble_pos.y - offset_y, keeping
			// z. For example, bubble_pos (10, 40) with offset (5, 20) while flipped gives (-15,
			// -60).
			bubble_spr.transform.localPosition = new Vector3((bubbleOffset.x + (float)current_rt.offset_x) * (float)GetFlipSign(), (0f - bubbleOffset.y) - (float)current_rt.offset_y, bubble_spr.transform.localPosition.z);
		}
	}

	public override Vector2 GetBubbleOffset()
	{
		return current_rt.bubble_pos;
	}

	public override Vector2 spr_0_offset
	{
		get
		{
			return new Vector2(cur_anim.layers[0].x, cur_anim.layers[0].y);
		}
	}

	public override Vector2 bubble_pos
	{
		get
		{
			// Any exception while reading the bubble transform yields the zero vector.
			try
			{
				return bubble_spr.transform.position;
			}
			catch (Exception)
			{
				return Vector2.zero;
			}
		}
	}

	public override float GetParticlesZ()
	{
		// Half a layer step below the base depth.
		return GetZ() - DIST_BETWEEN_SPR_LAYERS / 2f;
	}

	public override void InstantiateParticleEffects(Vector2 coords)
	{
		cur_coords = coords;
		// An animation name containing "-" selects effects whose names contain "Build". One
		// containing "tending" selects effects whose names contain "Tending".
		InstantiateParticleEffectsFP(cur_anim_name.IndexOf("-") != -1, current_rt, fxs, new Vector3(coords.x, coords.y, GetParticlesZ()), true, this, cur_anim_name.IndexOf("tending") != -1);
	}

	/// <summary>
	/// Spawns the effects at the origin, then UpdateEffectsPos moves them by the offset to the
	/// first sprite.
	/// </summary>
	public override void InstantiateParticleEffects()
	{
		InstantiateParticleEffects(Vector2.zero);
		UpdateEffectsPos();
	}

	/// <summary>
	/// These static overloads pass no owner and no flip, so _particle_fx_enabled is not consulted.
	/// </summary>
	public static void InstantiateParticleEffects(GJIsoObjectRotation current_rt, List<GJParticleEffect> fxs, Vector3 coords)
	{
		InstantiateParticleEffectsFP(false, current_rt, fxs, coords, false, null, false);
	}

	public static void InstantiateParticleEffects(bool trans_phase, GJIsoObjectRotation current_rt, List<GJParticleEffect> fxs, Vector3 coords)
	{
		InstantiateParticleEffectsFP(trans_phase, current_rt, fxs, coords, false, null, false);
	}

	public static void InstantiateParticleEffects(bool trans_phase, GJIsoObjectRotation current_rt, List<GJParticleEffect> fxs, Vector3 coords, bool flip, GJIsoCityObject co)
	{
		InstantiateParticleEffectsFP(trans_phase, current_rt, fxs, coords, flip, co, false);
	}

	/// <summary>
	/// Existing effects are destroyed first, so each call replaces the set. An effect is spawned
	/// only when its Build and Tending name markers both match the requested phase. Ordinary
	/// effects are also skipped when the owner's _particle_fx_enabled is false. Positions are
	/// shifted by the rotation offset, with y subtracted.
	/// </summary>
	private static void InstantiateParticleEffectsFP(bool trans_phase, GJIsoObjectRotation current_rt, List<GJParticleEffect> fxs, Vector3 coords, bool flip, GJIsoCityObject co, bool tend_phase)
	{
		KillParticleEffects(fxs);
		if (current_rt.particle_fx.Count == 0)
		{
			return;
		}
		// Requires a non-null owner. Entering the tending phase re-enables ordinary effects for
		// later spawns.
		if (tend_phase)
		{
			co._particle_fx_enabled = true;
		}
		foreach (GJParticleEffectDescription item in CollectionViews.GetArray<GJParticleEffectDescription>(current_rt.particle_fx))
		{
			GJParticleEffectDescription gJParticleEffectDescription = item;
			if (RuntimeServices.EqualityOperator(gJParticleEffectDescription, null))
			{
				Debug.LogError("null particle effect at house " + co);
				continue;
			}
			bool flag = gJParticleEffectDescription.name.IndexOf("Build") != -1;
			bool flag2 = gJParticleEffectDescription.name.IndexOf("Tending") != -1;
			if (flag != trans_phase || flag2 != tend_phase)
			{
				continue;
			}
			if (!flag2 && !flag && co != null && !co._particle_fx_enabled)
			{
				continue;
			}
			GJParticleEffect gJParticleEffect = new GJParticleEffect(gJParticleEffectDescription, new Vector3(coords.x + (float)current_rt.offset_x, coords.y - (float)current_rt.offset_y, coords.z));
			if (flip)
			{
				// Mirrored objects at a non-zero rotation flip the effect around a point shifted
				// by half the first sprite's width minus offset_x.
				bool flag3 = co.co.mirrored_rotations && co.rotation > 0;
				if (co.spr.Count > 0)
				{
					gJParticleEffect.SetFlip(flag3, (!flag3) ? 0 : (co.spr[0].width / 2 - current_rt.offset_x));
				}
			}
			fxs.Add(gJParticleEffect);
		}
	}

	/// <summary>
	/// Moves each effect by the difference between (x, y) and cur_coords, then records (x, y) even
	/// when there are no effects.
	/// </summary>
	public override void UpdateParticleEffectsPosition(float x, float y)
	{
		if (fxs.Count != 0)
		{
			foreach (GJParticleEffect fx in CollectionViews.GetArray<GJParticleEffect>(fxs))
			{
				float num = fx.go.transform.position.x + (x - cur_coords.x);
				Vector3 position = fx.go.transform.position;
				position.x = num;
				fx.go.transform.position = position;
				float num3 = fx.go.transform.position.y + (y - cur_coords.y);
				Vector3 position2 = fx.go.transform.position;
				position2.y = num3;
				fx.go.transform.position = position2;
			}
		}
		cur_coords = new Vector2(x, y);
	}

	public override void KillParticleEffects()
	{
		if (fxs.Count != 0)
		{
			KillParticleEffects(fxs);
		}
	}

	public static void KillParticleEffects(List<GJParticleEffect> fxs)
	{
		foreach (GJParticleEffect item in CollectionViews.GetArray<GJParticleEffect>(fxs))
		{
			item.Destroy();
		}
		fxs.Clear();
	}

	/// <summary>
	/// At time 0 the cosine is 1, so the result is 7 × zoom × retina factor, swinging between plus
	/// and minus that value.
	/// </summary>
	public static float GetBubbleY()
	{
		return Mathf.Cos(GJCommon.ticks_in_seconds * BUBBLE_WAVING_SPEED) * BUBBLE_WAVING_AMPLITUDE * GJIsoEngine.GetZoomFactor() * GlobalPrefs.retina_factor;
	}

	public override void Update()
	{
		bool flag = false;
		// Animation only advances while at least one layer is visible.
		for (int num = spr.Count - 1; num >= 0; num--)
		{
			if (spr[num].isVisible)
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			if (anim.playing && anim.is_anim && anim.Step())
			{
				UpdateAnimationFrames();
			}
			if (anim.do_play_anim_after_end && anim.IsReachedEnd())
			{
				PlayAnimation(anim.anim_link.play_after_end);
			}
		}
		if (bubble_go_present && bubble_visible && !(bubble_go == null))
		{
			if (!bubbles_enabled)
			{
				if (bubble_enabled_vis)
				{
					bubble_spr.GetComponent<Renderer>().enabled = (bubble_enabled_vis = false);
				}
			}
			else if (!bubble_enabled_vis)
			{
				bubble_spr.GetComponent<Renderer>().enabled = (bubble_enabled_vis = true);
			}
		}
		if (!temporary_disabled && animating_alpha)
		{
			// Progress is elapsed time over duration: a fade over 2 s that is 1 s in passes 0.5.
			// The fade ends once progress reaches 1. It is not applied while temporary_disabled,
			// but elapsed time still counts from the start.
			float num2 = (GJCommon.ticks_in_seconds - animating_alpha_time_start) / animating_alpha_time_len;
			alpha = GJTween.GetLinearTween(animating_alpha_from, animating_alpha_to, num2);
			if (!(num2 < 1f))
			{
				animating_alpha = false;
			}
		}
		if (playing_fx == 0 || temporary_disabled)
		{
			return;
		}
		float num3 = GJCommon.ticks_in_seconds - playing_fx_time_start;
		int num4 = playing_fx;
		if (num4 == FX_CLICK_BOUNCE)
		{
			if (!(num3 <= CLICK_BOUNCE_TIME_SECS))
			{
				playing_fx = 0;
				tint = Color.white;
				SetTendingMode(true);
				return;
			}
			// t runs 0..1 over 0.2 s, and the brightness sin((0.8t + 0.1) × 0.81π) + 1 goes from
			// about 1.25 at t = 0 up to 2 near t ≈ 0.65 and down to about 1.75 at t = 1. When time
			// is up, the tint goes to white and then to the tending tint of 1.5.
			float num6 = num3 / CLICK_BOUNCE_TIME_SECS;
			float num7 = Mathf.Sin((num6 * 0.8f + 0.1f) * (float)Math.PI * 0.81f) + 1f;
			Color color = new Color(num7, num7, num7);
			tint = color;
		}
	}

	public override float scale
	{
		get
		{
			return _scale;
		}
		set
		{
			// Rescaling can shift sprites, so each one is moved back to the position recorded in
			// spr_coords.
			Vector2 vector = new Vector2(value, value);
			_scale = value;
			int count = spr.Count;
			for (int i = 0; i < count; i++)
			{
				GJSprite gJSprite = spr[i];
				gJSprite.scale = vector;
				Vector3 position = gJSprite.transform.position;
				position.x = spr_coords[i].x;
				gJSprite.transform.position = position;
				Vector3 position2 = gJSprite.transform.position;
				position2.y = spr_coords[i].y;
				gJSprite.transform.position = position2;
			}
		}
	}

	public override object tint
	{
		set
		{
			// Only RGB is replaced, and each sprite's alpha is kept.
			Color color = (Color)value;
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				item.color = new Color(color.r, color.g, color.b, item.color.a);
			}
		}
	}

	public override bool PlayAnimation(string name)
	{
		int result;
		// Asking for the current name returns false and restarts nothing. An empty name replays
		// the current name, so PlayAnimation() restarts the current animation.
		if (name == cur_anim_name)
		{
			result = 0;
		}
		else
		{
			if (name == string.Empty)
			{
				name = cur_anim_name;
			}
			GJIsoObject gJIsoObject = cur_co;
			// The name is stored before the lookup, so a failed name is kept and an identical
			// later call returns false at once.
			cur_anim_name = name;
			if (!RuntimeServices.EqualityOperator(cur_co, gJIsoObject))
			{
				UpdateSprite();
			}
			// A "-" in the name marks a phase-change animation, which also selects Build effects
			// in InstantiateParticleEffects.
			playing_changing_animation = name.IndexOf("-"[0]) != -1;
			GJIsoObjectAnimation animationByName = current_rt.GetAnimationByName(name);
			if (RuntimeServices.EqualityOperator(animationByName, null))
			{
				Debug.LogError("PlayAnimation: couldn't find animation '" + name + ((!RuntimeServices.EqualityOperator(cur_co, null)) ? ("' in object id #" + cur_co.id + ", name: " + cur_co.name) : "', cur_co = NULL"));
				result = 0;
			}
			else
			{
				cur_anim = animationByName;
				anim.Init(cur_anim);
				anim.playing = true;
				ResetAnimation();
				OnAnimationChanged();
				result = 1;
			}
		}
		return result != 0;
	}

	public override void PlayAnimation()
	{
		PlayAnimation(string.Empty);
	}

	/// <summary>
	/// Looks for an animation named "from-to", for example "a-b", and falls back to plain phase_to
	/// when the rotation has none.
	/// </summary>
	public override void PlayPhaseChangeAnimation(string phase_from, string phase_to)
	{
		string name = phase_from + "-" + phase_to;
		Debug.Log("PlayPhaseChangeAnimation: " + name);
		GJIsoObjectAnimation animationByName = current_rt.GetAnimationByName(name);
		if (RuntimeServices.EqualityOperator(animationByName, null))
		{
			PlayAnimation(phase_to);
		}
		else
		{
			PlayAnimation(name);
		}
	}

	public override GJIsoLayerDescription layer
	{
		// Looked up once from co.layer and cached. A failed lookup is not cached, so it is retried
		// on the next read.
		get
		{
			GJIsoLayerDescription result;
			if (!RuntimeServices.EqualityOperator(_layer, null))
			{
				result = _layer;
			}
			else if (RuntimeServices.EqualityOperator(co, null))
			{
				Debug.LogError("CO is null at GJIsoCityObject id " + id);
				result = null;
			}
			else
			{
				_layer = GJIsoEngine.GetLayerDescriptionByID(co.layer);
				if (RuntimeServices.EqualityOperator(_layer, null))
				{
					Debug.LogError("No layer at GJIsoCityObject id " + id + ", name: " + co.name);
				}
				result = _layer;
			}
			return result;
		}
	}

	protected override GJIsoObject cur_co
	{
		get
		{
			return co;
		}
	}

	public override Vector2 GetGraphicCoords()
	{
		return GJIsoEngine.GetMe().GetIsoCoords(x, y);
	}

	/// <summary>
	/// With mirrored rotations only 0 and 1 are accepted; otherwise any value at or past the
	/// rotation count becomes 0, so 3 with three rotations gives 0. UpdateSprite resets playback,
	/// and PlayAnimation() then restarts the current animation name in the new rotation. With no
	/// cur_co or rotations, only _rotation is stored.
	/// </summary>
	public override void SetRotation(int value)
	{
		_rotation = value;
		if (!(RuntimeServices.EqualityOperator(cur_co, null) || RuntimeServices.EqualityOperator(cur_co.rotations, null)))
		{
			if (co.mirrored_rotations)
			{
				if (value >= 2)
				{
					_rotation = 0;
				}
			}
			else if (value >= cur_co.rotations.Count)
			{
				_rotation = 0;
			}
			UpdateSprite();
			if (RuntimeServices.EqualityOperator(cur_co, null))
			{
				Debug.LogError("CO is null at SetRotation, id = " + id + ", rotation = " + _rotation);
			}
			PlayAnimation();
			UpdateAnimationFrames();
		}
	}

	public override bool IsClickablePoint(int x, int y)
	{
		// A rotation without hit polygons counts every point as clickable.
		if (current_rt.hitzone_polygons.Count == 0)
		{
			return true;
		}
		foreach (GJPolygon item in CollectionViews.GetArray<GJPolygon>(current_rt.hitzone_polygons))
		{
			if (item.IsPointInside(x, y))
			{
				return true;
			}
		}
		return false;
	}

	public override void SetTendingMode(bool is_tending)
	{
		// Tending brightens RGB by 1.5, and alpha is kept by the tint setter.
		tint = ((!is_tending) ? Color.white : new Color(1.5f, 1.5f, 1.5f));
	}

	public override void DoClickBounce()
	{
		playing_fx = FX_CLICK_BOUNCE;
		playing_fx_time_start = GJCommon.GetTicksInSeconds();
	}

	public override float x_offset
	{
		get
		{
			return _x_offset;
		}
		// Moves sprites by the change in offset: going from 0 to 10 shifts them +10, and then from
		// 10 to 4 shifts them -6.
		set
		{
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				float num = item.transform.position.x + (value - _x_offset);
				Vector3 position = item.transform.position;
				position.x = num;
				item.transform.position = position;
			}
			_x_offset = value;
		}
	}

	public override float y_offset
	{
		get
		{
			return _y_offset;
		}
		set
		{
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				float num = item.transform.position.y + (value - _y_offset);
				Vector3 position = item.transform.position;
				position.y = num;
				item.transform.position = position;
			}
			_y_offset = value;
		}
	}

	public override float scale_x
	{
		get
		{
			return spr[0].scale.x;
		}
		set
		{
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				Vector3 itemScale = item.scale;
				itemScale.x = value;
				item.scale = itemScale;
			}
		}
	}

	public override float scale_y
	{
		get
		{
			return spr[0].scale.y;
		}
		set
		{
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				Vector3 itemScale = item.scale;
				itemScale.y = value;
				item.scale = itemScale;
			}
		}
	}

	/// <summary>
	/// Sets every present bubble's scale to the current zoom factor on both axes.
	/// </summary>
	public static void UpdateAllBubbledObjects()
	{
		Vector2 val = new Vector2(GJIsoEngine.GetZoomFactor(), GJIsoEngine.GetZoomFactor());
		foreach (GJIsoCityObject bubbled_object in CollectionViews.GetArray<GJIsoCityObject>(bubbled_objects))
		{
			GJIsoCityObject gJIsoCityObject = bubbled_object;
			if (!gJIsoCityObject.bubble_go_present)
			{
				continue;
			}
			gJIsoCityObject.bubble_spr.scale = val;
		}
	}

	public override object alpha
	{
		set
		{
			// Applies the frame alpha times the new value to each layer. Unlike
			// UpdateAnimationFrames, it ignores temporary_disabled.
			cur_alpha = RuntimeServices.UnboxSingle(value);
			int num = 0;
			foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
			{
				GJSprite gJSprite = item;
				GJIsoObjectFrame gJIsoObjectFrame = anim.anim_link.layers[num].frames[anim.layer_frame[num]];
				gJSprite.color = new Color(gJSprite.color.r, gJSprite.color.g, gJSprite.color.b, gJIsoObjectFrame.GetAlpha() * cur_alpha);
				num++;
			}
		}
	}

	public override void SetVisible(bool value)
	{
		base.SetVisible(value);
		foreach (GJSprite item in CollectionViews.GetArray<GJSprite>(spr))
		{
			item.SetVisible(value);
		}
	}

	/// <summary>
	/// Update applies the fade each frame, starting from the current time.
	/// </summary>
	public override void StartAlphaAnimation(float from, float to, float seconds)
	{
		animating_alpha = true;
		animating_alpha_from = from;
		animating_alpha_to = to;
		animating_alpha_time_start = GJCommon.ticks_in_seconds;
		animating_alpha_time_len = seconds;
	}

	public override GJIsoObjectRotation GetCurrentRealRotation()
	{
		// Same choice as current_rot: mirrored objects use rotation 0, and others use the stored
		// rotation.
		return (!co.mirrored_rotations) ? co.rotations[_rotation] : co.rotations[0];
	}

	public override void ScrollMapToMe(Boo.Lang.ICallable on_scroll_done_listener)
	{
		// The camera target is the first sprite's position, truncated to integers.
		GJIsoMouseInput.CameraAutoMove((int)spr[0].transform.position.x, (int)spr[0].transform.position.y, on_scroll_done_listener);
	}

	public override void ScrollMapToMe()
	{
		ScrollMapToMe(null);
	}

	public override void UnClick()
	{
		// Only a clicked object is unclicked, and doing so also hides its tutorial arrow.
		if (_is_clicked)
		{
			base.UnClick();
			HideTutorialArrow();
		}
	}

	public static void HideCurrentTutorialArrow()
	{
		// Works on a copy because each HideTutorialArrow removes its object from
		// cur_tutorial_arrow.
		if (cur_tutorial_arrow.Count != 0)
		{
			List<GJIsoCityObject> list = new System.Collections.Generic.List<GJIsoCityObject>();
			foreach (GJIsoCityObject item in CollectionViews.GetArray<GJIsoCityObject>(cur_tutorial_arrow))
			{
				list.Add(item);
			}
			foreach (GJIsoCityObject item2 in CollectionViews.GetArray<GJIsoCityObject>(list))
			{
				item2.HideTutorialArrow();
			}
			cur_tutorial_arrow.Clear();
		}
	}

	public override void HideTutorialArrow()
	{
		// Clearing the bubble also removes whatever other bubble the object had.
		if (showing_tutorial_arrow)
		{
			SetBubble(string.Empty);
			showing_tutorial_arrow = false;
			cur_tutorial_arrow.Remove(this);
			Fairy.Hide();
		}
	}

	public override void ShowTutorialArrow()
	{
		ShowTutorialArrow(true);
	}

	public override void ShowTutorialArrow(bool hide_previous, Vector2 force_coords)
	{
		// No-op while an arrow is already shown. A zero force_coords puts the arrow bubble on this
		// object; any other value shows a GUI arrow at those coordinates instead. Clearing
		// do_not_change_bubble first lets SetBubble apply the arrow sprite.
		if (!showing_tutorial_arrow)
		{
			if (hide_previous)
			{
				HideCurrentTutorialArrow();
			}
			showing_tutorial_arrow = true;
			cur_tutorial_arrow.Add(this);
			do_not_change_bubble = false;
			if (force_coords == Vector2.zero)
			{
				SetBubble(TUTORIAL_ARROW_NAME);
			}
			else
			{
				GameGUI.ShowTutorialArrowCoords(force_coords, "u");
			}
			Fairy.OrbitAround(this);
		}
	}

	public override void ShowTutorialArrow(bool hide_previous)
	{
		ShowTutorialArrow(hide_previous, Vector2.zero);
	}

	public override string ToString()
	{
		return "[GJIsoCityObject id=" + id + ", xy: " + _x + ", " + _y + "]";
	}

	public override GJIsoObjectRotation current_rot
	{
		get
		{
			return co.rotations[(!co.mirrored_rotations) ? rotation : 0];
		}
	}

	public override int quick_sort_value
	{
		get
		{
			// Orders by y and then x: x = 3, y = 2 gives 1000003.
			return (int)((float)y * 500000f + (float)x);
		}
	}

	public override exAtlas atlas
	{
		get
		{
			return cur_co.atlas;
		}
	}

	public override Texture texture
	{
		get
		{
			return current_rt.texture;
		}
	}

	public override float GetZ()
	{
		return my_z;
	}
}
