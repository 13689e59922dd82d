using UnityEngine;
using System;
using System.Collections.Generic;
using Boo.Lang;

/// <summary>
/// Layout and display state for one menu element. Serialized fields are the saved scene data;
/// NonSerialized fields are runtime state rebuilt after load.
/// </summary>
[Serializable()]
public class SOLRADORElement
{			
	public int align_hor;			
	public int align_vert;			
	public float spacing_hor;		
	public float spacing_vert;		
	
	[NonSerialized()] private Texture _texture;				
	/// <summary>
	/// Both current scales start at 1 and are not saved, so a loaded element draws unscaled until
	/// code sets scale_x or scale_y.
	/// </summary>
	[NonSerialized()] private float _scale_x = 1.0f;						// Current scale: this may differ from scale! Since it may be changed by code.
	[NonSerialized()] private float _scale_y = 1.0f;						
	[NonSerialized()] private SOLRADORElement _parent;
	[NonSerialized()] private bool _visible = true;					
	
	[NonSerialized()] public bool blinking;
	
	/// <summary>
	/// Saved with the element, unlike the runtime _visible flag below.
	/// </summary>
	public bool _visible_in_editor = true;									// Temporarily set to false by editor to avoid multiple usage of texture memory for drawn scenes.
	public float rotation;
	public float scale = 1.0f;				
	public int type = 1;		
	public int parent_id = -1;				
	public string name = string.Empty;				
	/// <summary>
	/// The constructor gives a random id, and Create redraws it until it does not clash within the
	/// scene.
	/// </summary>
	public int id;								// id is unique positive number for element. Generated when element is added to scene.
	private SOLRADORScene scene;
	
	public int hitzone_type;					// Used when clipping is assigned to element.
	public int hitzone_x;						// Either box clip (x,y,w,h) or shape keypoints (x1,y1,x2,y2, ... ,x8,y8);
	public int hitzone_y;
	public int hitzone_w;
	public int hitzone_h;
	
	
	public int text_width = 120;
	public int text_height = 30;
	public bool is_text_field;
	/// <summary>
	/// Holds a horizontal value (0..2) plus a vertical value (0, 100 or 200). Code that needs only
	/// the horizontal part reads txt_align % 10.
	/// </summary>
	public int txt_align = TXT_ALIGN_CENTER;
	public GameObject txt_prefab;
	public string txt_prefab_name = string.Empty;		// Resource name used to locate resource at runtime. This is set after loading scene.
	public GJTextFieldProperties txt_properties;
	
	
		
	[SerializeField]	private string _texture_name;							// Obsolete: left for compatibility with older save files.
	[SerializeField]	private string _texture_path;
	
	
	public int texture_width;
	public int texture_height;
	public float z_offset;
		
	public bool hightlight_when_clicked;
	public bool mirror_h;
	
	public bool has_retina = true;									// Do element look better with Retina textures
	public bool is_group;											// Groups are used as stubs for scenes
	
	[NonSerialized()] public string overload_texture;
	[NonSerialized()]	public exAtlas overload_atlas;
	[NonSerialized()]	public string cur_group_name = string.Empty;
	
	// Animation:
	[NonSerialized()]	protected float _anim_dx;									// Calculated animation delta position + some user custom offset
	[NonSerialized()]	protected float _anim_dy;
	[NonSerialized()]	protected float _anim_alpha = 1.0f;									// Animated alpha: 0 .. 1
	
	// Last calculated draw (x,y)
	[NonSerialized()]	public GameObject go;
	[NonSerialized()]	public exSprite	spr;
	[NonSerialized()]	public Transform transform;
	[NonSerialized()]	public GJTextField txt;
		
	[NonSerialized()]	public int def_x;
	[NonSerialized()]	public int def_y;
	
	[NonSerialized()]	public ICallable listener_click;
	[NonSerialized()]	public bool listener_only_once;
	
	[NonSerialized()]	public ICallable listener_mouse_down;
	
	[NonSerialized()]	private int _layer;
	
	[NonSerialized()]	public int cur_x;										// last applied position to go
	[NonSerialized()]	public int cur_y;			
	
	[NonSerialized()]	public float txt_initial_dy;							// Text's initial offset above the bottom edge. Used to compensate scaling.
	
	[NonSerialized()]	public int user_dx;
	[NonSerialized()]	public int user_dy;		
	
	[NonSerialized()]	public int global_id;									// Automatically-generated ID, used for global actions
	[NonSerialized()]	public int additional_fx_playing;
	[NonSerialized()]	public float additional_fx_total_time;
	[NonSerialized()]	public float additional_fx_start_time;
	
	[NonSerialized()]	public int atlas_idx = -1;
	
	/// <summary>
	/// Use the cached texture if it was already loaded.
	/// </summary>
	[NonSerialized()]	public bool reuse = true;								// Use cached texture if it was already loaded
						
	
	// What part of the element answers taps (hitzone_type): none, the sprite's rectangle, the
	// custom rectangle hitzone_x/y/w/h, or the circle of radius hitzone_h around hitzone_x/y.
	public const int HITZONE_NONE = 0;
	public const int HITZONE_INHERIT_SPRITE = 1;
	public const int HITZONE_CUSTOM = 2;
	public const int HITZONE_ROUND = 3;
	
	// text may be placed based on center or left or right boundary or align
	[NonSerialized()] public static int TXT_ALIGN_LEFT = 0;				// left
	[NonSerialized()] public static int TXT_ALIGN_CENTER = 1;				// center
	[NonSerialized()] public static int TXT_ALIGN_RIGHT = 2;				// right
	
	// vertical alignment. Txt field may also be aligned vertically, but space consumption is not calculated. Simply, the txt field may emit multi-line image.
	//      txt field aligned to left-middle = TXT_ALIGN_LEFT + TXT_VALIGN_MIDDLE = 0 + 100 = 100
	//      txt field aligned to center-top = TXT_ALIGN_CENTER + TXT_VALIGN_TOP = 1 + 0 = 1
	[NonSerialized()] public static int TXT_VALIGN_TOP = 0;
	[NonSerialized()] public static int TXT_VALIGN_MIDDLE = 100;
	[NonSerialized()] public static int TXT_VALIGN_BOTTOM = 200;

	public SOLRADORElement() {
		// Element has random ID until it is added to scene
		this.GenerateRandomID();
	}
	
	////////////////////////////////////////////
	// Fields and properties: 
	////////////////////////////////////////////

	public static int AFX_GLOW = 1;			// Glow item while clicked
	public static int AFX_UNGLOW = 2;		// Turn off glow effect

	/// <summary>
	/// Shared by all scenes. PlayGlowEffect appends to it and nothing here removes entries, so the
	/// same element can be listed more than once.
	/// </summary>
	public static System.Collections.Generic.List<SOLRADORElement> glown_elemets = new System.Collections.Generic.List<SOLRADORElement>();
	
	// Returns texture name of element
	public virtual string texture_name
	{
		get {return _texture_name;}
		protected set {_texture_name = value;}
	}

	public virtual string texture_path
	{
		get {return _texture_path;}
		set {_texture_path = value;}
	}
	
	// Returns texture itself of element
	public virtual Texture texture
	{
		get {return _texture;}
		
		set 
		{
			_texture = value;
			// A null texture stores an empty name. width and height test for that empty name and
			// fall back to the 30 pixel placeholder size.
			_texture_name = value != null ? value.name : string.Empty;
			
			// Calculate texture size
			if(value != null)
			{
				// With retina, the stored size is in base units. For example, with multiplier 2, a
				// 200x100 texture is stored as 100x50. width and height multiply by the multiplier
				// again.
				texture_height = (int)(has_retina ? value.height / SOLRADOREngine.multiplier : value.height);
				texture_width = (int)(has_retina ? value.width / SOLRADOREngine.multiplier : value.width);
			}
		}
		
	}
	
	// Returns scale_x of element (optionally in stretched width)
	// But actually this scale is taken into account only when texture is ready
	// Note that scale = scale_x if both scale_x and scale_y are the same. This is done for backward compatibility
	public virtual float scale_x
	{
		get {return _scale_x;}
		set 
		{
			_scale_x = value;
			// Vector2 is a struct, so the value is copied out, changed and assigned back. Setting
			// this requires spr to be non-null.
			Vector2 spr_scale = spr.scale;
			spr_scale.x = value;
			spr.scale = spr_scale;
		}
	}
	
	public virtual float scale_y
	{
		get {return _scale_y;}
		set 
		{
			_scale_y = value;
			Vector2 spr_scale = spr.scale;
			spr_scale.y = value;
			spr.scale = spr_scale;
		}
	}
	
	// Returns center point of this element.
	public virtual Vector2 GetCenterPoint()
	{
		// Uses the transform's Y-up world space, hence -height / 2. This differs from the y-down
		// screen space of GetY.
		return (Vector2)(transform.position + (Vector3)new Vector2(width / 2, -height / 2));
	}
	
	// Returns full copy of this GUIElement
	public virtual SOLRADORElement Clone()
	{
		// Runtime state is not copied: game objects, listeners, animation offsets, current scales
		// and visibility. The id is copied, so the clone shares the source's id until it is given
		// a new one.
		SOLRADORElement e = new SOLRADORElement();		
		
		e.align_hor = this.align_hor;		
		e.align_vert = this.align_vert;      
		e.spacing_hor = this.spacing_hor;      
		e.spacing_vert = this.spacing_vert;      
		
		// Runs the texture setter, which also sets the name and recalculates the size. The
		// explicit name and size assignments below then overwrite those values with the source's
		// stored ones.
		e.texture = this.texture;				
		e.rotation = this.rotation;
		e.scale = this.scale;					
		e.type = this.type;			
		e.parent_id = this.parent_id;				
		e.name = this.name;					
		e.id = this.id;	
		e.scene = this.scene;						
		e.z_offset = this.z_offset;						
		e.atlas_idx = this.atlas_idx;						
		
		e.is_group = this.is_group;						
		
		e.hitzone_type = this.hitzone_type;					
		e.hitzone_x = this.hitzone_x;						
		e.hitzone_h = this.hitzone_h;						
		e.hitzone_y = this.hitzone_y;						
		e.hitzone_w = this.hitzone_w;								
		
		e.is_text_field = this.is_text_field;						
		e.txt_prefab = this.txt_prefab;			
		e.txt_prefab_name = this.txt_prefab_name;
		e.txt_properties = this.txt_properties;
		e.txt_align = this.txt_align;		
		e.hightlight_when_clicked = this.hightlight_when_clicked;							
							
		e.texture_name = this._texture_name;					
		e.texture_path = this._texture_path;					
		e.texture_height = this.texture_height;					
		e.texture_width = this.texture_width;					
		e.text_height = this.text_height;						
		e.text_width = this.text_width;						
		e.has_retina = this.has_retina;
		
		return e;
	}
				
	protected virtual void GenerateRandomID()
	{
		// Gives an integer in 0..99999998, since the upper bound is exclusive for ints.
		this.id = UnityEngine.Random.Range(0, 99999999);
	}

	public static SOLRADORElement Create(SOLRADORScene scene)
	{
		SOLRADORElement e = new SOLRADORElement();
		e.SetParentScene(scene);
		
		// Generate unique random id
		while (scene.GetElementByID(e.id) != null)
			e.GenerateRandomID();
			
		return e;
	}
	
	public virtual void SetParentScene(SOLRADORScene scene)
	{
		this.scene = scene;
	}
		
	public virtual float x
	{
		get {				
			return GetX();
		}
	}	
	
	public virtual float y
	{
		get {				
			return GetY();
		}
	}	
	
	// Returns position of link for a child element.
	public virtual float GetLinkX(SOLRADORElement child)
	{
		// Link point for a child based on the child's alignment. For example, a centred child of a
		// parent at x=100 with width 60 links at 130.
		float xx = x;
		switch (child.align_hor) 
		{
			case SOLRADOREngine.ALIGN_HOR_CENTER:
				xx = xx + width / 2;
				break;
			case SOLRADOREngine.ALIGN_HOR_RIGHT:
				xx = xx + width;
				break;
		}
		
		return xx;
	}
	
	public virtual float GetLinkY(SOLRADORElement child)
	{
		float yy = y;
		switch (child.align_vert) 
		{
			case SOLRADOREngine.ALIGN_VERT_MIDDLE:
				yy = yy + height / 2;
				break;
			case SOLRADOREngine.ALIGN_VERT_BOTTOM:
				yy = yy + height;
				break;
		}
		
		return yy;
	}

	// Returns absolute x point of element taking parent's position into account
	protected virtual float GetX()
	{				
		// User offsets are in base units and are scaled by the multiplier. Values are truncated to
		// whole pixels before they are added.
		int anim_dx = (int)((GetAnimDX() + user_dx) * SOLRADOREngine.multiplier);
		int spacing_hor_i = (int)(spacing_hor * SOLRADOREngine.multiplier);
		
		// Falls back to screen placement when the parent id cannot be found in the scene.
		SOLRADORElement parent = parent_id != SOLRADOREngine.GUIITEM_NO_PARENT ? this.parent : null;
		
		if (parent_id == SOLRADOREngine.GUIITEM_NO_PARENT || parent == null)
		{
			// use screen for calculation
			switch (align_hor) 
			{
				case SOLRADOREngine.ALIGN_HOR_LEFT:
					return spacing_hor_i + anim_dx;
				case SOLRADOREngine.ALIGN_HOR_CENTER:
					// Screen space, y down. For example, screen width 1024, width 200 and spacing
					// 10 give 412 + 10 = 422.
					return Mathf.Round((GlobalPrefs.screen_width - width) / 2) + spacing_hor_i + anim_dx;
				case SOLRADOREngine.ALIGN_HOR_RIGHT:
					return GlobalPrefs.screen_width - spacing_hor_i - width + anim_dx;
				default:
					return Mathf.Round((GlobalPrefs.screen_width - width) / 2) + spacing_hor_i + anim_dx;
			}
		}
		else
		{
			// use parent for calculations
			int W = this.width;
			
			switch (align_hor) 
			{
				case SOLRADOREngine.ALIGN_HOR_LEFT:
					// Relative to a parent, LEFT puts this element outside the parent's left edge,
					// to its left. RIGHT puts it past the right edge, and CENTER centres it on the
					// parent. Spacing pushes away from the parent.
					return parent.x - spacing_hor_i - W + anim_dx;
				case SOLRADOREngine.ALIGN_HOR_CENTER:
					// (parent.width - W) / 2 is integer division, so the value is already floored
					// before Mathf.Round.
					return parent.x + Mathf.Round((parent.width - W) / 2) + spacing_hor_i + anim_dx;
				case SOLRADOREngine.ALIGN_HOR_RIGHT:
					return parent.x + parent.width + spacing_hor_i + anim_dx;
				default:
					return parent.x - spacing_hor_i - W + anim_dx;
			}
		}	
	}
	
	public virtual float GetY()
	{				
		int anim_dy = (int)((GetAnimDY() + user_dy) * SOLRADOREngine.multiplier);
		int spacing_vert_i = (int)(spacing_vert * SOLRADOREngine.multiplier);
		
		SOLRADORElement parent = parent_id != SOLRADOREngine.GUIITEM_NO_PARENT ? this.parent : null;
		
		if (parent_id == SOLRADOREngine.GUIITEM_NO_PARENT || parent == null)
		{
			// use screen for calculation
			switch (align_vert) 
			{
				case SOLRADOREngine.ALIGN_VERT_TOP:
					return spacing_vert_i + anim_dy;
				case SOLRADOREngine.ALIGN_VERT_MIDDLE:
					return Mathf.Round((GlobalPrefs.screen_height - this.height) / 2) + spacing_vert_i + anim_dy;
				case SOLRADOREngine.ALIGN_VERT_BOTTOM:
					return GlobalPrefs.screen_height - spacing_vert_i - this.height + anim_dy;
				default:
					return Mathf.Round((GlobalPrefs.screen_height - this.height) / 2) + spacing_vert_i + anim_dy;
			}
		}
		else
		{
			// use parent for calculations
			int H = this.height;
			
			switch (align_vert) 
			{
				case SOLRADOREngine.ALIGN_VERT_TOP:
					// TOP sits above the parent and BOTTOM sits below it, mirroring the horizontal
					// rules.
					return parent.y - spacing_vert_i - H + anim_dy;
				case SOLRADOREngine.ALIGN_VERT_MIDDLE:
					return parent.y + Mathf.Round((parent.height - H) / 2) + spacing_vert_i + anim_dy;
				case SOLRADOREngine.ALIGN_VERT_BOTTOM:
					return parent.y + parent.height + spacing_vert_i + anim_dy;
				default:
					return parent.y - spacing_vert_i - H + anim_dy;
			}
		}	
	}


	// Returns element's alpha. Calculated according to animation and parent. Used for savemode when fading started objects.
	public virtual float alpha
	{
		get {	
			// Don't take parents alpha into account if scene is not being played, otherwise game objects cannot be seen at savemode.
			return scene.is_playing 
				? (parent != null 
					? GetAlpha() 
					: _anim_alpha) 
				: 1;
		}
	}
	
	protected virtual float GetAlpha()
	{
		return _anim_alpha * parent.alpha;
	}
	
	public virtual float GetAnimDX()
	{
		// When stopped without a custom offset, the offsets saved by _StoreAnimDiffs are used, so
		// elements keep the pose from when playback stopped.
		if (scene.is_playing || scene.has_custom_offset)
			return _anim_dx;
			
		return _anim_stopped_dx;
	}
	
	public virtual float GetAnimDY()
	{
		if (scene.is_playing || scene.has_custom_offset)
			return _anim_dy;
			
		return _anim_stopped_dy;
	}
	
	public virtual float _GetAnimDiffDX()
	{
		return _anim_dx;
	}
	
	public virtual float _GetAnimDiffDY()
	{
		return _anim_dy;
	}
	
	public virtual void _SetAnimDiff(float dx, float dy)
	{
		// Stores the values already multiplied. GetX then multiplies by the multiplier again after
		// adding user_dx.
		_anim_dx = dx * SOLRADOREngine.multiplier;
		_anim_dy = dy * SOLRADOREngine.multiplier;
	}
	
	public virtual void _SetAnimAlpha(float alpha)
	{
		_anim_alpha = alpha;
	}
	
	// Sets both scale_x and scale_y values.
	public virtual object scale_xy
	{			
		// Takes any IConvertible, such as a boxed int, double or numeric string. A value that
		// cannot be converted throws.
		set { this.scale_x = this.scale_y = Convert.ToSingle(value); }
	}
	
	public virtual int width
	{
		get 
		{
			if (is_text_field) 
			{				
				return (int)(text_width * scale_x * SOLRADOREngine.multiplier);
			}
			else if (_texture_name != string.Empty)
			{
				return (int)(texture_width * scale_x * SOLRADOREngine.multiplier);
			}
			else 
			{				
				// Placeholder size when there is neither text nor a texture.
				return 30;
			}
		}
	}
	
	public virtual int height
	{
		get 
		{
			if (is_text_field) 
			{
				return (int)(text_height * scale_y * SOLRADOREngine.multiplier);
			} 
			else if (_texture_name != string.Empty) 
			{
				return (int)(texture_height * scale_y * SOLRADOREngine.multiplier);
			}
			else 
			{
				return 30;
			}		
		}
	}	
	
	public virtual Vector2 spacing_vector
	{		
		get {return new Vector2(this.spacing_hor, this.spacing_vert);}
		set { this.spacing_hor = value.x; this.spacing_vert = value.y; }
	}
	
	public virtual string parent_name
	{
		get 
		{
			if (parent_id == SOLRADOREngine.GUIITEM_NO_PARENT)
				return "[screen]";
				
			SOLRADORElement elem = scene.GetElementByID(parent_id);
			return elem != null ? elem.name : "[not found]";
		}
	}
	
	// This parent is kept in cache
	public virtual SOLRADORElement parent
	{
		get 
		{
			if (parent_id != SOLRADOREngine.GUIITEM_NO_PARENT)
			{
				// The cached parent persists until ChangeParent clears it. A lookup that fails is
				// retried on every access.
				return _parent != null ? _parent : (_parent = scene.GetElementByID(parent_id));
			}
			return null;
		}
	}
		
	public virtual void _CalculateDefOffsets() 
	{						
		// Apply screen offset
		this.def_x = (int)(scene.draw_offset_x + x - GlobalPrefs.screen_width / 2 + scene.scene_anim_x);
		this.def_y = (int)(-(scene.draw_offset_y + y) + GlobalPrefs.screen_height / 2 + scene.scene_anim_y);
		
		// Text field with center align?
		if (this.is_text_field) 
		{
			// Text anchored at centre or right is placed at that point of its box rather than at
			// its left edge.
			int txt_align_lo = txt_align % 10;
			if (txt_align_lo == TXT_ALIGN_CENTER) 
			{
				this.def_x = (int)(def_x + Mathf.Round(width / 2));
			}
			else if (txt_align_lo == TXT_ALIGN_RIGHT) 
			{
				this.def_x = (int)(def_x + Mathf.Round(width));
			}			
		}
	}
	
	public virtual void MoveBy(int dx, int dy)
	{
		def_x += dx;
		def_y += dy;
		
		MoveToDefPos();
	}
	
	private void MoveToDefPos() 
	{
		if (is_text_field) 
		{
			// text

			if (go != null) 
			{
				// Only the text's y includes txt_initial_dy, the world y recorded when the field
				// was created.
				Vector3 pos = go.transform.position;
				pos.x = this.def_x;
				go.transform.position = pos;
				pos = go.transform.position;
				pos.y = this.def_y + txt_initial_dy;
				go.transform.position = pos;
			}
		} 
		else 
		{
			if (spr != null) 
			{
				// image
				Vector3 pos = transform.position;
				// A mirrored image is shifted left by its width plus a fixed shift. A rotation of
				// exactly 90 is lowered by its height.
				pos.x = this.def_x - (mirror_h ? width + SOLRADORScene.MIRROR_H_X_SHIFT : 0);
				transform.position = pos;
				pos = transform.position;
				pos.y = this.def_y - (rotation == 90 ? height : 0);
				transform.position = pos;
			}
		}		
		
		cur_x = def_x;
		cur_y = def_y;
	}
	
	public virtual void _UpdatePosition()
	{
		_CalculateDefOffsets();
		MoveToDefPos();
	}
	
	// Creates tk2dText with def_x, def_y specified.
	public virtual void InstantiateTextField(float z)
	{		
		txt = new GJTextField(this, new Vector3(Mathf.Round(def_x), Mathf.Round(def_y), z), rotation);
		go = txt.go;
		// Records the spawn y. MoveToDefPos later adds it to every def_y, so def_y is applied as
		// an offset from this.
		txt_initial_dy = go.transform.position.y;
		
		// Zero here means no position has been applied yet.
		cur_x = cur_y = 0;		
	}
	
	// Assigns sprite (operates on spr)
	public virtual void SetSprite(string sprite_name, exAtlas atlas)
	{				
		if (spr == null)
		{
			Debug.LogError("ERROR at SOLRADORElement '" + name + "', (scene '" + scene.filename + "'): spr is null");
			return;
		}
		
		if (atlas == null)
		{
			// A null atlas means the atlas already on the sprite is used.
			atlas = spr.atlas;
		}
		
		int sprite_idx = atlas.GetIndexByName(sprite_name);		
		if (sprite_idx == -1) 
		{
			Debug.LogWarning("SOLRADORElement.SetSprite('" + sprite_name + "') error. Sprite not found in atlas '" + atlas.texture.name + "'");
			return;
		}		
		
		try
		{
			spr.SetSprite(atlas, sprite_idx, false);
		}
		catch (Exception e)
		{
			Debug.LogError("ERROR at SOLRADORElement '" + name + "', (scene '" + scene.filename + "'): \n" + e);
		}
	}	
	
	// The same as above. Search atlas automaticaly. Instead we can use AddGameResToLists and atlas_dict preinitialized.
	// atlas_dict may also be specified for better search performance. Otherwise atlas will be searched in SOLRADOREngine.atlas_dict
	public virtual void SetSprite(string sprite_name, GJAtlasDictionary icons_dict)
	{
		if (spr == null)
		{
			Debug.LogError("ERROR at SOLRADORElement '" + name + "', (scene '" + scene.filename + "'): spr is null");
			return;
		}
		
		// Search through default atlas dictionary 
		if (icons_dict == null)
		{
			icons_dict = SOLRADOREngine.atlas_dict;
		}
		
		exAtlas atlas = spr.atlas;
		// Tries the sprite's current atlas first, then the dictionary.
		int sprite_idx = atlas != null ? atlas.GetIndexByName(sprite_name) : -1;

		if (sprite_idx == -1) 
		{
			// Find atlas for this sprite
			atlas = icons_dict.GetAtlasForSprite(sprite_name);
			if (atlas == null)
			{
				Debug.LogWarning("SOLRADORElement.SetSprite('" + sprite_name + "') error. Atlas for sprite was not found.");
				return;
			}			
			
			sprite_idx = atlas.GetIndexByName(sprite_name);
			if (sprite_idx == -1) 
			{
				Debug.LogError("Sprite '" + sprite_name + "' not found in atlas " + atlas.name);
				string s = string.Empty;
									
				int i = -1;
				// A name lookup that fails is followed by a linear scan, which may still find an
				// index. The scan's last match wins.
				foreach(exAtlas.Element e in atlas.elements) 
				{
					i++;
					s += e.name + ", ";
					if (e.name == sprite_name) 
					{
						Debug.Log("Fixing spr");
						sprite_idx = i;
					}
				}
				
				Debug.Log("Elements = " + s);				
				
				Debug.LogError("ERROR at SOLRADORElement '" + name + "', (scene '" + scene.filename + "'):");
				
				if (sprite_idx == -1)
					return;
				
				
			}
		}
		
		try
		{
			spr.SetSprite(atlas, sprite_idx, false);
		}
		catch (Exception e)
		{
			Debug.LogError("ERROR at SOLRADORElement '" + name + "', (scene '" + scene.filename + "'): \n" + e);
		}
	}
	
	// Assigns sprite
	public virtual void SetSpriteFromAtlas(GJAtlasFromWWW atlas)
	{
		if (atlas == null) 
		{
			Debug.LogError("atlas is null at SetSpriteFromAtlas");
			return;
		}
		
		// Always uses the atlas's first sprite and replaces the current scale.
		spr.SetSprite(atlas.atlas, 0, false);
		spr.scale = atlas.scale;
	}
	
	public virtual void SetSprite(string sprite_name)
	{
		SetSprite(sprite_name, null as GJAtlasDictionary);
	}
	
	
	public virtual void SetText(string s)
	{
		if (!is_text_field) 
		{
			return;
		}
		
		try
		{
			if (this.txt == null)
				Debug.LogError("SetText error. Field: " + this.name + ", txt is null, txt prefab: " + this.txt_prefab);
			else
				this.txt.text = s;
		}
		catch(Exception e)
		{
			Debug.LogError("SetText error. Field: " + this.name + ", txt prefab: " + this.txt_prefab + "\n" + e);
		}
	}	
	
	public virtual SOLRADORScene GetParentScene()
	{
		return scene;
	}
	
	public virtual int layer
	{
		get 
		{
			if (go != null) 
			{	
				_layer = go.layer;
			}
			
			return _layer;	
		}
		
		set 
		{				
			_layer = value;
			
			if (go != null) 
			{	
				go.layer = value;
				
				// Layer changes are also applied to the text's child sprite so that camera culling
				// keeps them together.
				tk2dSprite txt_spr = go.GetComponentInChildren(typeof(tk2dSprite)) as tk2dSprite;
				if (txt_spr != null) 
				{
					txt_spr.gameObject.layer = value;
				}
			}
		}	
	}
	
	// Calculates text align id for this element, starting counting from top left angle, row by row.
	// This is used when for setting position on screen or in setup.
	public virtual int txt_align_as_anchor
	{
		get 
		{
			int anchor = -1;
			// Top
			if (txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_TOP)			anchor = 0;
			else if (txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_TOP)	anchor = 1;
			else if (txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_TOP)		anchor = 2;
			// Bottom
			else if (txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_BOTTOM)	anchor = 6;
			else if (txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_BOTTOM)	anchor = 7;
			else if (txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_BOTTOM)	anchor = 8;
			// middle
			else if (txt_align == TXT_ALIGN_LEFT + TXT_VALIGN_MIDDLE)	anchor = 3;
			else if (txt_align == TXT_ALIGN_CENTER + TXT_VALIGN_MIDDLE)	anchor = 4;
			else if (txt_align == TXT_ALIGN_RIGHT + TXT_VALIGN_MIDDLE)	anchor = 5;
			
			return anchor;
		}
	}
	
	public virtual bool visible
	{
		get 
		{	
			return _visible;	
		}
		
		set 
		{	
			_visible = value;
			
			if (go != null) 
			{	
				// Needs a Renderer on go. Without a go, the flag is only stored and is not applied
				// later in this class.
				go.GetComponent<Renderer>().enabled = value;
			}
		}	
	}
	
	// Reparents item, this should be used by editor
	public virtual void ChangeParent(int new_parent_id)
	{
		this.parent_id = new_parent_id;
		this._parent = null; // clear cache
	}
	
	// Returns exSprite or exText of this element
	public virtual exPlane plane
	{
		get 
		{
			// For a text field this needs txt to be non-null.
			return !is_text_field ? (exPlane)spr : txt.spr;
		}
	}
	
	public virtual void SetListener(ICallable listener)
	{
		listener_click = listener;
		listener_only_once = false;
	}
	
	public virtual void SetOneTimeListener(ICallable listener)
	{
		listener_click = listener;
		listener_only_once = true;
	}
	
	public virtual void SetListenerMouseDown(ICallable listener)
	{
		listener_mouse_down = listener;
	}
	
	// All glown elements are added to glown_elemets array
	public virtual void PlayGlowEffect()
	{
		additional_fx_playing = AFX_GLOW;
		additional_fx_start_time = GJCommon.ticks_in_seconds;
		additional_fx_total_time = SOLRADORScene.GLOW_EFFECT_DURATION;
		
		SOLRADORElement.glown_elemets.Add(this);
		
		// Also plays the click sound every time.
		Sound.Play(Sound.SND_CLICK);
	}
	
	public virtual void PlayUnGlowEffect()
	{
		additional_fx_playing = AFX_UNGLOW;
		additional_fx_start_time = GJCommon.ticks_in_seconds;
		additional_fx_total_time = SOLRADORScene.UNGLOW_EFFECT_DURATION;
	}			
	
	// This is used to restore animation delta offsets after playing was stopped.
	[NonSerialized()] private float _anim_stopped_dx;
	[NonSerialized()] private float _anim_stopped_dy;
	public virtual void _StoreAnimDiffs()
	{
		_anim_stopped_dx = _anim_dx;
		_anim_stopped_dy = _anim_dy;
	}	

	public override string ToString()
	{
		return "[SOLRADORElement id=" + id + ", name: " + name + "]";
	}

	// Uses color shader for element
	public virtual void SetShader(Shader shader)
	{
		spr.GetComponent<Renderer>().material.shader = shader;
	}

	public virtual void SetItemIcon(string icon_name, int item_id, exClipping exclip)
	{
		SetItemIcon(icon_name, item_id, exclip, false);
	}
	
	public virtual void SetItemIcon(string icon_name, int item_id, exClipping exclip, bool is_inventory)
	{
		GJSprite json_spr = (GJSprite)this.spr.GetComponentInChildren(typeof(GJSprite));
		
		// Parse item house id
		if (item_id == 0 && icon_name.Length > 5 && icon_name.Substring(0, 5) == "item_")
		{
			int item_house_id = 0;
			if (int.TryParse(icon_name.Substring(5, icon_name.Length - 5), out item_house_id))
				item_id = item_house_id;
		}
		
		// Ids above ID_CITY_OBJECT that are not present as items are drawn as city object shop
		// icons. The lookup uses the id modulo ID_CITY_OBJECT.
		if (item_id > GameItem.ID_CITY_OBJECT && !MainGame.game_data.IsItemPresent(item_id))
		{
			CityObjectData cod = MainGame.game_data.GetCOD(item_id % GameItem.ID_CITY_OBJECT);
			if (cod == null)
			{
				Debug.LogError("Item house id = " + item_id + " not found!");
			}
			else
			{
				json_spr.Init();
				json_spr.SetVisible(true);
				
				// The same factor is passed to SetShopIcon and applied as the local scale.
				float icon_scale = 0.59f;
				if (json_spr.SetShopIcon(this, cod, icon_scale) && exclip != null)
					json_spr.AddToClipPane(exclip);
				
				json_spr.transform.localScale = new Vector3(icon_scale, icon_scale, icon_scale);
			}
		}
		else
		{
			this.spr.GetComponent<Renderer>().enabled = true;
			json_spr.SetVisible(false);
			this.SetSprite(icon_name);
			if (exclip != null)
				exclip.AddPlane(this.plane);
				
			// Resets any shop icon scale left from an earlier call.
			json_spr.transform.localScale = Vector3.one;
		}
	}
	
	// Sets icon according to type
	public virtual void SetIcon(GameResDescription grd)
	{
		if (grd.type == GameResDescription.T_ITEM)
			SetItemIcon(grd.icon, grd.item_id, null);
		else
			SetSprite(grd.icon, SOLRADOREngine.atlas_dict);
	}	
	
	// Set element blinking off
	public virtual void SetBlinkingOff()
	{
		blinking = false;
		spr.color = new Color(1,1,1,1);
	}
	
	// Colorizes text field if need_res <= real amount of player's resources
	public virtual void SetTextEnoughColor(GameRes need_res)
	{
		if (txt == null) 
		{	
			Debug.LogError("No text in SOLRADORElement " + name);
			return;
		}
		
		bool has_enough_res = MainGame.player.IsEnoughRes(need_res);
		
		// Dark red when the player cannot afford it, otherwise the normal dark brown text colour.
		txt.color = !has_enough_res ? new Color(0.7f, 0, 0, 1) : new Color(.17254902f, .11372549f, .02745098f, 1);		
	}
}
