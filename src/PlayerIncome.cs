/*
 * Turns a server payload of pending incomes into a queue and presents them to the player one at a
 * time. ReadPlayerIncome rebuilds income_list from the "incomes" array and keeps gift entries out
 * of the queue. GiveIncome starts a single sequence, guarded by starts, by handing ShowIncome to
 * WindowStacker. ShowIncome displays or directly accepts the head of the queue and keeps it in the
 * shared static cur_inc. GiveIncomeRew asks RefFactory to accept that income. NextIncome, given
 * the reply, grants the reward unless the id is listed in "faults", drops the head and shows the
 * next entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable()]
public class PlayerIncome : object
{
	/// <summary>
	/// Incomes still to present; index 0 is the one in progress.
	/// </summary>
	public List<PlayerIncomeInfo> income_list;

	/// <summary>
	/// True while a sequence runs; ShowIncome clears it once the queue is empty, so repeated
	/// GiveIncome calls don't start a second sequence.
	/// </summary>
	public bool starts;

	[NonSerialized()]
	private static PlayerIncomeInfo cur_inc;

	[NonSerialized()]
	public static FacebookFriends frieends_with_gift = new FacebookFriends();

	public PlayerIncome()
	{
		income_list = new List<PlayerIncomeInfo>();
	}

	public virtual void ReadPlayerIncome(Dictionary<string, object> payload)
	{
		// Cleared first, so a null payload or a missing array leaves an empty queue rather than
		// stale entries; ready_for_gifts is not set on those early returns.
		income_list.Clear();
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		ArrayList array = NorteNia.Utilities.DictionaryExtensions.GetArray(payload, "incomes");
		if (RuntimeServices.EqualityOperator(array, null))
		{
			return;
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(array);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			object obj = current;
			// Entries that are not already dictionaries are coerced to one.
			if (!(obj is Dictionary<string, object>))
			{
				obj = RuntimeServices.Coerce(current, typeof(Dictionary<string, object>));
			}
			Dictionary<string, object> dictionary = (Dictionary<string, object>)obj;
			PlayerIncomeInfo playerIncomeInfo = new PlayerIncomeInfo();
			playerIncomeInfo.id = NorteNia.Utilities.DictionaryExtensions.GetString(dictionary, "id");
			UnityRuntimeServices.Update(enumerator, dictionary);
			playerIncomeInfo.SetType(NorteNia.Utilities.DictionaryExtensions.GetString(dictionary, "type"));
			UnityRuntimeServices.Update(enumerator, dictionary);
			playerIncomeInfo.msg = NorteNia.Utilities.DictionaryExtensions.GetString(dictionary, "msg");
			UnityRuntimeServices.Update(enumerator, dictionary);
			playerIncomeInfo.atr = NorteNia.Utilities.DictionaryExtensions.GetDictionaryString(dictionary, "attributes");
			UnityRuntimeServices.Update(enumerator, dictionary);
			// For item types the keys are item ids and must parse as ints, or int.Parse throws;
			// for TYPE_RES the keys are resource names. Other types ignore the map.
			Dictionary<string, int> dictionaryInt = NorteNia.Utilities.DictionaryExtensions.GetDictionaryInt(dictionary, "items");
			UnityRuntimeServices.Update(enumerator, dictionary);
			if (!RuntimeServices.EqualityOperator(dictionaryInt, null))
			{
				IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(dictionaryInt.Keys);
				while (enumerator2.MoveNext())
				{
					object current2 = enumerator2.Current;
					object obj2 = current2;
					if (!(obj2 is string))
					{
						obj2 = RuntimeServices.Coerce(current2, typeof(string));
					}
					string text = (string)obj2;
					int num = playerIncomeInfo.type;
					if (num == PlayerIncomeInfo.TYPE_ITEM || num == PlayerIncomeInfo.TYPE_HIDDEN_ITEM)
					{
						playerIncomeInfo.res.AddItem(int.Parse(text), dictionaryInt[text]);
						UnityRuntimeServices.Update(enumerator2, text);
					}
					else if (num == PlayerIncomeInfo.TYPE_RES)
					{
						string text2 = text;
						UnityRuntimeServices.Update(enumerator2, text);
						// Each name fills one slot of the GameRes constructor (gold, wood, food,
						// amber, ore, cri in argument order); {"wood":30} adds
						// GameRes(0,30,0,0,0,0). Unknown names are skipped.
						if (text2 == "gold")
						{
							playerIncomeInfo.res.Add(new GameRes(dictionaryInt[text], 0, 0, 0, 0, 0));
							UnityRuntimeServices.Update(enumerator2, text);
						}
						else if (text2 == "cri")
						{
							playerIncomeInfo.res.Add(new GameRes(0, 0, 0, 0, 0, dictionaryInt[text]));
							UnityRuntimeServices.Update(enumerator2, text);
						}
						else if (text2 == "ore")
						{
							playerIncomeInfo.res.Add(new GameRes(0, 0, 0, 0, dictionaryInt[text], 0));
							UnityRuntimeServices.Update(enumerator2, text);
						}
						else if (text2 == "wood")
						{
							playerIncomeInfo.res.Add(new GameRes(0, dictionaryInt[text], 0, 0, 0, 0));
							UnityRuntimeServices.Update(enumerator2, text);
						}
						else if (text2 == "food")
						{
							playerIncomeInfo.res.Add(new GameRes(0, 0, dictionaryInt[text], 0, 0, 0));
							UnityRuntimeServices.Update(enumerator2, text);
						}
						else if (text2 == "amber")
						{
							playerIncomeInfo.res.Add(new GameRes(0, 0, 0, dictionaryInt[text], 0, 0));
							UnityRuntimeServices.Update(enumerator2, text);
						}
					}
				}
			}
			// Entries still TYPE_GIFT after ProcessAttributes are kept out of the queue. A gift
			// lacking gift_id or socialdata has become TYPE_UNNOWN and is queued.
			playerIncomeInfo.ProcessAttributes();
			if (playerIncomeInfo.type != PlayerIncomeInfo.TYPE_GIFT)
			{
				income_list.Add(playerIncomeInfo);
			}
		}
		// Set only after the whole array is read, so every gift friend has already been added.
		PlayerIncome.frieends_with_gift.ready_for_gifts = true;
	}

	public virtual void GiveIncome()
	{
		if (starts)
		{
			return;
		}
		starts = true;
		// With nothing to show, the sequence ends at once and waiting_token is cleared, which
		// ShowIncome would otherwise do.
		if (income_list.Count == 0)
		{
			starts = false;
			GJInstagram.waiting_token = false;
		}
		else
		{
			// ShowIncome is passed to WindowStacker as a callback rather than called directly.
			WindowStacker.OpenWindow(new CompilerGenerated.VoidCallable(ShowIncome));
		}
	}

	public virtual void ShowIncome()
	{
		Debug.LogWarning("ShowIncome");
		GJInstagram.waiting_token = false;
		if (income_list.Count == 0)
		{
			starts = false;
			return;
		}
		// cur_inc is set before any branch, so GiveIncomeRew and NextIncome see this entry.
		cur_inc = (PlayerIncomeInfo)income_list[0];
		string text = cur_inc.msg;
		// An empty message falls back to the localized header, used as the caption next to the
		// reward.
		if (text == string.Empty)
		{
			text = GJL.L("SERVER_INCOME_HDR");
		}
		int num = cur_inc.type;
		if (num == PlayerIncomeInfo.TYPE_INSTAGRAM_TOKEN)
		{
			// A token income without "accessToken" is neither accepted nor removed.
			if (cur_inc.atr.ContainsKey("accessToken"))
			{
				GJInstagram.SetToken(cur_inc.atr["accessToken"]);
				this.GiveIncomeRew();
			}
		}
		else if (num == PlayerIncomeInfo.TYPE_ITEM)
		{
			new SimpleWindow(GJL.L("SERVER_INCOME_HDR"), GJL.L("SERVER_INCOME_TXT"), GJL.L("SERVER_INCOME_BTN"), new CompilerGenerated.VoidCallable(GiveIncomeRew), true, true);
			// Only the first item of the entry appears in the window.
			SimpleWindow.me.SetItem(text, cur_inc.res.items[0].GetItem(), RuntimeServices.op_Addition(cur_inc.res.items[0].count, string.Empty));
		}
		else if (num == PlayerIncomeInfo.TYPE_HIDDEN_ITEM)
		{
			this.GiveIncomeRew();
		}
		else if (num == PlayerIncomeInfo.TYPE_QUEST || num == PlayerIncomeInfo.TYPE_QUEST_2)
		{
			this.GiveIncomeRew();
		}
		else if (num == PlayerIncomeInfo.TYPE_RES)
		{
			new SimpleWindow(GJL.L("SERVER_INCOME_HDR"), GJL.L("SERVER_INCOME_TXT"), GJL.L("SERVER_INCOME_BTN"), new CompilerGenerated.VoidCallable(GiveIncomeRew), true, true);
			// Only the first positive resource in the order cri, coins, food, ore, wood, amber is
			// displayed.
			if (cur_inc.res.cri > 0)
			{
				SimpleWindow.me.SetCri(cur_inc.res.cri, text);
			}
			else if (cur_inc.res.coins > 0)
			{
				SimpleWindow.me.SetCoin(cur_inc.res.coins, text);
			}
			else if (cur_inc.res.food > 0)
			{
				SimpleWindow.me.SetFood(cur_inc.res.food, text);
			}
			else if (cur_inc.res.ore > 0)
			{
				SimpleWindow.me.SetOre(cur_inc.res.ore, text);
			}
			else if (cur_inc.res.wood > 0)
			{
				SimpleWindow.me.SetWood(cur_inc.res.wood, text);
			}
			else if (cur_inc.res.amber > 0)
			{
				SimpleWindow.me.SetAmber(cur_inc.res.amber, text);
			}
		}
	}

	private void GiveIncomeRew()
	{
		if (!RuntimeServices.EqualityOperator(SimpleWindow.me, null))
		{
			SimpleWindow.me.HideButton();
		}
		// Until RefFactory reports OK, acceptance is retried every 2 timer units. After that, the
		// accept request is sent with cur_inc.id.
		if (RefFactory.cur_state != RefFactory.OK)
		{
			GJTimer.AddTimer(2, new CompilerGenerated.VoidCallable(GiveIncomeRew));
		}
		else
		{
			RefFactory.IcomeAccept(cur_inc.id);
		}
	}

	public virtual void NextIncome(Dictionary<string, object> payload)
	{
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		// "faults" lists ids the server rejected; a payload without it returns before the queue
		// advances.
		ArrayList array = NorteNia.Utilities.DictionaryExtensions.GetArray(payload, "faults");
		if (RuntimeServices.EqualityOperator(array, null))
		{
			return;
		}
		// Hidden items go through ProcessDropInvisible and all others through ProcessDrop(0, 0).
		if (!array.Contains(cur_inc.id))
		{
			if (cur_inc.type == PlayerIncomeInfo.TYPE_HIDDEN_ITEM)
			{
				cur_inc.res.ProcessDropInvisible();
			}
			else
			{
				cur_inc.res.ProcessDrop(0, 0);
			}
		}
		if (!RuntimeServices.EqualityOperator(SimpleWindow.me, null))
		{
			SimpleWindow.me.OnClosePressed();
		}
		income_list.RemoveAt(0);
		// Presents the new head; when the queue is empty, ShowIncome clears starts and the
		// sequence ends.
		ShowIncome();
	}

	public virtual void z()
	{
	}
}
