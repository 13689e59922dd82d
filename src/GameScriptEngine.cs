using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the balance data's scripts: the tutorial (script 1000 at first start) and scripted
/// events. Each running script does its current item's action, then waits for the item's event
/// (a tap, a GUI event, a building placed, a window closed, some seconds, ...) reported by the
/// static calls below, then moves on; at the end it leaves running. Update drives the timed waits
/// every frame.
/// </summary>
public static class GameScriptEngine
{
	public static List<GameScript> running = new List<GameScript>();

	public static GameScript GetScript(int id)
	{
		if (MainGame.game_data == null)
			return null;
		foreach (GameScript s in MainGame.game_data.scripts)
			if (s.id == id)
				return s;
		return null;
	}

	/// <summary>
	/// Starts script id; the running copy is returned (a blank one, not run, when there is no such
	/// script).
	/// </summary>
	public static GameScript ExecuteScriptByID(int id)
	{
		GameScript src = GetScript(id);
		if (src == null)
		{
			Debug.LogWarning("GameScriptEngine: no script " + id);
			return new GameScript();
		}
		GameScript s = src.CreateRunning();
		running.Add(s);
		Debug.Log("GameScriptEngine: start script " + id);
		Advance(s);
		return s;
	}

	/// <summary>
	/// Does the next items' actions until one has a wait.
	/// </summary>
	private static void Advance(GameScript s)
	{
		while (true)
		{
			s.cur++;
			GameScriptItem it = s.current;
			if (it == null)
			{
				Finish(s);
				return;
			}
			DoAction(s, it);
			if (!running.Contains(s))
				return;
			if (it.wait != GameScriptItem.WAIT_NONE && !WaitIsOver(s, it))
			{
				s.state = GameScript.STATE_WAITING;
				s.wait_start = GJCommon.ticks_in_seconds;
				return;
			}
		}
	}

	private static void Finish(GameScript s)
	{
		s.state = GameScript.STATE_DONE;
		running.Remove(s);
		Debug.Log("GameScriptEngine: script " + s.id + " done");
		if (s.check_item_use_after_end != -1 && MainGame.player != null)
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_USE_ITEM, s.check_item_use_after_end);
	}

	/// <summary>
	/// Waits that are over by themselves (checked on entering them and every frame).
	/// </summary>
	private static bool WaitIsOver(GameScript s, GameScriptItem it)
	{
		if (it.wait == GameScriptItem.WAIT_TIME)
			return GJCommon.ticks_in_seconds - s.wait_start >= it.wait_int;
		if (it.wait == GameScriptItem.WAIT_WINDOWS_CLOSED)
			return !WindowStacker.opened && SimpleWindow.me == null && !QuestDialog.dlg_visible;
		if (it.wait == GameScriptItem.WAIT_QUEST_DONE)
			return MainGame.player != null && MainGame.player.quests.IsQuestComplete(it.wait_int);
		return false;
	}

	private static CityObject FindCO(int id)
	{
		if (MainGame.player == null || id <= 0)
			return null;
		return MainGame.player.GetCurrentMap().FindObjectOfType(CityObject.T_ANY_TYPE, id);
	}

	private static void DoAction(GameScript s, GameScriptItem it)
	{
		int c = it.cmd;
		if (c == GameScriptItem.CMD_MASKOT)
			MaskotWindow.OpenWindow(it.int_param, it.header, it.param);
		else if (c == GameScriptItem.CMD_ARROW_CO)
			GameGUI.ShowTutorialArrowOnCOID(it.int_param);
		else if (c == GameScriptItem.CMD_ARROW_GUI)
			GameGUI.ShowTutorialArrowGUI(it.param);
		else if (c == GameScriptItem.CMD_HIDE_ARROWS)
			GameGUI.HideAllTutorialArrows();
		else if (c == GameScriptItem.CMD_FAIRY_SHOW)
			Fairy.Show(it.pos);
		else if (c == GameScriptItem.CMD_FAIRY_HIDE)
			Fairy.Hide();
		else if (c == GameScriptItem.CMD_FAIRY_TO_CO)
		{
			CityObject co = FindCO(it.int_param);
			if (co != null)
				Fairy.OrbitAround(co);
		}
		else if (c == GameScriptItem.CMD_CINEMATIC)
			GameGUI.StartCinematicAnimation(it.int_param == 1);
		else if (c == GameScriptItem.CMD_FADE)
			GameGUI.StartCinematicFade(it.int_param == 1);
		else if (c == GameScriptItem.CMD_ADD_QUEST)
			MainGame.player.quests.AddQuestByID(it.int_param);
		else if (c == GameScriptItem.CMD_ADD_RES)
		{
			if (it.res != null)
				MainGame.player.AddRes(it.res, true);
		}
		else if (c == GameScriptItem.CMD_CHANGE_CO)
			MainGame.player.GetCurrentMap().ChangeCO(it.param, true);
		else if (c == GameScriptItem.CMD_CHARM_CO)
			MainGame.player.GetCurrentMap().CharmCO(it.param);
		else if (c == GameScriptItem.CMD_WIN_ONLY)
			GameScript.win_only = it.param;
		else if (c == GameScriptItem.CMD_RUN_SCRIPT)
			ExecuteScriptByID(it.int_param);
		else if (c == GameScriptItem.CMD_TUTORIAL_OFF)
		{
			MainGame.player.tutorial_active = false;
			MainGame.player.SetDirty();
			GJStats.LogTutorial();
		}
		else if (c == GameScriptItem.CMD_ONLY_BUILD)
			GameGUI.only_build_id = it.int_param;
		else if (c == GameScriptItem.CMD_SCROLL_TO_CO)
		{
			CityObject co = FindCO(it.int_param);
			if (co != null)
				co.ScrollMapToMe();
		}
		else if (c == GameScriptItem.CMD_HUD)
		{
			if (it.int_param == 1) GameGUI.ShowHUD();
			else GameGUI.HideHUD();
		}
		else if (c == GameScriptItem.CMD_ORDER_ONLY)
			OrdersWindow.SetOrderOnlyMode(it.int_param);
		else if (c == GameScriptItem.CMD_SAVE)
			MainGame.player.SerializeAndSave(false);
		else if (c == GameScriptItem.CMD_BACKGROUND)
		{
			BackgroundPicture.Show(it.param);
			BackgroundPicture.ShowSkipButton(new CallableAction(() => SkipBackground(s)));
		}
		else if (c == GameScriptItem.CMD_BACK_TEXT)
			BackgroundPicture.SetText(it.header, it.int_param == 1, it.param);
		else if (c == GameScriptItem.CMD_BACK_HIDE)
			BackgroundPicture.BackgroundFinalHide();
	}

	/// <summary>
	/// The cut-scene's skip button: the script goes on from the cut-scene's end.
	/// </summary>
	private static void SkipBackground(GameScript s)
	{
		int end = s.items.FindIndex(s.cur, i => i.cmd == GameScriptItem.CMD_BACK_HIDE);
		if (!running.Contains(s) || end == -1)
			return;
		s.cur = end - 1;
		s.state = GameScript.STATE_RUNNING;
		Advance(s);
	}

	/// <summary>
	/// An event happened: every script waiting for it (with a matching id or text) moves on.
	/// </summary>
	private static void OnEvent(int wait, int id, string text)
	{
		foreach (GameScript s in running.ToArray())
		{
			GameScriptItem it = s.current;
			if (s.state != GameScript.STATE_WAITING || it == null || it.wait != wait)
				continue;
			if (text != null && it.wait_param != text)
				continue;
			if (text == null && it.wait_int != -1 && it.wait_int != id)
				continue;
			s.state = GameScript.STATE_RUNNING;
			Advance(s);
		}
	}

	/// <summary>
	/// Every frame: timed and polled waits.
	/// </summary>
	public static void Update()
	{
		foreach (GameScript s in running.ToArray())
		{
			GameScriptItem it = s.current;
			if (s.state == GameScript.STATE_WAITING && it != null && WaitIsOver(s, it))
			{
				s.state = GameScript.STATE_RUNNING;
				Advance(s);
			}
		}
	}

	public static void Tap() { OnEvent(GameScriptItem.WAIT_TAP, -1, null); }
	public static void TextIDEvent(string id) { OnEvent(GameScriptItem.WAIT_TEXT_ID, -1, id); }
	public static void BuildPlace(int co_id) { OnEvent(GameScriptItem.WAIT_BUILD_PLACE, co_id, null); }
	public static void TendStart(int co_id) { OnEvent(GameScriptItem.WAIT_TEND, co_id, null); }
	public static void OpenedBuildCOWindow(int co_id) { OnEvent(GameScriptItem.WAIT_BUILD_WINDOW, co_id, null); }
	public static void FadeDone() { OnEvent(GameScriptItem.WAIT_FADE, -1, null); }
	public static void FairyReached() { OnEvent(GameScriptItem.WAIT_FAIRY, -1, null); }
	public static void QuestCompleteClosed() { OnEvent(GameScriptItem.WAIT_QUEST_COMPLETE_CLOSED, -1, null); }
	public static void TaxCollected() { OnEvent(GameScriptItem.WAIT_TAX, -1, null); }
	public static void CastleOpened() { OnEvent(GameScriptItem.WAIT_CASTLE_OPEN, -1, null); }
	public static void CastleClosed() { OnEvent(GameScriptItem.WAIT_CASTLE_CLOSE, -1, null); }
	public static void DoEvent(int state) { OnEvent(GameScriptItem.WAIT_EVENT, state, null); }
}
