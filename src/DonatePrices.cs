/*
 * Keeps a store catalogue in three lists of AtomDonatePrice: cri_price, coin_price and
 * offers_price. FromGJCode rebuilds the lists from a server string, and ToGJCode writes them back
 * in the same shape. ParseProceList and ProcessProduct then fill in prices for products already in
 * the lists. Both go through GetProd, so a price for an id the lists lack is dropped with a
 * warning. FromGJCode clears the lists, so prices set before it runs are lost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UniSeks.Utilities;

[Serializable]
public partial class DonatePrices
{
	[NonSerialized]
	public static string PRICE_PREF = String.Empty;
	[NonSerialized]
	public static string PRICE_SUFF = String.Empty;

	public bool has_data = false;
	public bool has_prod_id = false;
	public bool has_old_data = false;

	public bool has_bonus = false;

	public List<AtomDonatePrice> cri_price;
	public List<AtomDonatePrice> coin_price;
	public List<AtomDonatePrice> offers_price;

	public DonatePrices ()
	{
		// The lists start empty so lookups and ToGJCode work before any data arrives.
		cri_price = new List<AtomDonatePrice>();
		coin_price = new List<AtomDonatePrice>();
		offers_price = new List<AtomDonatePrice>();
	}

	public virtual bool selling_gold
	{
		get {return coin_price.Count != 0;}
	}

	public virtual AtomDonatePrice GetProd(string prod_id)
	{
		AtomDonatePrice p;
		// Searches cri_price, then coin_price, then offers_price. If an id appears in more than
		// one list, the first one found wins.
		p = FindProduct(cri_price, prod_id);
		if (p != null) return p;
		p = FindProduct(coin_price, prod_id);
		if (p != null) return p;
		p = FindProduct(offers_price, prod_id);
		if (p != null) return p;

		Debug.LogWarning("GetProd not found, prod_id: " + prod_id);
		return null;
	}

	public virtual AtomDonatePrice FindProduct(List<AtomDonatePrice> list, string p_id)
	{
		foreach (AtomDonatePrice p in CollectionViews.GetArray<AtomDonatePrice>(list))
		{
			if (p.prod_id == p_id) return p;
		}
		return null;
	}

	public virtual void ParseProceList(Dictionary<string, object> payload)
	{
		// Each value in payload must be a dictionary, because the foreach casts it. Entries with
		// an empty id or a zero price are skipped.
		foreach (Dictionary<string, object> d in payload.Values)
		{
			string prod_id = d.GetString("productId");
			int price = d.GetInt("price");
			if (prod_id != String.Empty && price != 0)
			{
				AtomDonatePrice adp = GetProd(prod_id);
				if (adp != null)
				{
					// The price comes in cents: 199 becomes 199 * 1f / 100 = 1.99, stored as the
					// text "1.99" with currency USD.
					adp.simple_price_count = price * 1f / 100 + String.Empty;
					adp.currency_code = "USD";
				}
			}
		}
	}
	
	public virtual string ToGJCode()
	{
		string s = string.Empty;
		// The leading "#" makes s nonempty, so every entry, the first included, gets a "|" before
		// it, as in "#|a|b". FromGJCode reads the part after "#" and skips the empty piece.
		s += "#";
		foreach (AtomDonatePrice adp in CollectionViews.GetArray<AtomDonatePrice>(cri_price))
		{
			if (s.Length != 0) s += "|";
			s += adp.ToGJCode();
		}
		foreach (AtomDonatePrice adp in CollectionViews.GetArray<AtomDonatePrice>(coin_price))
		{
			if (s.Length != 0) s += "|";
			s += adp.ToGJCode();
		}
		foreach (AtomDonatePrice adp in CollectionViews.GetArray<AtomDonatePrice>(offers_price))
		{
			if (s.Length != 0) s += "|";
			s += adp.ToGJCode();
		}
		return s;
	}

	public virtual void FromGJCode(string s)
	{
		Debug.Log("PRICES from server = " + s);
		cri_price.Clear();
		coin_price.Clear();
		offers_price.Clear();
		s = s.Replace("\n", string.Empty);
		s = s.Replace("\r", string.Empty);
		// Text before the first "#" is ignored. Only arr[1], the part between the first and second
		// "#", is read.
		string[] arr = s.Split(new char[]{'#'});
		if (arr.Length < 2)
		{
			Debug.LogError("Error at DonatePrices.FromGJCode, no Google android part in string:\n" + s);
			return;
		}
		string[] google = arr[1].Split(new char[]{'|'});
		foreach (string d in google)
		{
			if (d.Length == 0) continue;

			AtomDonatePrice adp = new AtomDonatePrice();
			adp.FromGJCode(d);
			int type = adp.type;
			// Type -1 is skipped, and so is any type other than 0, 1 or 2.
			if (type == -1) continue;
			if (type == 0) // coins
				coin_price.Add(adp);
			else if (type == 1)
				cri_price.Add(adp);
			else if (type == 2)
				offers_price.Add(adp);
		}
	}

	internal void HandleProduct(int index, string first, string second)
	{
		// index is not used.
		ProcessProduct(first, second);
	}

	/// <summary>
	/// The store's answer for one product: its id and its price as the store shows it. Known
	/// products get the price text, and the catalogue then has data.
	/// </summary>
	public virtual void ProcessProduct(string prod_id, string price)
	{
		// An unknown id returns early and leaves has_data unchanged.
		AtomDonatePrice adp = GetProd(prod_id);
		if (adp == null)
			return;
		adp.price_str = price;
		has_data = true;
	}
}
