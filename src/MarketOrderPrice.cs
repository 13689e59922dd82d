using System;
using System.Collections.Generic;

/// <summary>
/// Balance data (GameData.market_orders): what a market may ask for. The market asks for
/// min_count..max_count of item_id and pays price per unit, plus the extra items of reward rew_id.
/// </summary>
[Serializable]
public class MarketOrderPrice
{
	public int id;
	public int item_id;
	public int min_count = 1;
	public int max_count = 1;
	public GameRes price = new GameRes();
	public int rew_id = -1;
	public UnlockData unlock_data = new UnlockData();
	public List<GameTrigger> start_triggers = new List<GameTrigger>();
	public bool use_or_trigers;

	/// <summary>
	/// No triggers means ready; otherwise all of them must be on, or any one in OR mode.
	/// </summary>
	public virtual bool is_ready_to_start
	{
		get
		{
			if (start_triggers.Count == 0)
				return true;
			bool r = !use_or_trigers;
			foreach (GameTrigger t in start_triggers)
			{
				GameTrigger pt = MainGame.player.triggers.GetTrigger(t);
				bool on = (pt != null ? pt : t).is_on;
				r = use_or_trigers ? (r || on) : (r && on);
			}
			return r;
		}
	}
}
