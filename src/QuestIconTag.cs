/*
 * Pops up a sprite tag beside a quest icon's back sprite to announce a new quest or a completed
 * task, then slides and fades it out. ShowNewQuest or ShowTaskComplete sets the sprite and defers
 * DoResetPosAndShow to the late-update pass. That method places the tag to the right of the icon,
 * adds it to the static tags list and starts the appearing phase. The static Update must run each
 * frame to drive OnUpdate, which moves through appearing, showing and disappearing by elapsed
 * time. The tag is hidden and unregistered at the end, or as soon as it is invisible or the HUD is
 * hidden.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
[System.Serializable]
public class QuestIconTag {
	[NonSerialized]
	private static float APPEAR_TIME = 0.8f;

	[NonSerialized]
	private static float DISAPPEAR_TIME = 0.6f;

	[NonSerialized]
	private static float SHOWING_TIME = 5f;

	[NonSerialized]
	private static int PHASE_APPEARING = 1;

	[NonSerialized]
	private static int PHASE_SHOWING = 2;

	[NonSerialized]
	private static int PHASE_DISAPPEARING = 3;

	private exSprite spr;

	private GJTextField txt;

	private QuestIcon qi;

	private float start_time;

	private int x;

	private int phase;

	/// <summary>
	/// Extra offset added to both the x and y placement of the tag.
	/// </summary>
	private Vector2 dpos = (Vector2)Vector2.zero;

	[NonSerialized]
	private static List<QuestIconTag> tags = new List<QuestIconTag>();

	public QuestIconTag (QuestIcon qi)
	{
		this.qi = qi;
		// Each tag clones the shared prefab at z 1 and stays hidden until it is shown.
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(SOLRADORScene.prefab, new Vector3((float)0, (float)0, (float)1), Quaternion.Euler(Vector3.zero));
		spr = (obj.GetComponent("exSprite") as exSprite);
		spr.anchor = exPlane.Anchor.MidLeft;
		spr.GetComponent<Renderer>().enabled = false;
	}

	public static void Update ()
	{
		if (tags.Count == 0) {
			return;
		}
		for (int i = 0; i < tags.Count; i++) {
			tags[i].OnUpdate();
		}
	}

	private void SetDX (float dx)
	{
		// Horizontal position is the base x stored at show time plus dx plus the offset; for
		// example, x 100 and dx 150 give 250.
		float num = (float)x + dx + dpos.x;
		Vector3 position = spr.transform.position;
		position.x = num;
		Vector3 vector2 = spr.transform.position = position;
	}

	private static float GetTagX ()
	{
		return GJIsoCityObject.GetBubbleY();
	}

	public virtual void OnUpdate ()
	{
		if (!spr.GetComponent<Renderer>().enabled) {
			Hide();
			return;
		}
		if (!GameGUI.hud_visible) {
			Hide();
			return;
		}
		// Seconds elapsed since the current phase began; each phase change resets start_time.
		float num = GJCommon.ticks_in_seconds - start_time;
		int num2 = phase;
		if (num2 == PHASE_APPEARING) {
			// Progress from 0 to 1 over 0.8 s; for example, 0.4 s elapsed gives 0.5. The slide-in
			// offset is up to 150 units, scaled by 1 minus the bounce parameter at progress plus
			// 0.1, and alpha follows an eased curve.
			float num3 = num / APPEAR_TIME;
			if (num3 < (float)1) {
				SetDX(GetTagX() + ((1 - GJTween.GetZoomInBounceParameter(num3 + 0.1f)) * (float)150));
				float num4 = GJTween.GetEasedParameter(2, (float)2, (float)0, (float)1, num3 / 1);
				Color color = spr.color;
				color.a = num4;
				Color color2 = spr.color = color;
			}
			else {
				// When appearing ends, the clock restarts for the showing phase, alpha is set to
				// full and the tag snaps to its base x.
				start_time = GJCommon.ticks_in_seconds;
				phase = PHASE_SHOWING;
				int num5 = 1;
				Color color3 = spr.color;
				color3.a = num5;
				Color color4 = spr.color = color3;
				SetDX(0);
			}
		}
		else if (num2 == PHASE_SHOWING) {
			if (num < SHOWING_TIME) {
				SetDX(GetTagX());
			}
			else {
				// After 5 s of showing, the clock restarts for the exit animation.
				phase = PHASE_DISAPPEARING;
				start_time = GJCommon.ticks_in_seconds;
			}
		}
		else if (num2 == PHASE_DISAPPEARING) {
			// Exit runs over 0.6 s with a slide of up to 50 units. The alpha curve is fed progress
			// times 1.5, so it reaches its end by 0.4 s, before the motion does.
			float num7 = num / DISAPPEAR_TIME;
			if (num7 < (float)1) {
				SetDX(GetTagX() + ((1 - GJTween.GetZoomInBounceParameter(1 - num7 - 0.1f)) * (float)50));
				float num8 = GJTween.GetEasedParameter(1, 1.5f, (float)1, (float)0, num7 * 1.5f);
				Color color5 = spr.color;
				color5.a = num8;
				Color color6 = spr.color = color5;
			}
			else {
				// Phase 0 matches no branch, so the tag does nothing further until it is shown
				// again.
				phase = 0;
				Hide();
			}
		}
	}

	public virtual void Hide ()
	{
		spr.GetComponent<Renderer>().enabled = false;
		if (tags.Contains(this)) {
			tags.Remove(this);
		}
	}

	public static void HideAll ()
	{
		if (tags.Count == 0) {
			return;
		}
		for (int i = 0; i < tags.Count; i++) {
			tags[i].spr.GetComponent<Renderer>().enabled = false;
		}
		tags.Clear();
	}

	private void ResetPosAndShow ()
	{
		spr.GetComponent<Renderer>().enabled = false;
		// The tag stays hidden until DoResetPosAndShow runs in the late-update pass and places it.
		GJGameEngine.AddLateUpdateCall(new GJCommon.Function(DoResetPosAndShow));
	}

	private void DoResetPosAndShow ()
	{
		if ((spr == null) || (RuntimeServices.EqualityOperator(qi, null)) || (qi.back_spr == null)) {
			return;
		}
		// Left edge just right of the icon back, with a gap of 10 scaled by the multiplier and
		// rounded. For example, back x 200, width 64 and multiplier 2 give 284.
		float num = qi.back_spr.transform.position.x + qi.back_spr.width + Mathf.Round((float)10 * SOLRADOREngine.multiplier);
		Vector3 position = spr.transform.position;
		float num2 = position.x = num;
		Vector3 vector2 = spr.transform.position = position;
		x = (int)num;
		// The tag is not shown when x plus half the screen width is 10 or less. For example, a
		// width of 960 and x −475 give 5, so it is skipped.
		int num3 = x + (GlobalPrefs.screen_width / 2);
		if (num3 <= 10) {
			return;
		}
		spr.GetComponent<Renderer>().enabled = true;
		SetOrbY();
		tags.Add(this);
		start_time = GJCommon.ticks_in_seconds;
		phase = PHASE_APPEARING;
		int num4 = 0;
		Color color = spr.color;
		color.a = num4;
		Color color2 = spr.color = color;
	}

	private void SetOrbY ()
	{
		// Centres vertically on the back sprite's lower edge offset by half the tag height. For
		// example, back y 100, back height 40 and tag height 20 give round(100 − 20 + 10) = 90.
		float num = Mathf.Round(qi.back_spr.transform.position.y - ((float)qi.back_spr.height / (float)2) + ((float)spr.height / (float)2)) + dpos.y;
		Vector3 position = spr.transform.position;
		float num2 = position.y = num;
		Vector3 vector2 = spr.transform.position = position;
	}

	public virtual void ShowTaskComplete ()
	{
		SOLRADOREngine.atlas_dict.SetSprite(spr, "quest_complete_task");
		ResetPosAndShow();
	}

	public virtual void ShowNewQuest ()
	{
		SOLRADOREngine.atlas_dict.SetSprite(spr, "quest_new_task");
		ResetPosAndShow();
	}
}
