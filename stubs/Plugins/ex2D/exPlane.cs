// Stand-in for the ex2D sprite plugin's exPlane: the base of everything ex2D places on screen
// (sprites, sprite fonts, clipping rectangles). It keeps the plane's size, anchor and offset, and
// the clipping rectangle it was added to; nothing is drawn.
using UnityEngine;

public class exPlane : MonoBehaviour
{
	/// <summary>
	/// Which point of the plane sits at the transform's position. The game uses both the short
	/// (Mid/Bot) and long (Middle/Bottom) names, which mean the same point.
	/// </summary>
	public enum Anchor
	{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		MidLeft = 3,
		MidCenter = 4,
		MidRight = 5,
		BotLeft = 6,
		BotCenter = 7,
		BotRight = 8,

		MiddleLeft = MidLeft,
		MiddleCenter = MidCenter,
		MiddleRight = MidRight,
		BottomLeft = BotLeft,
		BottomCenter = BotCenter,
		BottomRight = BotRight,
	}

	public Anchor anchor = Anchor.MidCenter;
	public Vector2 offset = Vector2.zero;

	[SerializeField] protected float width_ = 0;
	[SerializeField] protected float height_ = 0;

	/// <summary>Unscaled width of the plane, in world units.</summary>
	public virtual float width
	{
		get { return width_; }
		set { width_ = value; }
	}

	/// <summary>Unscaled height of the plane, in world units.</summary>
	public virtual float height
	{
		get { return height_; }
		set { height_ = value; }
	}

	/// <summary>The clipping rectangle this plane was added to (null when not clipped).</summary>
	[System.NonSerialized] public exClipping clippingPlane;

	/// <summary>Horizontal and vertical scale applied to width/height (1 for a plain plane).</summary>
	protected virtual Vector2 planeScale
	{
		get { return new Vector2(1, 1); }
	}

	/// <summary>
	/// The plane's rectangle in world units (y up): x/y are the bottom-left corner. The anchor
	/// point sits at the transform's position moved by offset.
	/// </summary>
	public Rect GetWorldRect()
	{
		Vector2 s = planeScale;
		float w = Mathf.Abs(width * s.x);
		float h = Mathf.Abs(height * s.y);
		Vector3 p = transform.position;
		float ax = p.x + offset.x;
		float ay = p.y + offset.y;
		int col = (int)anchor % 3;
		int row = (int)anchor / 3;
		float left = col == 0 ? ax : col == 1 ? ax - w / 2 : ax - w;
		float top = row == 0 ? ay : row == 1 ? ay + h / 2 : ay + h;
		return new Rect(left, top - h, w, h);
	}

	/// <summary>
	/// The part of GetWorldRect left visible by the clipping rectangle the plane was added to
	/// (the whole rectangle when not clipped; zero size when clipped away).
	/// </summary>
	public Rect GetVisibleWorldRect()
	{
		Rect r = GetWorldRect();
		if (clippingPlane == null) return r;
		Rect c = clippingPlane.GetWorldRect();
		float x0 = Mathf.Max(r.x, c.x);
		float y0 = Mathf.Max(r.y, c.y);
		float x1 = Mathf.Min(r.x + r.width, c.x + c.width);
		float y1 = Mathf.Min(r.y + r.height, c.y + c.height);
		if (x1 < x0) x1 = x0;
		if (y1 < y0) y1 = y0;
		return new Rect(x0, y0, x1 - x0, y1 - y0);
	}

	/// <summary>
	/// True when the plane would be drawn: its object is active, the component is enabled and
	/// the object's renderer (when it has one) is enabled.
	/// </summary>
	public bool isShown
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Renderer r = GetComponent<Renderer>();
			return r == null || r.enabled;
		}
	}
}
