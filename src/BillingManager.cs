using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of the Play store's in-app billing. The catalogue (which products exist, and
/// what they give) comes from the payment server's products file; the prices from the store, or,
/// for a product the store does not describe, from the game server's payment list
/// (AtomDonatePrice.simple_price_count). A purchase is only given once the store reports it paid:
/// crystals and coins at once, a special offer when its success window closes. A given purchase
/// is then consumed (ConfirmPayment); until then its order is kept in MainGame.cache_purchases.
/// </summary>
public class BillingManager
{
	/// <summary>
	/// Where the payment server's text files are: the products file and the assets' versions file.
	/// </summary>
	public static string PAYMENT_SERVER_URL = "http://payments.gameserver.example/android/";

	private static string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// True while GetProductData waits for the store.
	/// </summary>
	public bool pdata_in_progress;

	private bool inited;

	/// <summary>
	/// The paid purchases not consumed yet, by order id.
	/// </summary>
	private Dictionary<string, BillingPurchase> owned = new Dictionary<string, BillingPurchase>();

	public BillingManager()
	{
	}

	private void Init(Action<bool> done)
	{
		if (inited)
		{
			done(true);
			return;
		}
		InAppBilling.Init(PUBLIC_KEY, delegate(bool ok)
		{
			inited = ok;
			if (!ok)
				Debug.LogWarning("BillingManager: billing not available");
			done(ok);
		});
	}

	private static List<string> GetAllProductIds(DonatePrices prices)
	{
		List<string> ids = new List<string>();
		foreach (List<AtomDonatePrice> l in new List<AtomDonatePrice>[] { prices.cri_price, prices.coin_price, prices.offers_price })
			foreach (AtomDonatePrice p in l)
				if (p.prod_id != string.Empty && !ids.Contains(p.prod_id))
					ids.Add(p.prod_id);
		return ids;
	}

	/// <summary>
	/// Asks the store for the prices of the catalogue's products, then delivers the paid purchases
	/// that were not given yet.
	/// </summary>
	public virtual void GetProductData(DonatePrices prices)
	{
		if (pdata_in_progress)
			return;
		pdata_in_progress = true;
		Init(delegate(bool ok)
		{
			if (!ok)
			{
				pdata_in_progress = false;
				return;
			}
			List<string> ids = GetAllProductIds(prices);
			InAppBilling.QueryProducts(ids.ToArray(), delegate(List<BillingProduct> products)
			{
				for (int i = 0; i < products.Count; i++)
				{
					BillingProduct bp = products[i];
					prices.HandleProduct(i, bp.productId, bp.price);
					AtomDonatePrice adp = prices.GetProd(bp.productId);
					if (adp != null && !string.IsNullOrEmpty(bp.currencyCode))
						adp.currency_code = bp.currencyCode;
				}
				// A product the store did not describe shows the game server's price.
				foreach (string id in ids)
				{
					AtomDonatePrice adp = prices.GetProd(id);
					if (adp != null && adp.price_str == string.Empty && adp.simple_price_count != string.Empty)
						prices.ProcessProduct(id, DonatePrices.PRICE_PREF + adp.simple_price_count + DonatePrices.PRICE_SUFF);
				}
				pdata_in_progress = false;
				Debug.Log("BillingManager: product data, " + products.Count + " from the store, has_data = " + prices.has_data);
				if (!prices.has_data && ids.Count > 0)
					MainGame.me.StartCoroutine(GetProductDataWhenPriced(prices));
				InAppBilling.QueryPurchases(OnOwnedPurchases);
			});
		});
	}

	/// <summary>
	/// The game server's price list may come after the store's answer: once it has priced a
	/// product, the catalogue is asked for again.
	/// </summary>
	private IEnumerator GetProductDataWhenPriced(DonatePrices prices)
	{
		while (GetAllProductIds(prices).TrueForAll(id => prices.GetProd(id).simple_price_count == string.Empty))
			yield return null;
		GetProductData(prices);
	}

	private void OnOwnedPurchases(List<BillingPurchase> purchases)
	{
		foreach (BillingPurchase p in purchases)
		{
			if (owned.ContainsKey(p.orderId))
				continue;
			if (MainGame.cache_purchases.Contains(p.orderId))
			{
				// Given before, only the consumption is missing.
				owned[p.orderId] = p;
				ConfirmPayment(p.productId, p.orderId);
			}
			else
			{
				Debug.Log("BillingManager: paid purchase " + p.orderId + " not given yet");
				OnPurchaseSucceeded(p);
			}
		}
	}

	/// <summary>
	/// Buys a product; the store answers through OnPurchaseSucceeded or OnPurchaseFailed.
	/// </summary>
	public virtual void PurchaseProduct(string product_id)
	{
		Debug.Log("BillingManager.PurchaseProduct " + product_id);
		Init(delegate(bool ok)
		{
			if (!ok)
			{
				OnPurchaseFailed(product_id, "billing not available");
				return;
			}
			string payload = MainGame.player != null ? MainGame.player.unique_id : string.Empty;
			InAppBilling.Purchase(product_id, payload, OnPurchaseSucceeded, delegate(string error)
			{
				OnPurchaseFailed(product_id, error);
			});
		});
	}

	/// <summary>
	/// Nothing is given; the bank shows its products again.
	/// </summary>
	private void OnPurchaseFailed(string product_id, string error)
	{
		Debug.Log("BillingManager: purchase of " + product_id + " failed: " + error);
		if (BankWindowNew.me != null && BankWindowNew.visible)
		{
			BankWindowNew.me.ShowWaitingCircle(false);
			BankWindowNew.me.DrawBank(BankWindowNew.open_on_tab);
		}
	}

	/// <summary>
	/// The store reports the purchase paid: the player is given what the product holds.
	/// </summary>
	private void OnPurchaseSucceeded(BillingPurchase p)
	{
		Debug.Log("BillingManager: purchase of " + p.productId + " paid, order " + p.orderId);
		owned[p.orderId] = p;
		AtomDonatePrice.last_trans_id = p.orderId;
		AtomDonatePrice adp = MainGame.prices.GetProd(p.productId);
		if (adp == null)
		{
			// Not in the catalogue: a one-time offer's product, bought from its dialog.
			MainGame.cache_purchases.Add(p.orderId);
			if (OneTimeOfferDialog.me != null && OneTimeOfferDialog.do_not_remove)
				OneTimeOfferDialog.me.CompleteQuest();
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PURCHASE, -1);
			StatEngine.OnPaymentDone(p.productId);
			MainGame.player.SerializeAndSave(true);
			ConfirmPayment(p.productId, p.orderId);
			return;
		}
		string type = adp.type == AtomDonatePrice.CRISTAL ? "Crystals" : adp.type == AtomDonatePrice.GOLD ? "Coins" : "Offer";
		GJStats.LogPurchase(adp.simple_price_count, adp.currency_code, type, adp.prod_id);
		MainGame.cache_purchases.Add(p.orderId);
		if (adp.type == AtomDonatePrice.SPECIAL_OFFERS)
		{
			// The offer is given, and the payment confirmed, when its window closes.
			adp.ShowBuySuccessWindowAndDropOnClose(GJL.L("BUY_SUCCESS_TXT"), p.orderId);
			return;
		}
		int amount = adp.count + adp.bonus;
		if (adp.modifing)
			amount *= GamePresets.GetBestBankModifier(adp.prod_id);
		GameRes res = adp.type == AtomDonatePrice.CRISTAL ? new GameRes(0, 0, 0, 0, 0, amount) : new GameRes(amount, 0, 0, 0, 0, 0);
		MainGame.player.AddRes(res, true, true);
		adp.GivePresetBonus();
		StatEngine.OnPaymentDone(adp.prod_id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PURCHASE, -1);
		MainGame.player.SerializeAndSave(true);
		ConfirmPayment(adp.prod_id, p.orderId);
		AtomDonatePrice.ShowBuySuccessWindow(GJL.L("BUY_SUCCESS_TXT"));
		if (BankWindowNew.me != null && BankWindowNew.visible)
		{
			BankWindowNew.me.ShowWaitingCircle(false);
			BankWindowNew.me.DrawBank(BankWindowNew.open_on_tab);
		}
	}

	/// <summary>
	/// The purchase has been given: the store consumes it, so it can be bought again.
	/// </summary>
	public virtual void ConfirmPayment(string prod_id, string payment_id)
	{
		BillingPurchase p;
		if (payment_id == null || !owned.TryGetValue(payment_id, out p))
		{
			Debug.LogWarning("BillingManager.ConfirmPayment: no paid purchase " + payment_id + " of " + prod_id);
			return;
		}
		InAppBilling.Consume(p, delegate(bool ok)
		{
			if (!ok)
			{
				Debug.LogWarning("BillingManager: order " + payment_id + " not consumed");
				return;
			}
			owned.Remove(payment_id);
			MainGame.cache_purchases.Remove(payment_id);
		});
	}
}
