/*
 * Buys a missing resource with crystals: StorOk spends price and, once that succeeds, BuyRes adds
 * res_to_buy even past storage cap, then spends res_needed with the caller's callback.
 */
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public partial class BuyResBubble : SideFairyBubble
{
	public GameRes res_to_buy;
	public GameRes res_needed;
	public GameRes price;
	public ICallable on_buy_func;
	public bool need_spend_res;
	public Vector2 pos_popup;
	public StatCriSpend buy_desc;

	private void OnBuyRes()
	{
		StorOk();
	}

	private void StorOk()
	{
		MainGame.player.SpendRes(new StatCriSpend("CrystalsSpent", res_to_buy), price, BuyRes, pos_popup);
		// Crystal spending is logged only for crystal-only prices.
		if (price.IsCriOnly())
		{
			StatEngine.OnCriSpend(StatEngine.T_BUY_RESOURSES, price.cri);
		}
		OnClosePressed();
	}

	private void BuyRes()
	{
		MainGame.player.AddResOverCap(res_to_buy, true);
		MainGame.player.SpendRes(buy_desc, res_needed, on_buy_func, need_spend_res);
	}
}
