// Stand-in for the Play in-app billing store plugin that the game's BillingManager calls. It
// knows no product details, and answers every purchase unpaid (failed); only a test's own call
// to SetPaidForTests(true) makes purchases go through. A paid purchase is owned until consumed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingProduct
{
	public string productId;
	public string price;
	public string currencyCode;
}

public class BillingPurchase
{
	public string productId;
	public string orderId;
}

public static class InAppBilling
{
	static bool paid;
	static int last_order;
	static readonly List<BillingPurchase> owned = new List<BillingPurchase>();

	/// <summary>For tests only: true makes the next purchases paid.</summary>
	public static void SetPaidForTests(bool value)
	{
		paid = value;
	}

	public static void Init(string publicKey, Action<bool> done)
	{
		Debug.Log("InAppBilling: init");
		done(true);
	}

	public static void QueryProducts(string[] productIds, Action<List<BillingProduct>> done)
	{
		Debug.Log("InAppBilling: product details asked for " + string.Join(",", productIds) + ", none known");
		done(new List<BillingProduct>());
	}

	/// <summary>The purchases paid and not consumed yet.</summary>
	public static void QueryPurchases(Action<List<BillingPurchase>> done)
	{
		done(new List<BillingPurchase>(owned));
	}

	public static void Purchase(string productId, string developerPayload, Action<BillingPurchase> succeeded, Action<string> failed)
	{
		if (!paid)
		{
			Debug.Log("InAppBilling: purchase of " + productId + " not paid");
			failed("not paid");
			return;
		}
		var p = new BillingPurchase { productId = productId, orderId = "order." + (++last_order) };
		owned.Add(p);
		Debug.Log("InAppBilling: purchase of " + productId + " paid, order " + p.orderId);
		succeeded(p);
	}

	/// <summary>Ends the ownership of a paid purchase, so it can be bought again.</summary>
	public static void Consume(BillingPurchase purchase, Action<bool> done)
	{
		bool found = owned.Remove(purchase);
		Debug.Log("InAppBilling: consume " + purchase.orderId + (found ? "" : " (not owned)"));
		done(found);
	}
}
