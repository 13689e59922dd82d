using UnityEngine;

/// <summary>
/// The tutorial's dark cover with a hole around the tutorial arrow. It shows while a GUI arrow
/// points at something (ignore_black_hole is lifted by GameGUI for those) and hides with the
/// arrow.
/// </summary>
public class BlackHole : MonoBehaviour
{
	private static BlackHole _me;
	public static bool ignore_black_hole = true;
	public static bool hole_visible;

	public static BlackHole me
	{
		get
		{
			if (_me == null)
				_me = new GameObject("Black Hole").AddComponent<BlackHole>();
			return _me;
		}
	}

	public virtual void Awake()
	{
		_me = this;
		SetShown(false);
	}

	private void SetShown(bool v)
	{
		hole_visible = v;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
			r.enabled = v;
	}

	/// <summary>
	/// Puts the hole over the tutorial arrow and shows the cover, unless the hole is ignored.
	/// </summary>
	public void DoShowHole()
	{
		if (ignore_black_hole)
			return;
		if (GameGUI.tutorial_arrow_spr != null)
		{
			Vector3 a = GameGUI.tutorial_arrow_spr.transform.position;
			transform.position = new Vector3(a.x, a.y, transform.position.z);
		}
		SetShown(true);
	}

	public static void OnTutorialArrowShown()
	{
		if (!ignore_black_hole)
			me.DoShowHole();
	}

	public static void OnTutorialArrowHide()
	{
		if (_me != null)
			_me.SetShown(false);
	}
}
