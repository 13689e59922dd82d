/*
 * Runs a one-time offer bought either with a GameRes built from the first objective's count or
 * with an in-app product whose id is that objective's icon_tid. The static do_not_remove flag
 * stops CloseDone from expiring the quest. The static close_anyway flag makes Close end the offer
 * through UberClose. Without close_anyway, Close queues OneTimeOfferDell.Show instead, keeping me
 * so ReOpenWindow can reopen the same quest.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public partial class OneTimeOfferDialog : BigDialog
{
	[NonSerialized]
	public static OneTimeOfferDialog me;
	[NonSerialized]
	public static bool visible;
	[NonSerialized]
	public static bool do_not_remove;
	[NonSerialized]
	public static bool close_anyway;
	public Quest offer_quest;
	public static void OpenWindow(Quest quest)
	{
		new OneTimeOfferDialog(quest);
	}
	public static void ReOpenWindow()
	{
		Debug.Log(RuntimeServices.op_Addition("ReOpenWindow me = ", OneTimeOfferDialog.me));
		if (RuntimeServices.EqualityOperator(OneTimeOfferDialog.me, null))
		{
			return;
		}
		Quest q = OneTimeOfferDialog.me.offer_quest;
		// me is cleared before reopening.
		OneTimeOfferDialog.me = null;
		OneTimeOfferDialog.do_not_remove = false;
		OneTimeOfferDialog.OpenWindow(q);
	}
	public virtual void OnBuyCri()
	{
		// An objective count of 0 makes the offer free, so it completes without spending.
		if (offer_quest.description.objectives[0].count == 0)
		{
			this.CompleteQuest();
			return;
		}
		GameRes gameRes = new GameRes(0, 0, 0, 0, 0, offer_quest.description.objectives[0].count);
		// Set before spending so a close during the purchase leaves the quest in place.
		OneTimeOfferDialog.do_not_remove = true;
		MainGame.player.SpendRes(new StatCriSpend("onetimeoffer_" + offer_quest.description.id, 1), gameRes, delegate
		{
			this.CompleteQuest();
		});
	}
	public virtual void OnBuyProduct()
	{
		if (!RuntimeServices.EqualityOperator(offer_quest, null))
		{
			OneTimeOfferDialog.do_not_remove = true;
			MainGame.billing.PurchaseProduct(offer_quest.description.objectives[0].icon_tid);
		}
	}
	public virtual void CompleteQuest()
	{
		Debug.Log("CompleteQuest");
		if (!RuntimeServices.EqualityOperator(offer_quest, null))
		{
			// Logs oo_stat_name when it is set, otherwise "Purchase:OneTimeOffer:" plus the quest
			// id.
			if (offer_quest.description.oo_stat_name == string.Empty)
			{
				GJStats.LogCustomEvent(RuntimeServices.op_Addition("Purchase:OneTimeOffer:", offer_quest.description.id));
			}
			else
			{
				GJStats.LogCustomEvent(offer_quest.description.oo_stat_name);
			}
		}
		if (!RuntimeServices.EqualityOperator(this.offer_quest, null))
		{
			MainGame.player.quests.ProcessRemoveQuestAndComplete(this.offer_quest);
		}
		// Nulling the quest before Close means UberClose's RemoveQuest finds nothing, so a
		// completed offer is not also marked expired.
		this.offer_quest = null;
		OneTimeOfferDialog.close_anyway = true;
		this.Close();
	}
	private void RemoveQuest()
	{
		if (!RuntimeServices.EqualityOperator(offer_quest, null))
		{
			MainGame.player.quests.ProcessRemoveQuestExpired(offer_quest);
		}
	}
	public override void Close()
	{
		// After this, do_not_remove is true whenever Close has run.
		if (!do_not_remove)
		{
			do_not_remove = true;
		}
		if (!close_anyway)
		{
			WindowStacker.OpenWindow(new CallableAction(OneTimeOfferDell.Show));
		}
		else
		{
			this.UberClose();
		}
		base.Close();
	}
	public virtual void UberClose()
	{
		this.RemoveQuest();
		OneTimeOfferDialog.me = null;
		// Reset so the next dialog's Close queues OneTimeOfferDell.Show again unless a completion
		// sets the flag.
		OneTimeOfferDialog.close_anyway = false;
	}
	protected override void CloseDone()
	{
		if (!do_not_remove)
		{
			this.RemoveQuest();
			OneTimeOfferDialog.me = null;
		}
		base.CloseDone();
	}
}
