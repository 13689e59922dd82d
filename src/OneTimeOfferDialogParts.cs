using System;

/// <summary>
/// A one-time offer (scene "one_time_offer"), given as a quest: its name, text, icon and what it
/// gives ("iback_N"/"icon_N"/"txt_ic_N"), and the buy button: the first objective is the price,
/// in crystals (ACT_OO_CRI, its count) or as a store product (ACT_OO_PROD, its icon_tid is the
/// product id).
/// </summary>
public partial class OneTimeOfferDialog
{
	public OneTimeOfferDialog(Quest quest)
	{
		me = this;
		visible = true;
		do_not_remove = false;
		offer_quest = quest;
		DrawScene("one_time_offer", false);
		if (scene == null)
			return;
		QuestDescription d = quest.description;
		QuestObjective price = d.objectives[0];
		scene.GetElementByName("txt_header").SetText(GJL.L(d.name));
		scene.GetElementByName("txt_desc").SetText(GJL.L(d.main_text));
		if (d.icon_tid != null && d.icon_tid != string.Empty)
			scene.GetElementByName("icon").SetSprite(d.icon_tid);
		if (d.reward != null)
			d.reward.DrawOnDialog(scene, false, true);

		int left = quest.time_left;
		scene.GetElementByName("txt_timer").visible = left > 0;
		if (left > 0)
			scene.GetElementByName("txt_timer").SetText(GameGUI.FormatTime(left));

		if (price.type == QuestObjective.ACT_OO_PROD)
		{
			AtomDonatePrice p = MainGame.prices.GetProd(price.icon_tid);
			scene.GetElementByName("txt_price").SetText(p != null ? BankWindowNew.FixPriceString(p.price_str) : string.Empty);
			scene.AddListener("btn_buy", new CallableAction(OnBuyProduct));
		}
		else
		{
			scene.GetElementByName("txt_price").SetText(price.count == 0 ? GJL.L("FREE") : GJL.CHAR_CRI + " " + price.count);
			scene.AddListener("btn_buy", new CallableAction(OnBuyCri));
		}
		StartAppearAnimation();
	}
}
