using System;

/// <summary>
/// A friend's row ("gift_friend"): the friend's name and picture ("icon"), and the button
/// "btn_donate" ("txt_donate") that sends the chosen gift to the friend, or, when receiving,
/// takes the gift the friend sent ("gift_icon" shows it). "done" marks a row already handled.
/// The invite row (id "fake") opens the Facebook invite instead.
/// </summary>
public partial class FriendSelectDialog
{
	public virtual void FillItem(int n, FacebookFriend p)
	{
		SOLRADORScene s = items[n];
		s.GetElementByName("txt_name").SetText(p.name);
		s.SetElementVisible("done", false);
		s.SetElementVisible("btn_donate", true);
		s.SetElementVisible("txt_donate", true);

		GiftData gd = MainGame.game_data.GetGiftData(sending_mod ? gift_id : p.gift_id);
		GameItem gift = gd != null ? MainGame.game_data.GetItem(gd.item_id) : null;
		s.SetElementVisible("gift_icon", gift != null && p.id != "fake");
		if (gift != null && p.id != "fake")
			s.GetElementByName("gift_icon").SetSprite(gift.icon);

		int row = n;
		if (sending_mod)
		{
			s.GetElementByName("txt_donate").SetText(p.id == "fake" ? GJL.L("INVITE") : GJL.L("SEND_GIFT"));
			string ingame_id = p.ingame_id;
			s.AddListener("btn_donate", new CallableAction(delegate { CheckItem(row, ingame_id, string.Empty); }));
		}
		else
		{
			s.GetElementByName("txt_donate").SetText(GJL.L("TAKE_GIFT"));
			string income_id = p.linked_income != null ? p.linked_income.id : string.Empty;
			s.AddListener("btn_donate", new CallableAction(delegate { CheckItemGet(row, income_id, string.Empty); }));
		}
	}
}
