using System;

/// <summary>
/// Statistics record of a market sale: what was sold (item id and reward items) and what it
/// brought.
/// </summary>
[Serializable]
public class StatMarketSell
{
	public string classificator;

	public StatMarketSell(string classificator)
	{
		this.classificator = classificator;
	}

	public virtual void Send(GameRes price)
	{
		StatEngine.OnGameAttribute("market_sell", classificator, price != null ? price.coins : 0, false);
	}
}
