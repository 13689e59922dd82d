/*
 * Shows a single particle guide on screen, held in the static me; building a new one destroys the
 * previous one. Update drives a state machine each frame. In it the fairy wobbles toward dest,
 * then flies straight for the last stretch. On arrival it notifies the script engine and can
 * spiral out into an elliptical orbit around dest. Destroy clears both me and visible.
 */
using System;
using UnityEngine;

[Serializable]
public class Fairy
{
	public static Fairy me;
	public static bool visible;

	private static GameObject prefab;
	private GameObject go;
	private Vector2 pos;
	private int state;
	private float start_time;
	private Vector2 dest;
	private float orig_vector;
	private float speed = 5;
	private float orbit_r = 90;
	private float orbit_vert_shrink = 1.5f;
	private float cur_r;

	public static bool start_orbiting_after_reached_dest = true;
	private static float DEFAULT_Z = -10;

	private static int STATE_MOVING_TO = 1;
	private static int STATE_MOVING_DIRECT_TO = 2;
	private static int STATE_MOVING_TO_ORBIT = 3;
	private static int STATE_ORBITING = 4;
	public static int ORBITING_Y_SHIFT = -30;

	public Fairy(float x, float y)
	{
		if (prefab == null) 
			prefab = GJCommons.LoadResource("Fairy Particle") as GameObject;

		// Only one fairy exists at a time, so any current one is destroyed before this one takes
		// its place.
		if (!(me == null)) me.Destroy();

		me = this;
		visible = true;

		go = (GameObject) UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, DEFAULT_Z), Quaternion.Euler(Vector3.zero));
		dest = pos = new Vector2(x, y);
		// The static flag is reset on every construction, so orbiting after arrival is the default
		// again.
		start_orbiting_after_reached_dest = true;
	}

	public static void OrbitAround(GJIsoCityObject co)
	{
		OrbitAround(co.bubble_pos.x, co.bubble_pos.y + ORBITING_Y_SHIFT);
	}

	public static void OrbitAround(float x, float y)
	{
		var f = new Fairy(x, y);
		f.StartOrbitingWithFinalRadius();
	}

	public static void MoveTo(float x, float y)
	{
		var spd = 5f;
		if (!visible)
		{
			// With no fairy shown, one is created at the origin and then sent toward the target.
			new Fairy(0, 0);
			me.StartMoveTo(x, y, spd);
		}
		else me.StartMoveTo(x, y, spd);
	}

	protected virtual void StartMoveTo(float x, float y, float speed)
	{
		state = STATE_MOVING_TO;
		this.speed = speed;
		dest = new Vector2(x, y);
		start_time = GJCommon.ticks_in_seconds;
		CalcOrigVector();
	}

	private void CalcOrigVector()
	{
		orig_vector = Mathf.Atan2(dest.y - pos.y, dest.x - pos.x);
	}

	private void OnPositionChanged()
	{
		go.transform.position = new Vector3(pos.x, pos.y, DEFAULT_Z);
	}

	protected virtual void StartOrbiting()
	{
		state = STATE_MOVING_TO_ORBIT;
		cur_r = 0;
	}

	protected virtual void StartOrbitingWithFinalRadius()
	{
		state = STATE_ORBITING;
		cur_r = orbit_r;
	}

	public virtual void Update()
	{
		if (state == STATE_MOVING_DIRECT_TO || state == STATE_MOVING_TO)
		{
			var Amp = 0.35f;
			if (state == STATE_MOVING_DIRECT_TO) Amp = 0;

			var L = (pos - dest).magnitude;
			// Speed decays every frame near the target: by 0.97 within 100 units, and by both
			// factors within 30 units, about 0.92 per frame.
			if (!(L >= 100)) speed = speed * 0.97f;
			if (!(L >= 30)) speed = speed * 0.95f;

			// Within 14 units the heading is recalculated and the wobble is turned off, so the
			// last approach is a straight line.
			if (!(L >= 14) && state != STATE_MOVING_DIRECT_TO)
			{
				CalcOrigVector();
				state = STATE_MOVING_DIRECT_TO;
				return;
			}

			// The fairy stops when within 4 units or when its speed has decayed below 0.01. State
			// 0 matches no branch, so the fairy stays idle unless orbiting starts.
			if (L < 4 || !(speed >= 0.01f))
			{
				state = 0;
				if (start_orbiting_after_reached_dest) StartOrbiting();

				GameScriptEngine.FairyReached();
				return;
			}

			float a = orig_vector;
			// The heading swings by up to 0.35 radians at 7 radians per second, and a slower sine
			// scales this swing by plus or minus 30 percent.
			if (Amp != 0) a += Mathf.Sin(GJCommon.ticks_in_seconds * 7) * Amp * (1 + Mathf.Sin(GJCommon.ticks_in_seconds * 7 / 1.7f) *0.3f);
			var v = new Vector2(Mathf.Cos(a), Mathf.Sin(a));

			pos += (v * speed);
			OnPositionChanged();
		}
		else if (state == STATE_MOVING_TO_ORBIT || state == STATE_ORBITING)
		{
			if (state == STATE_MOVING_TO_ORBIT)
			{
				// The radius grows by 2 each frame, so it reaches the full 90 after 45 frames.
				cur_r = cur_r + 2;
				if (!(cur_r < orbit_r))
				{
					cur_r = orbit_r;
					state = STATE_ORBITING;
				}
			}

			float a = GJCommon.ticks_in_seconds * 2;
			// The orbit turns at 2 radians per second and is flattened vertically: 90 units wide
			// and 60 units tall.
			pos = new Vector2(dest.x + Mathf.Cos(a) * cur_r, dest.y + Mathf.Sin(a) * cur_r / orbit_vert_shrink);
			OnPositionChanged();
		}
	}

	public static void Show(int pos)
	{
		var x = 0;
		var y = 0;
		// The position flags choose a screen edge on each axis, and an axis with no flag set stays
		// at 0. The fairy is only placed here; it does not move until another call starts it.
		if ((pos & GameScriptItem.POS_H_LEFT) != 0) x = -GlobalPrefs.screen_width / 2 - 50;
		else if ((pos & GameScriptItem.POS_H_RIGHT) != 0) x = GlobalPrefs.screen_width / 2 - 50;
		
		if ((pos & GameScriptItem.POS_V_TOP) != 0) y = -GlobalPrefs.screen_height / 2 - 50;
		else if ((pos & GameScriptItem.POS_V_BOTTOM) != 0) y = GlobalPrefs.screen_height / 2 - 50;
		
		new Fairy(x, y);
	}

	public static void Hide()
	{
		if (me == null) return;
		me.Destroy();
	}

	public virtual void Destroy()
	{
		UnityEngine.Object.Destroy(go);
		me = null;
		visible = false;
	}
}
