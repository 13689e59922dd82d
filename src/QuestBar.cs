/*
 * Keeps a scrollable column of quest icons on the HUD and a quest-completion dialog that rebuilds
 * it when closed. Redraw builds the icon list from the player's quests, creates the sprites and
 * timer text for each icon, then UpdatePosition places them from the cached placeholder coords and
 * the inertial scroll offset in ypos. Mouse down, move and up feed ypos and the drag flag, which
 * OnClicked reads to tell a tap on an icon from the end of a drag. Update runs the inertia,
 * refreshes timers and forces a Redraw when a quest's lifetime runs out. All of this state is
 * static and shared, and Redraw puts itself off while a QuestCompleteDialog is open or the HUD is
 * hidden.
 */
using System;
using System.Collections.Generic;
using ex2D.Detail;

[Serializable]
public class QuestBar
{
	[NonSerialized]private static UnityEngine.GameObject _prefab;
	[NonSerialized]private static UnityEngine.Vector2 mouse_down_pos;
	[NonSerialized]public static bool mouse_down;
	[NonSerialized]private static bool was_dragged;
	[NonSerialized]private static bool waiting_for_stop;
	[NonSerialized]private static UnityEngine.Vector2 coords;
	[NonSerialized]public static exAtlas back_atlas;
	[NonSerialized]public static int back_spr_n;
	[NonSerialized]public static exAtlas back_atlas2;
	[NonSerialized]public static int back_spr_n2;
	[NonSerialized]public static exAtlas timer_atlas;
	[NonSerialized]public static int timer_spr_n;
	[NonSerialized]private static int last_update_time;
	[NonSerialized]public static System.Collections.Generic.List<QuestIcon> icons = new System.Collections.Generic.List<QuestIcon>();
	[NonSerialized]public static int PADDING_Y = 90;
	[NonSerialized]private static UnityEngine.Vector3 DEFAULT_POS = new UnityEngine.Vector3(10, 140, 0.500000f);
	[NonSerialized]private static GJInertia ypos = new GJInertia(2);
	[NonSerialized]private static System.Collections.Generic.List<int> prev_icons_id = new System.Collections.Generic.List<int>();
	[NonSerialized]public static int show_tutorial_arrow_at_qid = -1;
	[NonSerialized]private static int only_quest_mode = -1;
	[NonSerialized]public static string TIMER_FONT = "";
	[NonSerialized]public static string TIMER_SPRITE = "quect_shild";
	[NonSerialized]public static UnityEngine.Vector2 SUPERQUEST_BACK_OFFSET = new UnityEngine.Vector2(-3, 4);
	
	/// <summary>
	/// Wraps a parameterless static method as a Boo ICallable so it can be passed as a listener or
	/// timer callback; Call ignores its arguments and returns null.
	/// </summary>
	private class StaticCallable : Boo.Lang.ICallable
	{
		private System.Action action;
		
		public StaticCallable (System.Action action)
		{
			this.action = action;
		}
		
		public object Call (object[] args)
		{
			action();
			return null;
		}
	}
	
	/// <summary>
	/// Records the ids of the current icons in prev_icons_id before destroying their objects, so
	/// that ShowNewQuest can tell which quests are new after a rebuild.
	/// </summary>
	private static void ClearIcons ()
	{
		prev_icons_id.Clear();
		foreach (QuestIcon icon in CollectionViews.GetArray<QuestIcon>(icons)) {
			prev_icons_id.Add(icon.quest.id);
			UnityEngine.Object.Destroy(icon.go);
			UnityEngine.Object.Destroy(icon.back_go);
			UnityEngine.Object.Destroy(icon.timer_go);
			UnityEngine.Object.Destroy(icon.timer_txt.go);
		}
		icons.Clear();
	}
	
	/// <summary>
	/// Linear search that returns the first icon whose quest has this id, or null.
	/// </summary>
	public static QuestIcon GetIconByQId (int q_id)
	{
		foreach (QuestIcon icon in CollectionViews.GetArray<QuestIcon>(icons)) {
			if (icon.quest.id == q_id) {
				return icon;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A release that ends a drag is swallowed and resets the flag. The mouse y is shifted by half
	/// the screen height so it matches world y with its origin at the screen centre. An icon is hit
	/// when the mouse lies in the PADDING_Y band below its anchor: with a divider of 1 and an icon
	/// at y=100, hits are y in (10, 100).
	/// </summary>
	public static void OnClicked ()
	{
		if (icons.Count == 0 || was_dragged) {
			was_dragged = false;
		} else {
			was_dragged = false;
			UnityEngine.Vector2 mouse_pos = (UnityEngine.Vector2)(UnityEngine.Input.mousePosition - (UnityEngine.Vector3)new UnityEngine.Vector2(0, GlobalPrefs.screen_height / 2 * MainGame.prefs.cam_size_divider));
			int i;
			QuestIcon icon;
			int icon_y;
			for (i = icons.Count - 1; i >= 0; i--) {
				icon = (QuestIcon)icons[i];
				// Icons pushed past the left screen edge are the ones UpdatePosition has hidden,
				// so they cannot be clicked.
				if (!(icon.spr.transform.position.x >= -GlobalPrefs.screen_width / 2)) {
					continue;
				}
				icon_y = (int)(icon.spr.transform.position.y * MainGame.prefs.cam_size_divider);
				if (!(mouse_pos.y >= icon_y) && !(mouse_pos.y <= icon_y - PADDING_Y * MainGame.prefs.cam_size_divider)) {
					// In tutorial mode only the chosen quest's icon responds; clicking it ends the
					// mode and lifts the single-interaction lock.
					if (only_quest_mode != -1) {
						if (icon.quest.id != only_quest_mode) {
							continue;
						}
						only_quest_mode = -1;
						GameGUI.scene_main.SetSingleInteractionMode("");
					}
					new QuestDialog(icon);
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the prefab on first use and caches it; a failed load leaves _prefab null, so the next
	/// call tries again.
	/// </summary>
	private static UnityEngine.GameObject GetPrefab ()
	{
		UnityEngine.GameObject prefab;
		if (_prefab != null) {
			prefab = _prefab;
		} else {
			_prefab = (UnityEngine.Resources.Load("Other_Prefabs/Quest Icon Prefab") as UnityEngine.GameObject);
			prefab = _prefab;
		}
		return prefab;
	}
	
	public static void Redraw ()
	{
		QuestBar.Redraw(false);
	}
	
	public static void Redraw (bool forced)
	{
		GJDebug.LogInEditor("QuestBar.Redraw()");
		if (GameGUI.scene_main == null) {
			return;
		}
		// While a completion dialog is open the rebuild is only scheduled for when it closes, even
		// when forced.
		if (QuestCompleteDialog.me != null) {
			((BigDialog)QuestCompleteDialog.me).AddOnClosedListener(new StaticCallable(Redraw));
			GJDebug.LogInEditor("Adding AddOnClosedListener");
		} else {
			// A hidden HUD or a negative placeholder x puts the rebuild off until the HUD is
			// shown, unless forced.
			if (!GameGUI.hud_really_visible || coords.x < 0 || !GameGUI.hud_visible) {
				if (!forced) {
					GameGUI.AddOnShowHUDListener(new GJAnonymousFunction(new StaticCallable(Redraw)));
					GJDebug.LogInEditor("Adding AddOnShowHUDListener");
					return;
				}
			}
			ypos.SetQuant(PADDING_Y);
			ClearIcons();
			int count = 0;
			foreach (Quest quest in CollectionViews.GetArray<Quest>(MainGame.player.quests.quests)) {
				if (quest.description == null) {
					continue;
				} else {
					// Quests that unlock, upgrade the castle, carry one-time offers or run
					// automatically get no icon.
					if (quest.description.unlock_exp_id != -1 || quest.description.upgrade_castle_lvl != -1 || quest.description.one_time_offers != -1 || quest.description.is_auto) {
						continue;
					}
					QuestIcon icon = new QuestIcon();
					icon.quest = quest;
					icon.tag = new QuestIconTag(icon);
					// Icons with is_main 2 go to the front of the list, so they take the top slot.
					if (icon.quest.description.is_main == 2) {
						icons.Insert(0, icon);
					} else {
						icons.Add(icon);
					}
					count++;
				}
			}
			// Three icons fit without scrolling; five icons allow a scroll of (5-3)*90 = 180.
			if (count <= 3) {
				ypos.SetRange(0, 0);
			} else {
				ypos.SetRange(0, (count - 3) * PADDING_Y);
			}
			// Each icon's layers span z-0.002 to z+0.001 and z steps by 0.008, so the layers of
			// neighbouring icons never interleave.
			float z = 1.200000f;
			foreach (QuestIcon icon in CollectionViews.GetArray<QuestIcon>(icons)) {
				icon.back_go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(), new UnityEngine.Vector3(0, 0, z + 0.001000f), UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
				icon.back_spr = (icon.back_go.GetComponent("exSprite") as exSprite);
				UnityEngine.Vector2 back_offset = UnityEngine.Vector2.zero;
				if (icon.quest.description.is_main == 2) {
					icon.back_spr.SetSprite(back_atlas2, back_spr_n2, false);
					back_offset = SUPERQUEST_BACK_OFFSET;
				} else {
					icon.back_spr.SetSprite(back_atlas, back_spr_n, false);
				}
				icon.timer_go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(), new UnityEngine.Vector3(0, 0, z - 0.001000f), UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
				icon.timer_spr = (icon.timer_go.GetComponent("exSprite") as exSprite);
				icon.timer_spr.SetSprite(timer_atlas, timer_spr_n, false);
				SOLRADORElement text_element = GameGUI.scene_main.GetElementByName("so_c_1").Clone();
				icon.timer_txt = new GJTextField(text_element, new UnityEngine.Vector3(0, 0, z - 0.002000f), 0);
				icon.timer_txt.text = "1:00:00";
				string icon_name = icon.quest.description.GetQuestIconName();
				icon.go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(GetPrefab(), new UnityEngine.Vector3(0, 0, z), UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero));
				icon.spr = (icon.go.GetComponent("exSprite") as exSprite);
				icon.back_spr.transform.position = icon.spr.transform.position + new UnityEngine.Vector3(0, 0, 0.001000f) + (UnityEngine.Vector3)back_offset;
				QuestDialog.SetQuestIconSpr(icon.spr, icon_name);
				if (icon_name.Substring(0, 3) != "qi_") {
					icon.spr.offset = new UnityEngine.Vector2(12, -9) * GlobalPrefs.retina_factor;
				}
				icon.UpdateTimerGfx();
				z += 0.008000f;
			}
			// Lays out the new icons, marks the new ones, then shows an arrow that was requested
			// while the HUD was hidden.
			UpdatePosition();
			ShowNewQuest();
			if (show_tutorial_arrow_at_qid != -1) {
				ReallyShowTutorialArrowAtQuestID(show_tutorial_arrow_at_qid);
			}
		}
	}
	
	/// <summary>
	/// Any icon whose id was not in the list before the rebuild gets the new-quest tag and the
	/// scroll snaps back to the top. On the first rebuild that list is empty, so every icon counts
	/// as new.
	/// </summary>
	private static void ShowNewQuest ()
	{
		bool has_new = false;
		foreach (QuestIcon icon in CollectionViews.GetArray<QuestIcon>(icons)) {
			if (!prev_icons_id.Contains(icon.quest.id)) {
				icon.tag.ShowNewQuest();
				has_new = true;
			}
		}
		if (has_new) {
			ypos.SetPosImmidiate(0);
			UpdatePosition();
		}
	}
	
	public static void OnMouseMove (float x, float y)
	{
		UnityEngine.Vector2 pos = new UnityEngine.Vector2(x, y);
		// mouse_down_pos already has the scroll offset taken off, so delta.y is the offset that
		// keeps the content under the pointer and delta minus that offset is the real movement.
		// Example: a press at y=300 with offset 40 stores 260; a move to 320 gives offset 60 and a
		// movement of 20.
		UnityEngine.Vector2 delta = pos - mouse_down_pos;
		if (mouse_down) {
			// Once movement passes the threshold, the gesture counts as a drag until the button is
			// released.
			if (!((delta - new UnityEngine.Vector2(0, ypos.pos)).magnitude < GJMouseInput.MOVE_TRESHOLD)) {
				was_dragged = true;
			}
			if (!was_dragged) {
				return;
			}
			waiting_for_stop = true;
			ypos.pos = delta.y;
			if (delta.magnitude != 0) {
				UpdatePosition();
			}
		}
	}
	
	public static void OnMouseUp ()
	{
		// Clears both flags and lets ypos carry on from the release.
		was_dragged = (mouse_down = false);
		ypos.MouseUp();
	}
	
	public static void OnMouseDown ()
	{
		mouse_down = true;
		mouse_down_pos = new UnityEngine.Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y - ypos.pos);
	}
	
	public static void Update ()
	{
		// Inertia only runs while the pointer is up, because a drag sets the offset directly.
		if (!mouse_down) {
			if (ypos.Update()) {
				UpdatePosition();
			}
			if (ypos.speed == 0 && waiting_for_stop) {
				waiting_for_stop = false;
			}
		}
		if (GJCommon.current_timestamp - last_update_time >= 1) {
			last_update_time = GJCommon.current_timestamp;
			for (int i = icons.Count - 1; i >= 0; i--) {
				// An expired quest forces a rebuild, which replaces the icon list, so the loop
				// stops at once.
				if (!((QuestIcon)icons[i]).quest.IsQuestLifeTimeOk()) {
					QuestBar.Redraw(true);
					return;
				}
				((QuestIcon)icons[i]).UpdateTimerGfx();
			}
		}
	}
	
	/// <summary>
	/// UpdatePosition reads coords, so they are cached here before each frame's layout.
	/// </summary>
	public static void OnEveryFrameUpdatePosition ()
	{
		if (GameGUI.quest_bar_placeholder == null) {
			return;
		}
		coords = new UnityEngine.Vector2(GameGUI.quest_bar_placeholder.x, GameGUI.quest_bar_placeholder.y);
		UpdatePosition();
	}
	
	public static void UpdatePosition ()
	{
		if (GameGUI.quest_bar_placeholder == null) {
			return;
		}
		// Three slots are visible, from top_y down to top_y - 2*PADDING_Y. With coords.y=100 and a
		// screen height of 640: top_y=220, max_y=220, min_y=40.
		int min_y = (int)(-2 * PADDING_Y - coords.y + GlobalPrefs.screen_height / 2);
		int max_y = (int)(0 * PADDING_Y - coords.y + GlobalPrefs.screen_height / 2);
		int top_y = (int)(-coords.y + GlobalPrefs.screen_height / 2);
		int i = 0;
		QuestIcon icon;
		UnityEngine.Vector3 target;
		UnityEngine.Vector2 back_offset;
		bool show_up_arrow, show_down_arrow;
		for (; i < icons.Count; i++) {
			icon = (QuestIcon)icons[i];
			target = DEFAULT_POS;
			target.y = -i * PADDING_Y + top_y;
			target.x = coords.x - GlobalPrefs.screen_width / 2;
			UnityEngine.Vector3 spr_pos = icon.spr.transform.position;
			spr_pos.x = target.x;
			icon.spr.transform.position = spr_pos;
			spr_pos = icon.spr.transform.position;
			spr_pos.y = target.y + ypos.pos;
			icon.spr.transform.position = spr_pos;
			// An icon above the window is pinned to max_y and moved left by its overshoot, so it
			// slides off the left edge as it scrolls further.
			if (!(icon.spr.transform.position.y <= max_y)) {
				float hidden_x = max_y - icon.spr.transform.position.y - GlobalPrefs.screen_width / 2;
				spr_pos = icon.spr.transform.position;
				spr_pos.x = hidden_x;
				icon.spr.transform.position = spr_pos;
				spr_pos = icon.spr.transform.position;
				spr_pos.y = max_y;
				icon.spr.transform.position = spr_pos;
				icon.is_on_screen = false;
			} else if (!(icon.spr.transform.position.y >= min_y)) {
				// Below the window the same happens at min_y: an icon at y=-50 with min_y 40 is
				// pinned at 40 with x at -90 - screen_width/2.
				float hidden_x = icon.spr.transform.position.y - GlobalPrefs.screen_width / 2 - min_y;
				spr_pos = icon.spr.transform.position;
				spr_pos.x = hidden_x;
				icon.spr.transform.position = spr_pos;
				spr_pos = icon.spr.transform.position;
				spr_pos.y = min_y;
				icon.spr.transform.position = spr_pos;
				icon.is_on_screen = false;
			} else {
				icon.is_on_screen = true;
			}
			// The back, timer sprite and text follow the icon at fixed retina-scaled offsets and
			// keep their z order relative to it.
			back_offset = (icon.quest.description.is_main != 2 ? UnityEngine.Vector2.zero : SUPERQUEST_BACK_OFFSET);
			icon.back_spr.transform.position = icon.spr.transform.position + (UnityEngine.Vector3)back_offset;
			icon.timer_spr.transform.position = icon.spr.transform.position;
			icon.timer_txt.go.transform.position = icon.spr.transform.position;
			UnityEngine.Vector3 back_pos = icon.back_spr.transform.position;
			back_pos.z = back_pos.z + 0.001000f;
			icon.back_spr.transform.position = back_pos;
			UnityEngine.Vector3 timer_pos = icon.timer_spr.transform.position;
			timer_pos.z = timer_pos.z - 0.001000f;
			icon.timer_spr.transform.position = timer_pos;
			timer_pos = icon.timer_spr.transform.position;
			timer_pos.x = timer_pos.x + 6 * GlobalPrefs.retina_factor;
			icon.timer_spr.transform.position = timer_pos;
			timer_pos = icon.timer_spr.transform.position;
			timer_pos.y = timer_pos.y - 64 * GlobalPrefs.retina_factor;
			icon.timer_spr.transform.position = timer_pos;
			UnityEngine.Vector3 text_pos = icon.timer_txt.go.transform.position;
			text_pos.z = text_pos.z - 0.002000f;
			icon.timer_txt.go.transform.position = text_pos;
			text_pos = icon.timer_txt.go.transform.position;
			text_pos.x = text_pos.x + 44 * GlobalPrefs.retina_factor;
			icon.timer_txt.go.transform.position = text_pos;
			text_pos = icon.timer_txt.go.transform.position;
			text_pos.y = text_pos.y - 76 * GlobalPrefs.retina_factor;
			icon.timer_txt.go.transform.position = text_pos;
		}
		show_up_arrow = false;
		show_down_arrow = false;
		i = 0;
		// Hidden icons pinned at max_y have y equal to top_y and light the up arrow; those pinned
		// at min_y light the down arrow.
		for (; i < icons.Count; i++) {
			if (!((QuestIcon)icons[i]).is_on_screen) {
				if (!(((QuestIcon)icons[i]).spr.transform.position.y >= top_y)) {
					show_down_arrow = true;
				} else {
					show_up_arrow = true;
				}
			}
		}
		GameGUI.scene_main.GetElementByName("qarr_up").visible = show_up_arrow;
		GameGUI.scene_main.GetElementByName("qarr_down").visible = show_down_arrow;
	}
	
	private static void ReallyShowTutorialArrowAtQuestID (int id)
	{
		QuestIcon icon = QuestBar.GetIconByQId(id);
		// The click lock is set even if no icon is found.
		only_quest_mode = id;
		if (icon == null) {
			UnityEngine.Debug.LogError("Couldn't find icon for quest id = " + id);
		} else {
			icon.DestroyTag();
			show_tutorial_arrow_at_qid = -1;
			GameGUI.tutorial_arrow_spr.GetComponent<UnityEngine.Renderer>().enabled = true;
			BlackHole.OnTutorialArrowShown();
			GameGUI.tutorial_arrow_spr.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0, 0, -90));
			// Puts the arrow at the right edge of the back sprite, half its height down, pointing
			// left at it.
			GameGUI.tutorial_arrow_spr.transform.position = icon.back_spr.transform.position - (UnityEngine.Vector3)new UnityEngine.Vector2(-icon.back_spr.width, UnityEngine.Mathf.Round(icon.back_spr.height / 2));
		}
	}
	
	public static void ShowTutorialArrowAtQuestID (int id)
	{
		UnityEngine.Debug.Log("ShowTutorialArrowAtQuestID " + id);
		only_quest_mode = id;
		// With the HUD hidden, the id waits for the next Redraw to show it.
		if (!GameGUI.hud_really_visible || !GameGUI.hud_visible) {
			show_tutorial_arrow_at_qid = id;
		} else {
			ReallyShowTutorialArrowAtQuestID(id);
		}
	}
	
	public static void QuestBarInit ()
	{
		// Re-registers itself on each call, so reminder-subtype icons get their tag again every
		// QUEST_REMIND_INTERVAL while the HUD is visible.
		GJTimer.AddTimer(Quest.QUEST_REMIND_INTERVAL, new StaticCallable(QuestBarInit));
		if (!(icons == null) && GameGUI.hud_visible && GameGUI.hud_really_visible) {
			foreach (QuestIcon icon in CollectionViews.GetArray<QuestIcon>(icons)) {
				if (icon == null) {
					continue;
				} else if ((icon.quest.description.subtype & QuestDescription.SUBTYPE_REMINDER) != 0) {
					icon.tag.ShowNewQuest();
				}
			}
		}
	}
}


[Serializable]
public partial class QuestCompleteDialog : BigDialog
{
	private QuestDescription quest;
	/// <summary>
	/// The open instance; Redraw checks it to put off rebuilding until the dialog closes.
	/// </summary>
	[NonSerialized]public static QuestCompleteDialog me;
	[NonSerialized]public static bool is_queued;
	[NonSerialized]public static int script_to_exec_on_close = -1;
	
	public virtual void OnFbShare ()
	{
		// Posts the completion with the quest's id, then closes the dialog.
		GJSocial.PostFBStream(GJSocial.FB_POST_QCOMP, quest.id);
		this.Close();
	}
	
	public static void OpenWindow (QuestDescription q)
	{
		new QuestCompleteDialog(q);
	}
	
	public static void CloseWindowsCanToClose ()
	{
		// Closes an open quest dialog and marks the completion window as queued; also closes the
		// collections dialog.
		if (QuestDialog.dlg_visible && !(QuestDialog.me == null)) {
			QuestDialog.me.DoClose();
			is_queued = true;
		}
		if (CollectionsDialog.visible && !(CollectionsDialog.me == null)) {
			CollectionsDialog.me.DoClose();
		}
	}
	
	protected override void ShowDone ()
	{
		base.ShowDone();
		// Saves the player once the dialog is fully shown, then raises the script event.
		MainGame.player.SerializeAndSave(false);
		GameScriptEngine.TextIDEvent("questcompletewindow");
	}
	
	protected override void CloseDone ()
	{
		quest.reward.RestoreDrawOnDialog(scene);
		GJSocial.SilentPostQuestComplete(quest);
		// me must be cleared before Redraw, or Redraw would add another close listener instead of
		// rebuilding the bar.
		me = null;
		base.CloseDone();
		QuestBar.Redraw();
		GameGUI.ShowHUD();
		quest.OnQuestCompleteDialogClosed();
		is_queued = false;
		script_to_exec_on_close = -1;
		GameScriptEngine.QuestCompleteClosed();
		// The cross-promotion ad is shown only from player level 20 up.
		if (MainGame.player.level >= 20) {
			VideoOffers.ShowCrossPromoQuestAd();
		}
	}
}
