/*
 * Describes one pending income: its server id, a numeric type, the reward in res, string
 * attributes and a message. SetType maps the server's type string onto the TYPE_ constants.
 * ProcessAttributes, called once the fields are filled, reports a quest objective for the two
 * quest types, or turns a gift entry into a friend record in PlayerIncome.frieends_with_gift.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable()]
public class PlayerIncomeInfo
{
	[NonSerialized()]
	public static int TYPE_UNNOWN;

	[NonSerialized()]
	public static int TYPE_ITEM = 1;

	[NonSerialized()]
	public static int TYPE_RES = 2;

	[NonSerialized()]
	public static int TYPE_HIDDEN_ITEM = 3;

	[NonSerialized()]
	public static int TYPE_INSTAGRAM_TOKEN = 4;

	[NonSerialized()]
	public static int TYPE_GIFT = 5;

	[NonSerialized()]
	public static int TYPE_QUEST = 6;

	[NonSerialized()]
	public static int TYPE_QUEST_2 = 7;

	public string id;

	public int type;

	public GameRes res;

	public Dictionary<string, string> atr;

	public string msg;

	public PlayerIncomeInfo()
	{
		res = new GameRes();
		atr = new Dictionary<string, string>();
		msg = string.Empty;
	}

	public virtual void SetType(string s_type)
	{
		string text = s_type;
		if (text == "item")
		{
			type = TYPE_ITEM;
		}
		else if (text == "res")
		{
			type = TYPE_RES;
		}
		else if (text == "hidden_item")
		{
			type = TYPE_HIDDEN_ITEM;
		}
		else if (text == "instagram")
		{
			type = TYPE_INSTAGRAM_TOKEN;
		}
		else if (text == "gift")
		{
			type = TYPE_GIFT;
		}
		else if (text == "cheetos_register")
		{
			type = TYPE_QUEST;
		}
		else if (text == "cheetos_code")
		{
			type = TYPE_QUEST_2;
		}
		else
		{
			// Any other string, including null, gives TYPE_UNNOWN.
			type = TYPE_UNNOWN;
		}
	}

	public virtual void ProcessAttributes()
	{
		int num = type;
		if (num != TYPE_GIFT)
		{
			if (num == TYPE_QUEST)
			{
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_GET_INCOME, -1);
			}
			else if (num == TYPE_QUEST_2)
			{
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_GET_INCOME_2, -1);
			}
		}
		else
		{
			// A gift needs both "gift_id" and "socialdata"; missing either turns it into
			// TYPE_UNNOWN and stops. gift_id must parse as an int.
			FacebookFriend facebookFriend = new FacebookFriend();
			if (atr.ContainsKey("gift_id"))
			{
				facebookFriend.gift_id = int.Parse(atr["gift_id"]);
			}
			else
			{
				type = TYPE_UNNOWN;
				return;
			}
			if (atr.ContainsKey("socialdata"))
			{
				string[] array = atr["socialdata"].Split(",".ToCharArray());
				// socialdata must split into exactly three parts (in-game id, name, picture URL);
				// otherwise those fields stay unset, but the friend is still processed.
				if (array.Length == 3)
				{
					facebookFriend.ingame_id = array[0];
					facebookFriend.name = array[1];
					facebookFriend.pic_url = array[2];
				}
			}
			else
			{
				type = TYPE_UNNOWN;
				return;
			}
			facebookFriend.linked_income = this;
			// The friend is added only when game data has a gift for this id. Otherwise a warning
			// is logged, and the entry stays TYPE_GIFT, so it is still left out of the queue.
			if (!RuntimeServices.EqualityOperator(MainGame.game_data.GetGiftData(facebookFriend.gift_id), null))
			{
				PlayerIncome.frieends_with_gift.AddFriendFromIncome(facebookFriend);
			}
			else
			{
				UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition("No gift data for id = ", facebookFriend.gift_id));
			}
		}
	}
}
