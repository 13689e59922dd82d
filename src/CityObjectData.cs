/*
 * Describes one kind of city object: its shop, income, build and per-category settings, plus its
 * list of build phases. The current phase is build_phase[all_build_step]. GetShopData and
 * shop_data both return it, and it supplies the display name except for resource packs and roads.
 * GetShopIcon resolves the icon name against the sprite atlases and records in icon_loaded whether
 * it was found, which CheckIconLoaded reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class CityObjectData
{
    public int all_build_step;
    
    public int all_id;
    
    public int all_type;
    
    public byte all_need_map_type;
    
    public UnlockData all_unlock_data;
    
    public int all_bonus_type;
    
    public int all_category;
    
    public int all_custom_sound;
    
    public bool all_in_shop;
    
    public string all_income_str;
    
    public string all_income_icon;
    
    public string all_hint_icon;
    
    public string all_income_name;
    
    public string all_custom_hint;
    
    public string all_orb_icon;

    public int all_custom_shop_group;

    public bool all_movable;

    public bool all_is_special;

    public bool all_can_put_in_inv;

    public int all_bar_id;

    public int all_bar_color;
    
    public string all_shop_icon;
    
    public string all_build_title;
    
    public string all_build_locale;
    
    public string all_finish_build_locale;
    
    public string all_build_orb;
    
    public string all_build_progressbar;
    
    public float ad_fasten_percentage;
    
    public List<CityObjectOrder> product_order_list;
    
    public int product_min_income;
    
    public int product_max_income;
    
    public int decor_rad;
    
    public int decor_profit;
    
    public int pophouse_char_id;
    
    public GameRes res_price;
    
    public GameRes res_income;
    
    public string res_name;
    
    public GameRes road_price;
    
    public string road_name;
    
    public bool dummy_can_delete;

    public int market_global_time;

    public int market_local_time;

    public int market_item_you_have;

    public GameRes market_refresh_price;
    
    public string junk_pop_txt;
    
    public GameRes junk_buy_price;
    
    public bool junk_multiple_put;
    
    public bool junk_mass_remove;
    
    public int junk_dissappear_time;
    
    public List<CityObjectPhase> build_phase;
    
    /// <summary>
    /// Not serialized; set as a side effect of every GetShopIcon call and true until a lookup
    /// fails.
    /// </summary>
    [NonSerialized]
    private bool icon_loaded;
    
    public CityObjectData()
    {
        all_in_shop = true;
        all_income_str = string.Empty;
        all_income_icon = string.Empty;
        all_hint_icon = string.Empty;
        all_income_name = string.Empty;
        all_custom_hint = string.Empty;
        all_orb_icon = string.Empty;
        all_custom_shop_group = -1;
        all_movable = true;
        all_shop_icon = string.Empty;
        all_build_title = string.Empty;
        all_build_locale = "BUILDING";
        all_finish_build_locale = "FINISH_BUILD";
        all_build_orb = "incomplete";
        all_build_progressbar = "compbui";
        product_order_list = new List<CityObjectOrder>();
        junk_mass_remove = true;
        build_phase = new List<CityObjectPhase>();
        icon_loaded = true;
    }
    
    /// <summary>
    /// Throws if all_build_step is outside build_phase; the as cast changes nothing because the
    /// list already holds CityObjectPhase.
    /// </summary>
    public virtual CityObjectPhase GetShopData()
    {
        return build_phase[all_build_step] as CityObjectPhase;
    }
    
    public virtual CityObjectPhase shop_data
    {
        get
        {
            return build_phase[all_build_step] as CityObjectPhase;
        }
    }
    
    public virtual string all_name
    {
        get
        {
            return GetAllName();
        }
    }
    
    /// <summary>
    /// Resource packs and roads use res_name and road_name; every other type reads all_name from
    /// the current phase, so build_phase must hold index all_build_step.
    /// </summary>
    public virtual string GetAllName()
    {
        if (all_type == CityObject.T_RESPACK)
        {
            return res_name;
        }
        if (all_type == CityObject.T_ROAD)
        {
            return road_name;
        }
        
        return GetShopData().all_name;
    }
    
    /// <summary>
    /// Goes through GetAllName, so for types other than resource packs and roads it has the same
    /// dependency on build_phase.
    /// </summary>
    public override string ToString()
    {
        return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[CityObjectData id=", (object)all_id), ", name: "), (object)GetAllName()), ", type: "), (object)all_type), "]");
    }
    
    /// <summary>
    /// An object with no unlock data counts as unlocked; otherwise UnlockData.IsLocked decides for
    /// the current player.
    /// </summary>
    public virtual bool is_locked
    {
        get
        {
            return RuntimeServices.EqualityOperator(all_unlock_data, null) ? false : all_unlock_data.IsLocked(MainGame.player);
        }
    }

    /// <summary>
    /// Linear search that returns the first order with this id, or null when none matches.
    /// </summary>
    public virtual CityObjectOrder GetProductOrderDataByID(int order_id)
    {
        foreach (CityObjectOrder curProductOrder in CollectionViews.GetArray(product_order_list))
        {
            if (curProductOrder.id == order_id)
            {
                return curProductOrder;
            }
        }
        return null;
    }
    
    /// <summary>
    /// A non-empty all_shop_icon takes priority; otherwise the name comes from the id, so id 42
    /// gives coi_42. If no atlas holds the sprite, the method returns coi_unknown and sets
    /// icon_loaded to false.
    /// </summary>
    public virtual string GetShopIcon()
    {
        string _icon_name;
        if (!RuntimeServices.EqualityOperator(all_shop_icon, string.Empty))
        {
            _icon_name = all_shop_icon;
        }
        else
        {
            _icon_name = RuntimeServices.op_Addition("coi_", (object)all_id);
        }
        if (SOLRADOREngine.atlas_dict.GetAtlasForSprite(_icon_name) == null)
        {
            _icon_name = "coi_unknown";
            icon_loaded = false;
        }
        else
        {
            icon_loaded = true;
        }
        return _icon_name;
    }
    
    /// <summary>
    /// Repeats the whole icon lookup, so the flag reflects the atlases at the time of the call.
    /// </summary>
    public virtual bool CheckIconLoaded()
    {
        GetShopIcon();
        return icon_loaded;
    }
}
