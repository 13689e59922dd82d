/*
 * Shows a timed circular progress bar above a city object and calls a listener when the time runs
 * out. Create builds a bar, which first removes any older bar on the same object, and adds it to
 * the static bars list. Update drives each bar's OnUpdate, and OnChangedCameraZoom repositions
 * them all. Each bar grows and fades in over 0.4 seconds and sweeps its angle shader as time
 * passes. At the end it clears the object's tending state, calls the listener, then shrinks and
 * fades for 0.3 seconds before Destroy removes its scene and list entry.
 */
using System;
using System.Collections.Generic;
using ex2D;
using UnityEngine;

[Serializable]
public class ProgressBar
{
	[NonSerialized]
	private static List<ProgressBar> bars = new List<ProgressBar>();

	/// <summary>
	/// Called once when the time runs out, or when the bar is updated after linked_co is unset.
	/// </summary>
	private Boo.Lang.ICallable lisneter;

	private float time;

	/// <summary>
	/// DateTime ticks, 10,000,000 per second, as OnUpdate's division relies on.
	/// </summary>
	private long start_time;

	public SOLRADORScene scene;

	private SOLRADORElement txt;

	private SOLRADORElement back;

	private string cur_txt;

	private int cur_spr;

	public CityObject linked_co;

	private AngleShader spr_ang;

	/// <summary>
	/// Offset added to both coordinates so scaling keeps the bar centred on its spot.
	/// </summary>
	private float shift_crd;

	private int crd_x;

	private int crd_y;

	[NonSerialized]
	private static SOLRADORScene scene_prefab = null;

	[NonSerialized]
	private static Shader shader_prefab;

	/// <summary>
	/// Width of the scene's first element, stored by every new bar and shared by all bars.
	/// </summary>
	[NonSerialized]
	private static float bar_size;

	private bool animating;

	private bool disappearing;

	public ProgressBar(CityObject co, float time_seconds, Boo.Lang.ICallable on_done_listener)
	{
		cur_txt = string.Empty;
		cur_spr = -1;
		animating = true;
		if (scene_prefab == null)
		{
			scene_prefab = SOLRADOREngine.GetSceneByName("progress_bar");
		}
		ProgressBar progressBar = null;
		// One bar per object: an existing bar on the same object is removed before this one takes
		// its place, without its listener being called. The loop runs over an array from
		// CollectionViews.GetArray, not the list Destroy edits.
		foreach (ProgressBar item in CollectionViews.GetArray(bars))
		{
			if (object.ReferenceEquals(item.linked_co, co))
			{
				progressBar = item;
				break;
			}
		}
		if (!object.ReferenceEquals(progressBar, null))
		{
			progressBar.Destroy();
		}
		lisneter = on_done_listener;
		time = time_seconds;
		linked_co = co;
		start_time = DateTime.Now.Ticks;
		// Each bar draws its own clone of the shared "progress_bar" scene at the object's depth.
		scene = scene_prefab.Clone();
		SOLRADOREngine.DrawScene(scene, 0f, 0f, co.GetZ(), false);
		bar_size = scene.elements[0].spr.width;
		UpdateCoordinates();
		scene.SetMovingMode();
		scene.SetLayer(GJIsoEngine.LAYER_MOVING_ITEMS);
		// Charmed objects show the uncharm icon; others show an icon named after their current
		// orb.
		string sprite_name = "pb_uncharm";
		if (!co.is_charmed)
		{
			sprite_name = "pb_" + co.GetCurrentOrbID();
		}
		scene.GetElementByName("icon").SetSprite(sprite_name);
		scene.is_moving_gui = true;
		back = scene.GetElementByName("back");
		back.SetShader(Shader.Find("GameJam/AngleShader"));
		// The angle shader on the back element shows the sweep that OnUpdate advances.
		spr_ang = (AngleShader)back.go.AddComponent<AngleShader>();
		spr_ang.OnSetSprite(back.spr);
		OnUpdate();
	}

	public virtual void SetBuildingIcon()
	{
		scene.GetElementByName("icon").SetSprite("pb_" + linked_co.data.all_build_progressbar);
	}

	private void MoveToCoords()
	{
		// For example, crd_x 100 with shift_crd 16 moves the scene to x 116.
		scene.MoveTo((int)Mathf.Round((float)crd_x + shift_crd), (int)Mathf.Round((float)crd_y + shift_crd));
	}

	public virtual void UpdateCoordinates()
	{
		ProgressBar progressBar = this;
		// The bubble position is converted to screen pixels and offset by the camera position,
		// scaled by cam_size_divider over the zoom, before mapping to GUI units.
		Vector2 vector = (Vector2)Camera.main.WorldToScreenPoint(linked_co.bubble_pos);
		vector += (Vector2)Camera.main.transform.position * (MainGame.prefs.cam_size_divider / GJIsoEngine.GetZoomFactor());
		Vector2 crd = ScreenToGUI(vector);
		crd_x = (int)crd.x;
		crd_y = (int)crd.y;
		progressBar.MoveToCoords();
	}

	/// <summary>
	/// A screen point (pixels, y up) in whole GUI units with y from the screen top.
	/// </summary>
	public static Vector2 ScreenToGUI(Vector2 screen_point)
	{
		// With cam_size_divider 2 and screen_height 384, the point (100, 300) maps to (50, 234).
		return new Vector2((int)(screen_point.x / MainGame.prefs.cam_size_divider), (int)((0f - screen_point.y) / MainGame.prefs.cam_size_divider + (float)GlobalPrefs.screen_height));
	}

	public static ProgressBar Create(CityObject co, float time_seconds, Boo.Lang.ICallable on_done_listener)
	{
		// The new bar is constructed before it is added, so its search for an older bar on the
		// same object cannot find itself.
		co.showing_progressbar = true;
		ProgressBar progressBar = new ProgressBar(co, time_seconds, on_done_listener);
		bars.Add(progressBar);
		return progressBar;
	}

	private void SetScale(float s)
	{
		scene.scale = s;
		// At s 0.5 with bar_size 64, shift_crd is 16, half of the 32 units the bar lost.
		shift_crd = (0f - s + 1f) / 2f * bar_size;
		MoveToCoords();
	}

	public virtual void OnUpdate()
	{
		ProgressBar progressBar = this;
		// Elapsed seconds since construction.
		float num = (float)(DateTime.Now.Ticks - start_time) / 10000000f;
		float num2 = time - num;
		if (object.ReferenceEquals(linked_co, null))
		{
			if (lisneter != null)
			{
				lisneter.Call(new object[0]);
			}
			progressBar.Destroy();
			return;
		}
		if (disappearing)
		{
			// After completion, num is measured from the end. At 0.15 seconds the bounce parameter
			// is 0.625 and alpha is 0.5, and at 0.3 seconds the bar is removed.
			num -= time;
			if (num >= 0.3f)
			{
				progressBar.Destroy();
				return;
			}
			progressBar.SetScale(GJTween.GetZoomInBounceParameter((0.4f - num) / 0.4f));
			scene.alpha = (0.3f - num) / 0.3f;
			return;
		}
		// After 0.4 seconds the scale and alpha are fixed at 1, once. Before that, at 0.2 seconds,
		// the bounce parameter is about 0.77 and alpha is 0.5.
		if (num >= 0.4f)
		{
			if (animating)
			{
				animating = false;
				progressBar.SetScale(1f);
				scene.alpha = 1f;
			}
		}
		else
		{
			progressBar.SetScale(GJTween.GetZoomInBounceParameter(num / 0.3f + 0.1f));
			scene.alpha = num / 0.4f;
		}
		if (!(num < time))
		{
			// Setting disappearing makes later updates take the fade branch, so the listener is
			// called here only once.
			disappearing = true;
			linked_co.SetTendingMode(false);
			linked_co.showing_progressbar = false;
			if (lisneter != null)
			{
				lisneter.Call(new object[0]);
			}
			return;
		}
		// Remaining fraction: with time 10 and 2.5 seconds elapsed it is 0.75, giving an angle of
		// pi/2. Under 1% remaining, the sweep jumps to a full circle.
		float num3 = (time - num) / time;
		spr_ang.angle = ((!(num3 < 0.01f)) ? ((1f - num3) * 3.1415927f * 2f) : 6.2831855f);
	}

	private void Destroy()
	{
		// Releases the object's click state, then removes the scene and the list entry.
		if (!object.ReferenceEquals(linked_co, null))
		{
			linked_co.UnClick();
		}
		SOLRADOREngine.RemoveScene(scene);
		scene = null;
		bars.Remove(this);
	}

	public static void OnChangedCameraOffset(float dx, float dy)
	{
	}

	public static void OnChangedCameraZoom(float dzoom)
	{
		for (int i = 0; i < bars.Count; i++)
		{
			bars[i].UpdateCoordinates();
		}
	}

	public static void Update()
	{
		for (int i = 0; i < bars.Count; i++)
		{
			bars[i].OnUpdate();
		}
	}
}
