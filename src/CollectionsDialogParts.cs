using System;
using System.Collections.Generic;

/// <summary>
/// A collection's row ("collection_obj"): its name, the item icons "icon1".."icon5" with how many
/// of each the player holds ("txt1".."txt5"), the reward ("rew_icon", "txt_rew") and the exchange
/// button ("btn_exchange"), which trades one of each item for the reward (Pick).
/// </summary>
public partial class CollectionsDialog
{
	[NonSerialized] public static int MAX_COLLECTION_ITEMS = 5;

	public virtual void FillItem(int n, ItemsCollection p)
	{
		SOLRADORScene s = items[n];
		s.GetElementByName("txt_name").SetText(GJL.L(p.name));
		bool all = true;
		for (int i = 1; i <= MAX_COLLECTION_ITEMS; i++)
		{
			bool used = i <= p.items.Count;
			s.GetElementByName("icon" + i).visible = used;
			s.GetElementByName("txt" + i).visible = used;
			if (!used)
				continue;
			int id = p.items[i - 1];
			int have = MainGame.player.resources.GetItemsCount(id);
			if (have <= 0)
				all = false;
			GameItem it = MainGame.game_data.GetItem(id);
			if (it != null)
				s.GetElementByName("icon" + i).SetSprite(it.icon);
			s.GetElementByName("txt" + i).SetText(have + string.Empty);
		}
		p.all_ingr_available = all;

		if (p.icon != null && p.icon != string.Empty)
			s.GetElementByName("rew_icon").SetSprite(p.icon);
		s.GetElementByName("txt_rew").SetText(GJL.L(p.rew_name));
		s.GetElementByName("txt_exchange").SetText(GJL.L("EXCHANGE"));
		int row = n;
		s.AddListener("btn_exchange", new CallableAction(delegate { Pick(row, p); }));
	}
}
