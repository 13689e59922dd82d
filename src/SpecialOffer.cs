/*
 * Describes a timed in-game offer with products, decides whether it can be shown, and tracks the
 * download of its icons. IsAvailable combines the start time, the remaining seconds, the player's
 * pay group, the start triggers and unused product stock. For an offer with no fixed dates it then
 * sets a window from lifetime_sec and stores it in PlayerPrefs as semicolon-separated
 * SpecialOfferSavedData entries. LoadAllIcons starts WWW requests for the offer and its items, and
 * CheckLoaded must then be polled until it returns true: it turns finished downloads into atlas
 * sprites and retries failed ones after 60 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class SpecialOffer
{
    public int id;
    public string header;
    public string icon;
    public List<SpecialOfferItem> products;
    /// <summary>
    /// Timestamps compared with GJCommon.current_timestamp; 0 means no fixed start or end, and when
    /// both are 0 CheckCustomStartEndDate fills them in.
    /// </summary>
    public int start_date;
    public int end_date;
    public bool balance_offer;
    /// <summary>
    /// Used only when both dates are 0, e.g. lifetime_sec 86400 at timestamp 1000 gives start 1000
    /// and end 87400.
    /// </summary>
    public int lifetime_sec;
    public int type;
    /// <summary>
    /// The highest value wins in GetSpecialOfferWithBestPriority.
    /// </summary>
    public int priotity;
    /// <summary>
    /// Set by LoadAllIcons; until then CheckLoaded returns false for non-balance offers.
    /// </summary>
    [NonSerialized] private bool load_started;
    [NonSerialized] public bool all_loaded;
    /// <summary>
    /// Static cache of saved windows shared by all offers and filled lazily by GetOfferSavedData;
    /// the constructor replaces it with an empty list.
    /// </summary>
    [NonSerialized] public static List<SpecialOfferSavedData> saved_list;
    public List<int> pay_groups;
    private WWW www;
    /// <summary>
    /// Incremented on each LoadAllIcons call; nothing here decrements it.
    /// </summary>
    [NonSerialized] public static int loading_specialoffers_n;
    [NonSerialized] public static int server;
    public List<GameTrigger> start_triggers;
    /// <summary>
    /// True combines start_triggers with OR, false with AND.
    /// </summary>
    public bool use_or_trigers;
    [NonSerialized] public GJAtlasFromWWW icon_img;
    
    /// <summary>
    /// Values for type; the constructor sets type to 1, the SIMPLE_OFFER value.
    /// </summary>
    [NonSerialized] public static int SIMPLE_OFFER = 1;
    [NonSerialized] public static int BANK_OFFR = 2;
    [NonSerialized] public static int BOTH_OFFER = 3;
    
    public SpecialOffer()
    {
        header = string.Empty;
        icon = string.Empty;
        products = new List<SpecialOfferItem>();
        type = 1;
        saved_list = new List<SpecialOfferSavedData>();
        pay_groups = new List<int>();
        start_triggers = new List<GameTrigger>();
    }
    
    public virtual bool IsStarted()
    {
        // A start_date of 0 counts as already started.
        var start = start_date == 0;
        if (!start)
        {
            start = GJCommon.current_timestamp >= start_date;
        }
        return start;
    }
    
    public virtual bool PayGroupIsOk() => pay_groups.Contains(PaymentFlag.GetCurentFlag());
    
    public static SpecialOffer GetSpecialOfferWithBestPriority(List<SpecialOffer> input_list)
    {
        SpecialOffer special_offer = null;
        // Only a strictly higher priotity replaces the current pick, so ties keep the earlier
        // offer; an empty list returns null.
        var array = CollectionViews.GetArray(input_list);
        foreach (SpecialOffer special_offer1 in array)
        {
            if (Equals(special_offer, null))
                special_offer = special_offer1;
            else if (special_offer.priotity < special_offer1.priotity)
                special_offer = special_offer1;
        }
        return special_offer;
    }
    
    public virtual bool IsAvailable()
    {
        var special_offer = this;
        var result = true;
        // Offers with end_date 0 pass the seconds check because GetSecondsLeft returns 1 for them.
        if (!IsStarted() || GetSecondsLeft() <= 0 || !PayGroupIsOk() || !is_ready_to_start)
        {
            result = false;
        }
        else
        {
            // Counts products still in stock, e.g. two products where one has use_count 3 and
            // total_count 3 leave num1 at 1, so the offer stays available; an empty list gives 0
            // and makes it unavailable.
            var num1 = products.Count;
            for (var index = 0; index < products.Count; ++index)
            {
                var product = products[index];
                if (product.use_count >= product.total_count) --num1;
            }
            if (num1 == 0)
            {
                result = false;
            }
            else
            {
                // Runs only after every check passes, so an undated offer's window starts the
                // first time it is found available.
                special_offer.CheckCustomStartEndDate();
                result = true;
            }
        }
        return result;
    }
    
    private void CheckCustomStartEndDate()
    {
        var special_offer = this;
        // Only offers with both dates 0 get a per-player window; a saved entry with the same id
        // restores it so the window outlasts restarts.
        if (start_date == 0 && end_date == 0)
        {
            var offerSavedData = GetOfferSavedData(id);
            if (Equals(offerSavedData, null))
            {
                start_date = GJCommon.current_timestamp;
                end_date = lifetime_sec + start_date;
                offerSavedData = new SpecialOfferSavedData();
                offerSavedData.so_id = id;
                offerSavedData.start_date = start_date;
                offerSavedData.end_date = end_date;
                saved_list.Add(offerSavedData);
                special_offer.SaveOfferDataList();
            }
            else
            {
                start_date = offerSavedData.start_date;
                end_date = offerSavedData.end_date;
            }
        }
    }
    
    public virtual SpecialOfferSavedData GetOfferSavedData(int id)
    {
        // Reads PlayerPrefs only while the cache is empty; entries that ended 2592000 seconds (30
        // days) or more ago are dropped and so are not written back on the next save.
        if (saved_list.Count == 0 && PlayerPrefs.HasKey("saved_offers_data"))
        {
            var str1 = PlayerPrefs.GetString("saved_offers_data");
            var strArray = str1.Split(';');
            var index = 0;
            for (var length = strArray.Length; index < length; ++index)
            {
                var str2 = strArray[index];
                if (str2 == string.Empty)
                    continue;
                var offerSavedData = new SpecialOfferSavedData();
                // A malformed entry makes FromGjString throw.
                offerSavedData.FromGjString(str2);
                if (GJCommon.current_timestamp - offerSavedData.end_date < 2592000)
                    saved_list.Add(offerSavedData);
            }
        }
        var array = CollectionViews.GetArray(saved_list);
        // Returns the first entry with a matching so_id, or null.
        foreach (SpecialOfferSavedData offerSavedData1 in array)
        {
            if (id == offerSavedData1.so_id)
                return offerSavedData1;
        }
        return null;
    }
    
    private void SaveOfferDataList()
    {
        // Rebuilds the whole stored string from the cache on every save; the reader skips empty
        // pieces between ';'.
        var str1 = string.Empty;
        var array = CollectionViews.GetArray(saved_list);
        foreach (SpecialOfferSavedData specialOfferSavedData in array)
        {
            if (!Equals(str1.Length, string.Empty))
                str1 += ";";
            str1 += specialOfferSavedData.ToGjString();
        }
        PlayerPrefs.SetString("saved_offers_data", str1);
    }
    
    public virtual int GetSecondsLeft()
    {
        // An end_date of 0 means no deadline and returns 1; otherwise the result is clamped at 0,
        // e.g. end 1000 at time 1200 gives 0.
        if (end_date == 0) return 1;
        var seconds = end_date - GJCommon.current_timestamp;
        if (seconds < 0)
            seconds = 0;
        return seconds;
    }
    
    public virtual void LoadAllIcons()
    {
        var so = this;
        
        Debug.Log("LoadAllIcons balance_offer = " + balance_offer);
        // Balance offers fetch nothing, and CheckLoaded reports them loaded at once.
        if (balance_offer) return;
        load_started = true;
        ++loading_specialoffers_n;
        all_loaded = false;
        // Only starts the requests; CheckLoaded collects the results.
        so.LoadIcon();
        var array = CollectionViews.GetArray(products);
        foreach (SpecialOfferItem specialOfferItem in array)
        {
            specialOfferItem.LoadIcon();
        }
    }
    
    private void LoadIcon()
    {
        if (balance_offer) return;
        Debug.LogWarning("Load icon " + RefFactory.SERVER_OFFERS_IMG_URL + icon);
        www = new WWW(RefFactory.SERVER_OFFERS_IMG_URL + icon);
        // Clearing icon_img makes CheckLoaded wait for this new request; the method also serves as
        // the 60-second retry callback.
        icon_img = null;
    }
    
    /// <summary>
    /// Moves the product whose string id equals prod_id to the front and keeps the others in order,
    /// e.g. ids 5,7,9 with prod_id 9 become 9,5,7; null items and empty ids are skipped, and an
    /// unknown id changes nothing.
    /// </summary>
    public virtual void SetProdToStart(int prod_id)
    {
        var index1 = -1;
        Debug.Log("Tring to find id = " + prod_id);
        for (var index2 = 0; index2 < products.Count; ++index2)
        {
            if (Equals(products[index2], null))
            {
                continue;
            }
            if (products[index2].id == string.Empty)
            {
                continue;
            }
            if (products[index2].id == prod_id + string.Empty)
            {
                index1 = index2;
                Debug.Log("FIND PROD!!!!");
                break;
            }
        }
        if (index1 == -1)
            return;
        var specialOfferItem = products[index1];
        products.RemoveAt(index1);
        products.Insert(0, specialOfferItem);
    }
    
    public virtual bool is_ready_to_start
    {
        get
        {
            var flag = true;
            // With no triggers there is no condition; in OR mode the fold starts false so one
            // trigger that is on is enough, and in AND mode it starts true so every trigger must
            // be on.
            if (start_triggers.Count == 0)
                return true;
            if (use_or_trigers)
                flag = false;
            var array = CollectionViews.GetArray(start_triggers);
            foreach (GameTrigger gameTrigger in array)
            {
                if (use_or_trigers)
                    flag = flag || gameTrigger.is_on;
                else
                    flag = flag && gameTrigger.is_on;
            }
            return flag;
        }
    }
    
    public virtual bool CheckLoaded()
    {
        if (balance_offer)
        {
            all_loaded = true;
            return true;
        }
        if (all_loaded)
            return true;
        if (!load_started)
            return false;
        // The offer icon comes first; while its request is pending the items are not touched.
        if (Equals(icon_img, null))
        {
            if (Equals(www, null) || !www.isDone)
                return false;
            // On error the request is dropped and LoadIcon is retried after 60 seconds; until then
            // www is null, so polls return false.
            if (www.error != null)
            {
                Debug.LogWarning("ERROR : " + www.error);
                www = null;
                GJTimer.AddTimer(60, new CallableAction(LoadIcon));
                return false;
            }
            icon_img = GJCommonJS.LoadSpriteFromWWWToAtlas(www);
            Debug.LogError("Icon loaded ok");
            www = null;
        }
        var array = CollectionViews.GetArray(products);
        // Items that already have a sprite or an icon in an atlas are skipped; the first item
        // still downloading or failing ends the pass, and finished items keep their sprites, so
        // later polls continue from there.
        foreach (SpecialOfferItem soi in array)
        {
            if (Equals(soi, null))
                Debug.LogError("SpecialOfferItem: soi is null");
            else
            {
                if (!Equals(soi.icon_img, null) || soi.icon_in_atlas)
                {
                    continue;
                }
                if (Equals(soi.www, null) || !soi.www.isDone)
                {
                    return false;
                }
                if (!Equals(soi.www_sale, null) && !soi.www_sale.isDone)
                {
                    return false;
                }
                if (soi.www.error != null)
                {
                    Debug.LogWarning("ERROR : " + soi.www.error + ", URL: " + soi.www.url);
                    soi.www = null;
                    GJTimer.AddTimer(60, new CallableAction(soi.LoadIcon));
                    return false;
                }
                // A failed sale icon reloads both of the item's icons through LoadIcon.
                if (!Equals(soi.www_sale, null) && soi.www_sale.error != null)
                {
                    Debug.LogWarning("ERROR : " + soi.www_sale.error + ", URL: " + soi.www_sale.url);
                    soi.www_sale = null;
                    GJTimer.AddTimer(60, new CallableAction(soi.LoadIcon));
                    return false;
                }
                soi.icon_img = GJCommonJS.LoadSpriteFromWWWToAtlas(soi.www);
                soi.www = null;
                if (Equals(soi.www_sale, null))
                    continue;
                soi.sale_icon_img = GJCommonJS.LoadSpriteFromWWWToAtlas(soi.www_sale);
                soi.www_sale = null;
            }
        }
        // Reached only when every non-null item has a sprite or an icon in an atlas.
        all_loaded = true;
        return true;
    }
}
