/*
 * SpecialOfferItem holds one shop offer: store ids, price, icon names, and parallel lists of
 * reward item ids and counts. ParseDrop fills those lists from a text drop string. The GiveReward
 * overloads walk the lists and pass each id/count pair to GameRes.ProcessDrop. LoadIcon starts WWW
 * downloads for icons that are not in an atlas. CreateSponsorpaySpecialOfferItem builds a video
 * offer only when VideoOffers has one available, and the static video fields are shared by all
 * instances.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


[System.Serializable]
public class SpecialOfferItem
{
	public System.String apple_id = "";
	public System.Int32 price;
	public System.String android_id = "";		// id оффера совпадает с id лота
	public System.String name = "";
	public System.String icon = "";
	public System.String sale_icon = "";
	public System.String ga_event_id = "";
	public System.Boolean icon_in_atlas;
	public System.String description = "";
	public System.Int32 type = 0;
	public System.Int32 custom_type = 0;
	public System.String id = "";
	public System.Boolean is_deposit = false;
	
	/// <summary>
	/// Values for the type field.
	/// </summary>
	public static int T_NORMAL = 0;
	public static int T_BESTBUY = 1;


	/// <summary>
	/// Values for the custom_type field; the video offer uses CUST_TYPE_BRANDENGAGE.
	/// </summary>
	public static int CUST_TYPE_NORMAL = 0;
	public static int CUST_TYPE_BRANDENGAGE = 1;
	public static int CUST_TYPE_CRI_PRICE = 2; //price in PLATINUM
	public static int CUST_TYPE_COIN_PRICE = 3; //price in COINS

	public List<int> co_ids = new List<int>();

	public List<int> co_num = new List<int>();	

	/// <summary>
	/// item_ids and item_num are parallel: entry i of one pairs with entry i of the other, and
	/// ParseDrop adds to both together.
	/// </summary>
	public List<int> item_ids = new List<int>();

	public List<int> item_num = new List<int>();

	[NonSerialized]
	public WWW www;

	[NonSerialized]
    public WWW www_sale;

	[NonSerialized]
	public GJAtlasFromWWW icon_img;

    public GJAtlasFromWWW sale_icon_img;

    public int total_count = 9999999;
    public int use_count = 0;

    public DepCrystal dep = new DepCrystal();

	/// <summary>
	/// The video offer of the server's side offers: a rewarded video (VideoOffers) watched to the
	/// end gives its drop. None while no network has a video ready.
	/// </summary>
	public static SpecialOfferItem CreateSponsorpaySpecialOfferItem()
	{
		if (VideoOffers.GetAvailable() == null)
			return null;
		SpecialOfferItem vo = new SpecialOfferItem();
		vo.id = "video";
		vo.name = "VIDEO_OFFER";
		vo.description = "VIDEO_OFFER_TXT";
		vo.icon = "res_coin2";
		vo.icon_in_atlas = true;
		vo.custom_type = CUST_TYPE_BRANDENGAGE;
		// Gives the video offer a single drop of item id 1 with count 1.
		vo.ParseDrop("1,1");
		return vo;
	}

	[NonSerialized]
	public static SpecialOfferItem video_special_offer;

	[NonSerialized]
	public static bool add_video_offer = false;

	public virtual System.String offer_id
	{
		get
		{
			return android_id;
		}
	}

	public virtual void GiveReward (Player player)
	{
		// Everything in the loop runs once per drop entry, so a deposit offer with two entries
		// adds two deposits.
		for(int it = 0; it < item_ids.Count; it++)
		{
			if (offer_id == "novice_pack_1" || offer_id == "novice_pack_2")
			{
				int start_no_ads = -1;
				// Stores the text "-1" under the bank_open key.
				PlayerPrefs.SetString("bank_open", start_no_ads + string.Empty);
			}

			if (is_deposit)
			{
				// Copies the values into a new DepCrystal so the entry in the shared list is not
				// this offer's own dep object.
				DepCrystal tmp_dep = new DepCrystal();
				tmp_dep.total = dep.total;
				tmp_dep.per_day = dep.per_day;
				DepCrystal.cri_deposit.Add(tmp_dep);
			}
			else new GameRes(item_ids[it], item_num[it]).ProcessDrop(0,0);
		}
	}

	/// <summary>
	/// Grants only the item drops, with none of the novice-pack or deposit handling of the Player
	/// overload.
	/// </summary>
	public virtual void GiveReward ()
	{
		for(int it = 0; it < item_ids.Count; it++)
			new GameRes(item_ids[it], item_num[it]).ProcessDrop(0,0);
	}

	public virtual void ParseDrop(String d)
	{
		// For example, "5,2;7,1" gives item_ids [5,7] and item_num [2,1]. Empty segments, such as
		// one after a trailing ';', are skipped, and a segment without exactly two parts is logged
		// and dropped. Int32.Parse throws on non-numeric text.
		String[] s = d.Split(';');
		item_ids.Clear();
		item_num.Clear();
		foreach(String item in s)
		{
			if(item == String.Empty) continue;
			String[] q = item.Split(',');
			if(q.Length != 2)
				Debug.LogError("Error parsing items array in Special Offers: " + item);
			else
			{
				item_ids.Add(System.Int32.Parse(q[0]));
				item_num.Add(System.Int32.Parse(q[1]));
			}
		}
	}

	public virtual void LoadIcon()
	{
		//загрузка иконки акции
        if (icon_in_atlas)
            return;

		// Clears the old images before new downloads start; www_sale is left as it was when there
		// is no sale icon.
		icon_img = null;
        sale_icon_img = null;
		www = new WWW(RefFactory.SERVER_OFFERS_IMG_URL + icon);
		Debug.Log("load icon: " + RefFactory.SERVER_OFFERS_IMG_URL + icon);

        if (sale_icon != String.Empty)
        {
            www_sale = new WWW(RefFactory.SERVER_OFFERS_IMG_URL + sale_icon);
            Debug.Log("load sale icon: " + RefFactory.SERVER_OFFERS_IMG_URL + sale_icon);
        }
	}
}
