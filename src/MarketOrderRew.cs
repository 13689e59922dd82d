using System;

/// <summary>
/// Balance data (GameData.market_rew): the extra items a market sale may give. items is the
/// item list in the "id:count,id:count" form; icon_chance names the icons the market shows for
/// them.
/// </summary>
[Serializable]
public class MarketOrderRew
{
	public int id;
	public string items = string.Empty;
	public string icon_chance = string.Empty;
}
