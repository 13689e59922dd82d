using System;
using System.Collections.Generic;

/// <summary>
/// A script of the balance data (GameData.scripts): the tutorial (1000) and scripted events. A
/// running copy (GameScriptEngine.running) goes through its items one by one, each waiting for
/// its event before the next.
/// </summary>
[Serializable]
public class GameScript
{
	/// <summary>
	/// The GUI element the player may use while a script leads (empty: all).
	/// </summary>
	[NonSerialized] public static string win_only = string.Empty;

	[NonSerialized] public static int STATE_RUNNING = 0;
	[NonSerialized] public static int STATE_WAITING = 1;
	[NonSerialized] public static int STATE_WAITING_EDIT_PRESS = 100;
	[NonSerialized] public static int STATE_DONE = 2;

	public int id;
	public List<GameScriptItem> items = new List<GameScriptItem>();

	[NonSerialized] public int cur = -1;
	[NonSerialized] public int state = STATE_RUNNING;
	[NonSerialized] public float wait_start;
	/// <summary>
	/// A timed item whose end ran this script: when the script ends its use is counted.
	/// </summary>
	[NonSerialized] public int check_item_use_after_end = -1;

	public GameScript()
	{
	}

	/// <summary>
	/// A fresh running copy; the items are shared with the balance data.
	/// </summary>
	public virtual GameScript CreateRunning()
	{
		GameScript s = new GameScript();
		s.id = id;
		s.items = items;
		return s;
	}

	public virtual GameScriptItem current
	{
		get { return cur >= 0 && cur < items.Count ? items[cur] : null; }
	}
}
