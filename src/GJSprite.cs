using UnityEngine;

/// <summary>
/// One sprite of the game on its own GameObject: a 2D Toolkit sprite (map objects) or an ex2D
/// sprite (GUI and bubbles), whichever its prefab carries. An ex2D sprite's prefab also carries a
/// tk2d picture of its own (a building's shop icon in a GUI element): then visibility, scale and
/// offset are the picture's, and the ex2D sprite is left as its element draws it. It keeps the
/// offset of the picture from the object's position (the top-left corner of the picture, y up),
/// its flip, scale and colour. When the tk2d sprite sits on a child object, the child is placed so
/// that the picture's corner lands on that offset.
/// </summary>
public class GJSprite : MonoBehaviour
{
	[System.NonSerialized]
	public exSprite ex_spr;
	[System.NonSerialized]
	public tk2dSprite tk_spr;

	private Vector2 offset = Vector2.zero;
	private bool flip_x;
	private bool _visible = true;
	private Vector3 _scale = Vector3.one;

	/// <summary>
	/// Finds the sprite component; cheap, so it may be called each time the sprite is reused.
	/// </summary>
	public void Init()
	{
		if (ex_spr == null)
			ex_spr = GetComponent<exSprite>();
		if (tk_spr == null)
			tk_spr = GetComponentInChildren<tk2dSprite>();
	}

	private Renderer GetRenderer()
	{
		if (tk_spr != null)
			return tk_spr.GetComponent<Renderer>();
		if (ex_spr != null)
			return ex_spr.GetComponent<Renderer>();
		return GetComponent<Renderer>();
	}

	public bool isVisible
	{
		get { return _visible; }
	}

	public void SetVisible(bool v)
	{
		_visible = v;
		Renderer r = GetRenderer();
		if (r != null)
			r.enabled = v;
	}

	public void SetFlipX(bool f)
	{
		if (flip_x == f)
			return;
		flip_x = f;
		ApplyScale();
		ApplyOffset();
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			ApplyScale();
			ApplyOffset();
		}
	}

	private void ApplyScale()
	{
		float sx = Mathf.Abs(_scale.x) * (flip_x ? -1 : 1);
		if (tk_spr != null)
			tk_spr.scale = new Vector3(sx, _scale.y, 1);
		else if (ex_spr != null)
			ex_spr.scale = new Vector2(sx, _scale.y);
	}

	public Color color
	{
		get
		{
			if (tk_spr != null)
				return tk_spr.color;
			return ex_spr != null ? ex_spr.color : Color.white;
		}
		set
		{
			if (tk_spr != null)
				tk_spr.color = value;
			if (ex_spr != null)
				ex_spr.color = value;
		}
	}

	/// <summary>
	/// Unscaled size of the shown picture.
	/// </summary>
	public int width
	{
		get
		{
			if (tk_spr != null)
				return tk_spr.CurrentSprite != null ? (int)tk_spr.CurrentSprite.width : 0;
			return ex_spr != null ? (int)ex_spr.width : 0;
		}
	}

	public int height
	{
		get
		{
			if (tk_spr != null)
				return tk_spr.CurrentSprite != null ? (int)tk_spr.CurrentSprite.height : 0;
			return ex_spr != null ? (int)ex_spr.height : 0;
		}
	}

	/// <summary>
	/// The picture's top-left corner sits at (x, y) from the object's position; flipped, the
	/// picture is mirrored about the object's position.
	/// </summary>
	public void SetOffset(float x, float y, bool flip)
	{
		offset = new Vector2(x, y);
		if (flip_x != flip)
		{
			flip_x = flip;
			ApplyScale();
		}
		ApplyOffset();
	}

	private void ApplyOffset()
	{
		float w = width * Mathf.Abs(_scale.x);
		float h = height * Mathf.Abs(_scale.y);
		float left = flip_x ? -offset.x - w : offset.x;
		if (ex_spr != null && tk_spr == null)
		{
			ex_spr.anchor = exPlane.Anchor.TopLeft;
			ex_spr.offset = new Vector2(left, offset.y);
		}
		if (tk_spr != null && tk_spr.gameObject != gameObject)
		{
			// tk2d pictures are centred on their object.
			tk_spr.transform.localPosition = new Vector3(left + w / 2, offset.y - h / 2, 0);
		}
	}

	public void SetSprite(tk2dSpriteCollectionData collection, int index)
	{
		if (tk_spr == null)
			return;
		tk_spr.SetSprite(collection, index);
		ApplyOffset();
	}

	/// <summary>
	/// Shows the named picture: a tk2d sprite looks for it in the loaded collections, an ex2D
	/// sprite in the GUI atlases.
	/// </summary>
	public void SetSprite(string sprite_name)
	{
		if (tk_spr != null)
		{
			tk2dSpriteCollectionData col = GJGfxCore.FindAtlasForSprite(sprite_name);
			if (col == null)
			{
				Debug.LogError("GJSprite.SetSprite: no collection has sprite '" + sprite_name + "'");
				return;
			}
			SetSprite(col, col.GetSpriteIdByName(sprite_name, 0));
		}
		else if (ex_spr != null)
		{
			SOLRADOREngine.atlas_dict.SetSprite(ex_spr, sprite_name);
			ApplyOffset();
		}
	}

	public tk2dSprite GetSprite()
	{
		return tk_spr;
	}

	/// <summary>
	/// The castle's pictures differ in size from level to level: after a change the picture is
	/// placed again from its offset.
	/// </summary>
	public void FixCastleOffset()
	{
		ApplyOffset();
	}

	/// <summary>
	/// Makes the bubble object follow this sprite.
	/// </summary>
	public void LinkBubble(GameObject bubble)
	{
		if (bubble != null)
			bubble.transform.parent = transform;
	}

	/// <summary>
	/// Shows the shop icon of a building inside a GUI element: the building's own picture from
	/// its iso object (first frame of its first rotation), scaled by scale. False when the
	/// building has no picture to show.
	/// </summary>
	public bool SetShopIcon(SOLRADORElement el, CityObjectData cod, float scale)
	{
		Init();
		GJIsoObject io = GJIsoEngineBase.GetGJIsoObject(cod.all_id);
		if (io == null || !io.shop_icon || io.rotations.Count == 0 || io.rotations[0].anim.Count == 0
		    || io.rotations[0].anim[0].layers.Count == 0 || io.rotations[0].anim[0].layers[0].frames.Count == 0)
		{
			SetVisible(false);
			return false;
		}
		string tex = io.rotations[0].anim[0].layers[0].frames[0].texture_name;
		tk2dSpriteCollectionData col = GJGfxCore.FindAtlasForSprite(tex);
		if (col == null || tk_spr == null)
		{
			SetVisible(false);
			return false;
		}
		SetSprite(col, col.GetSpriteIdByName(tex, 0));
		this.scale = Vector3.one * io.shop_icon_scale * scale;
		// Centred in the element's sprite.
		SetOffset((el.width - width * this.scale.x) / 2, (height * this.scale.y - el.height) / 2, false);
		tk_spr.enabled = true;
		SetVisible(true);
		return true;
	}

	/// <summary>
	/// Lets a clipping rectangle cut this sprite (only ex2D planes can be clipped).
	/// </summary>
	public void AddToClipPane(exClipping clip)
	{
		if (clip != null && ex_spr != null)
			clip.AddPlane(ex_spr);
	}

	public void DestroyMe()
	{
		Destroy(gameObject);
	}
}
