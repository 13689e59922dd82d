/*
 * A serializable preset record with a type code, a start/end time window and per-type data parsed
 * from a colon-separated modifier string. Static helpers ask MainGame.game_data for live presets
 * of a given type and act on them: they pick bank multipliers, show banners and the rate window,
 * hand out quests and schedule a local notification. Several helpers re-queue themselves through
 * GJTimer until the player or the screen is ready. Banner icons load through a WWW request that
 * BannerCheckLoaded polls, and it builds the atlas sprite once the request finishes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A single preset's data. Its type code and extra fields are filled in by assigning a string to
/// the modifier property.
/// </summary>
[System.Serializable]
public class GamePresets{
    /// <summary>
    /// Values for the type field. The modifier setter assigns these, and PRESET_TYPE_UNKNOWN marks
    /// a modifier whose fields did not parse into a usable preset.
    /// </summary>
    public static int PRESET_TYPE_UNKNOWN = 0;
    public static int PRESET_TYPE_X3      = 1; //дополнительный множитель на банк
    public static int PRESET_TYPE_BANNER  = 3; //баннер
    public static int PRESET_TYPE_NOTIF   = 4; //пуш уведомление
    public static int PRESET_TYPE_BBONUS  = 5; //бесплатный бонус
    public static int PRESET_TYPE_RATE    = 6; //рейтинг
    public static int PRESET_TYPE_URLBANNER    = 7; //баннер с ссылкой
    public static int PRESET_TYPE_SPBANNER    = 8; //баннер special оффер
    public static int PRESET_TYPE_RATE_5STAR    = 9; //рейтинг 5 звезд
    public static int PRESET_TYPE_RATE_VERSION  = 10; //рейтинг 3-й variant
    public static int PRESET_TYPE_GIVEQUEST  = 11; //раздает квест по пресету
    public static int PRESET_TYPE_GIVEQUESTDATE  = 12; //раздает квест по пресету (НЕ действительно дата)
    public static int PRESET_TYPE_EXITBANNER  = 13; //баннер при выходе из игры с ссылкой
    public static int PRESET_TYPE_IDLEBANNER  = 14; //баннер по таймеру простой
    public static int PRESET_TYPE_BANNER_BANK = 15; //баннер в банке
    public static int PRESET_TYPE_LEADER_BANNER = 16; //баннер лидерборда
    public static int PRESET_TYPE_IDLEOFFER  = 17; //баннер по таймеру оффер
    public static int PRESET_TYPE_QUEST_BANNER  = 21; //баннер для квеста
    
    /// <summary>
    /// id keys the per-player start times kept by SavedPreset and the rate-window storage key.
    /// </summary>
    public int id;
    /// <summary>
    /// start_date and end_date are compared with GJCommon.current_timestamp in is_live, time_left
    /// and TryAddPresetNotification.
    /// </summary>
    public long start_date;
    public long end_date;
    public int type;
    private string _modifier = string.Empty;
    
    /// <summary>
    /// When set, is_live ignores end_date and AutoUpdateTimeListener shows the ENDLESS text instead
    /// of a countdown.
    /// </summary>
    public bool preset_endless;
    
    public float min_version;
    
    private string _banner_link = string.Empty;
    /// <summary>
    /// Click-through target for url, idle and exit banners; the idleoffer branch stores its raw ids
    /// field here without the prefix.
    /// </summary>
    public string banner_url 	= string.Empty;
    /// <summary>
    /// banner_exclusive_id and banner_offer_id come from a field of the form "a,b", and the preset
    /// becomes UNKNOWN unless there are exactly two parts.
    /// </summary>
    public int banner_exclusive_id;
    public int banner_offer_id;
    /// <summary>
    /// An empty list means the preset applies to every locale (see IsTargetLocaleOk).
    /// </summary>
    public List<string> target_locale = new List<string>();
    /// <summary>
    /// Set only by the qbanner branch from the modifier's third field.
    /// </summary>
    public int banner_quest_id;    
    /// <summary>
    /// For any locale other than "en", every "_en" in the link is replaced with "_" plus the locale
    /// code, so "img_en.png" becomes "img_ru.png" for locale "ru". The replacement happens on each
    /// read and is not stored.
    /// </summary>
    public virtual string banner_link {get{
        if(GJL.GetLocaleCode() != "en"){
            return _banner_link.Replace("_en","_" + GJL.GetLocaleCode());
        }

        return _banner_link;
    }}
    /// <summary>
    /// Splits a comma list such as "en,ru," into "en" and "ru", dropping empty entries. An empty
    /// input adds nothing. Entries are appended to whatever target_locale already holds.
    /// </summary>
    void ParseTargetLocales(string s){
        if(s == string.Empty) return;
        string[] all_loc = s.Split(","[0]);
        foreach(string l in all_loc){
            if(l != string.Empty)
                target_locale.Add(l);
        }
           
    }
    /// <summary>
    /// Exact, case-sensitive match of GJL.GetLocaleCode() against the listed codes.
    /// </summary>
    public virtual bool IsTargetLocaleOk(){
        if(target_locale.Count > 0)
           return target_locale.Contains(GJL.GetLocaleCode());
        return true;   
    }
    /// <summary>
    /// Banner display and loading state. TryShowBanner sets baner_was_shown, and LoadBannerIcons,
    /// LoadBannerIcon and BannerCheckLoaded drive the other flags, the WWW request and the
    /// resulting atlas image.
    /// </summary>
    public bool baner_was_shown;
    public bool baner_start_loading;
    public bool banner_load_started;
    public bool banner_all_loaded;
    public WWW banner_www;
    public GJAtlasFromWWW banner_icon_img;
    
    /// <summary>
    /// Write-only property. The value must be a string whose first ':'-separated field names the
    /// preset kind; the remaining fields are read per kind below. A kind that matches no branch
    /// leaves type and all fields unchanged.
    /// </summary>
    public virtual object modifier{
        set
        {
            string modifier = value as string;

            // Example: "bank_x:3:3600:p1;p2:t1;t2" gives arr =
            // ["bank_x","3","3600","p1;p2","t1;t2"].
            var arr = modifier.Split(":"[0]);
            string rez_trigers_str = string.Empty;
            string[] all_start_trigers = null;
            string[] all_part_trigers = null;
            int i = 0;

            string preset_type = arr[0];
            if (preset_type == "bank_x")
            {
                // bank_x reads, in order, the multiplier, a per-player live time (0 means none,
                // see time_left_for_bank) and a ';' list of product ids for offers_list.
                // Everything after that is trigger text. With the example above, bank_multiplyer
                // is 3, preset_live_time is 3600, offers_list gets p1 and p2, and the triggers are
                // t1 and t2. int.Parse throws on non-numeric fields.
                this._modifier = value as string;
                type    = PRESET_TYPE_X3;
                bank_multiplyer = int.Parse(arr[1]);
                rez_trigers_str = string.Empty;
                preset_live_time = int.Parse(arr[2]);
                var all_offers = arr[3].Split(";"[0]);
                foreach(string one_offer in all_offers) offers_list.Add(one_offer);

                

                // Fields from this index on are joined back with ':', so a trigger string that
                // itself contained ':' is restored whole before further splitting.
                for (i = 4; i < arr.Length; i++)
                {
                    if (rez_trigers_str.Length > 0) rez_trigers_str += ":";
                    rez_trigers_str += arr[i];
                }

                // Any '|' switches IsOk to OR mode. Only the text after the last '|' becomes
                // triggers: "a|b;c" yields OR mode with triggers b and c.
                all_part_trigers = rez_trigers_str.Split("|"[0]);
                if(all_part_trigers.Length > 1) use_or_trigers = true;

                all_start_trigers = all_part_trigers[all_part_trigers.Length-1].Split(";"[0]);
                // Clearing first keeps a repeated assignment from stacking triggers. Split always
                // returns at least one piece, so at least one GameTrigger is created here, even
                // from empty text.
                this.start_trigers.Clear();
                foreach(string trig_str in all_start_trigers){
                    var trig = new GameTrigger(trig_str);
                    this.start_trigers.Add(trig);
                }
            } else
            if (preset_type == "banner")
            {
                Debug.Log("got banner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 3){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    
                    var ids_arr = arr[2].Split(","[0]);
                    if(ids_arr.Length != 2){
                        type = PRESET_TYPE_UNKNOWN;
                    } else {
                        banner_exclusive_id = int.Parse(ids_arr[0]);
                        banner_offer_id = int.Parse(ids_arr[1]);

                        if (arr.Length > 3) ParseTargetLocales(arr[3]);

                        type = PRESET_TYPE_BANNER;
                        // With no trigger fields, start_trigers stays as it was and IsOk falls
                        // back to its AND default.
                        if (arr.Length <= 4) return;

                        rez_trigers_str = string.Empty;


                        for (i = 4; i < arr.Length; i++)
                        {
                            if (rez_trigers_str.Length > 0) rez_trigers_str += ":";
                            rez_trigers_str += arr[i];
                        }

                        all_part_trigers = rez_trigers_str.Split("|"[0]);
                        if(all_part_trigers.Length > 1) use_or_trigers = true;

                        all_start_trigers = all_part_trigers[all_part_trigers.Length-1].Split(";"[0]);
                        this.start_trigers.Clear();
                        foreach(string trig_str in all_start_trigers){
                            var trig = new GameTrigger(trig_str);
                            this.start_trigers.Add(trig);
                        }
                        
                        Debug.Log("got banner ok!");
                    }
                }
            } else
            if (preset_type == "leader_banner")
            {
                // leader_banner needs only a link; the optional third field is a locale list and
                // there are no triggers.
                Debug.Log("got leader_banner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 2){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    
                    
                    if (arr.Length > 2) ParseTargetLocales(arr[2]);

                    type = PRESET_TYPE_LEADER_BANNER;
                    Debug.Log("got leaderbanner ok!");
                    
                }
            } else
            if (preset_type == "urlbanner")
            {
                // urlbanner: image link, click-through url, optional locales, and triggers from
                // field 4, parsed the same way as in bank_x.
                Debug.Log("got urlbanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 3){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    banner_url = "http://"+arr[2];
                    
                    if (arr.Length > 3) ParseTargetLocales(arr[3]);
                    type = PRESET_TYPE_URLBANNER;

                    if (arr.Length <= 4) return;

                    rez_trigers_str = string.Empty;


                    for (i = 4; i < arr.Length; i++)
                    {
                        if (rez_trigers_str.Length > 0) rez_trigers_str += ":";
                        rez_trigers_str += arr[i];
                    }

                    all_part_trigers = rez_trigers_str.Split("|"[0]);
                    if(all_part_trigers.Length > 1) use_or_trigers = true;

                    all_start_trigers = all_part_trigers[all_part_trigers.Length-1].Split(";"[0]);
                    this.start_trigers.Clear();
                    foreach(string trig_str in all_start_trigers){
                        var trig = new GameTrigger(trig_str);
                        this.start_trigers.Add(trig);
                    }

                    Debug.Log("got urlbanner ok!");
                }
            } else
            if (preset_type == "bankbanner")
            {
                // bankbanner has no ids field, so the locale list is field 2 and triggers start at
                // field 3 instead of 4.
                Debug.Log("got bankbanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 2){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];

                    if (arr.Length > 2) ParseTargetLocales(arr[2]);
                    type = PRESET_TYPE_BANNER_BANK;
                    if (arr.Length <= 3) return;

                    type = PRESET_TYPE_BANNER_BANK;
                    
                    rez_trigers_str = string.Empty;


                    for (i = 3; i < arr.Length; i++)
                    {
                        if (rez_trigers_str.Length > 0) rez_trigers_str += ":";
                        rez_trigers_str += arr[i];
                    }

                    all_part_trigers = rez_trigers_str.Split("|"[0]);
                    if(all_part_trigers.Length > 1) use_or_trigers = true;

                    all_start_trigers = all_part_trigers[all_part_trigers.Length-1].Split(";"[0]);
                    this.start_trigers.Clear();
                    foreach(string trig_str in all_start_trigers){
                        var trig = new GameTrigger(trig_str);
                        this.start_trigers.Add(trig);
                    }

                    Debug.Log("got bankbanner ok!");
                }
            } else
            if (preset_type == "idlebanner")
            {
                // idlebanner needs six fields: link, url, idle_lvl, idle_delay and idle_period,
                // with optional locales at field 6.
                Debug.Log("got idlebanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 6){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    banner_url = "http://"+arr[2];
                    idle_lvl = int.Parse(arr[3]);
                    idle_delay = int.Parse(arr[4]);
                    // The period field is multiplied by 3600, so "2" stores 7200.
                    idle_period = int.Parse(arr[5]) * 3600;

                    if (arr.Length > 6) ParseTargetLocales(arr[6]);
                    type = PRESET_TYPE_IDLEBANNER;
                    
                    Debug.Log("got idlebanner ok!");
                    
                }
            }else
             if (preset_type == "idleoffer")
            { 
                 // idleoffer uses field 2 both as banner_url and as the "exclusive,offer" id pair.
                 // The remaining fields match idlebanner.
                 Debug.Log("got idleoffer "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 6){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    banner_url = arr[2];
                    
                    var ids_arr = arr[2].Split(","[0]);
                    if(ids_arr.Length != 2){
                        type = PRESET_TYPE_UNKNOWN;
                    } else {
                        banner_exclusive_id = int.Parse(ids_arr[0]);
                        banner_offer_id = int.Parse(ids_arr[1]);

                        idle_lvl = int.Parse(arr[3]);
                        idle_delay = int.Parse(arr[4]);
                        idle_period = int.Parse(arr[5]) * 3600;

                        if (arr.Length > 6) ParseTargetLocales(arr[6]);

                        type = PRESET_TYPE_IDLEOFFER;
                        
                        Debug.Log("got idleoffer ok!");
                    }
                }
            } else
            if (preset_type == "spbanner")
            {
                // spbanner: link plus an optional locale list; it has no triggers.
                Debug.Log("got spbanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 2){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    _banner_link = "http://"+arr[1];
                    if (arr.Length > 2) ParseTargetLocales(arr[2]);
                    type = PRESET_TYPE_SPBANNER;
                    Debug.Log("got spbanner ok!");
                }
            } else
            if (preset_type == "qbanner")
            {
                // qbanner has no length check and reads fields 1 and 2 directly, so it needs at
                // least three fields. Field 2 is the quest id, and field 3 is an optional locale
                // list.
                Debug.Log("got qbanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                _banner_link = "http://"+arr[1];
                banner_quest_id = int.Parse(arr[2]);
                if (arr.Length > 3) ParseTargetLocales(arr[3]);
                type = PRESET_TYPE_QUEST_BANNER;
                Debug.Log("got qbanner ok!");
            } else
            if (preset_type == "exitbanner")
            {
                Debug.Log("got exitbanner "+modifier+", "+arr.Length);
                this._modifier = value as string;
                if(arr.Length < 3){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    
                    _banner_link = "http://"+arr[1];
                    banner_url = "http://"+arr[2];
                    if (arr.Length > 3) ParseTargetLocales(arr[3]);
                    type = PRESET_TYPE_EXITBANNER;
                    Debug.Log("got exitbanner ok!");
                    
                }
            } else
            if (preset_type == "Push")
            {
                // Push does not store _modifier. type is set first and reset to UNKNOWN when fewer
                // than three fields are present.
                type    = PRESET_TYPE_NOTIF;
                if(arr.Length < 3){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    // Field 1 is the English text and field 2 the text for all other locales.
                    // Fields 3 and 4 are the matching button labels; without them the localized
                    // "PLAY" label is used.
                    notif_txt = (GJL.GetLocaleCode() == "en") ? arr[1] : arr[2];
                    if (arr.Length < 5) {
                        notif_btn = GJL.L("PLAY");
                    } else {
                        notif_btn = (GJL.GetLocaleCode() == "en") ? arr[3] : arr[4];
                    }
                }

            } else
            if (preset_type == "bbonus")
            {
                // bbonus needs four fields: bbonus_num (parsed as an int), bbonus_n (kept as text
                // and matched by GetBankBonusItem) and bbonus_item (parsed as an int).
                type    = PRESET_TYPE_BBONUS;
                if(arr.Length < 4){
                    type = PRESET_TYPE_UNKNOWN;
                } else {
                    bbonus_num = int.Parse(arr[1]);
                    bbonus_n = arr[2];
                    bbonus_item = int.Parse(arr[3]);
                }

            } else
            if (preset_type == "Rate")
            {
                type    = PRESET_TYPE_RATE;
            } else
            if (preset_type == "Rate_5_star")
            {
                // The optional field 1 is an item id looked up in game data. An id with no
                // matching item logs an error and makes the preset UNKNOWN.
                type    = PRESET_TYPE_RATE_5STAR;
                if(arr.Length > 1){
                    rate_bonus_item = int.Parse(arr[1]);
                    rate_item = MainGame.game_data.GetItem(rate_bonus_item);
                    if(rate_item == null){
                        Debug.LogError("Wrong item for preset Rate_5_star item_id = "+rate_bonus_item);
                        type = PRESET_TYPE_UNKNOWN;    
                    }    
                }
                
            } else
            if (preset_type == "Rate_variant")
            {
                type    = PRESET_TYPE_RATE_VERSION;
            } else
            if (preset_type == "give_quest")
            {
                // give_quest: field 1 is the quest id and triggers start at field 2. Without an id
                // the type becomes UNKNOWN, and the length check below returns before trigger
                // parsing.
                type    = PRESET_TYPE_GIVEQUEST;
                if(arr.Length > 1) quest_id = int.Parse(arr[1]); else  type    = PRESET_TYPE_UNKNOWN;

                if (arr.Length < 3) return;

                rez_trigers_str = string.Empty;


                for (i = 2; i < arr.Length; i++)
                {
                    if (rez_trigers_str.Length > 0) rez_trigers_str += ":";
                    rez_trigers_str += arr[i];
                }

                all_part_trigers = rez_trigers_str.Split("|"[0]);
                if(all_part_trigers.Length > 1) use_or_trigers = true;

                all_start_trigers = all_part_trigers[all_part_trigers.Length-1].Split(";"[0]);
                this.start_trigers.Clear();
                foreach(string trig_str in all_start_trigers){
                    var trig = new GameTrigger(trig_str);
                    this.start_trigers.Add(trig);
                }                
            } else
             if (preset_type == "give_qdate")
            {
                // give_qdate reads a quest id and an optional locale list; it has no triggers.
                type    = PRESET_TYPE_GIVEQUESTDATE;
                if(arr.Length > 1){
                    quest_id = int.Parse(arr[1]);
                    if (arr.Length > 2) ParseTargetLocales(arr[2]);
                } else  type    = PRESET_TYPE_UNKNOWN;
            } else
            {

            }

            
        }

        
    }
    /// <summary>
    /// Remaining time until end_date, negative once it has passed. It does not look at
    /// preset_endless.
    /// </summary>
    public virtual int time_left{get{
        return (int)(end_date - GJCommon.current_timestamp);
    }}
    /// <summary>
    /// With a per-player live time, the countdown runs from the time stored for this id by
    /// SavedPreset.StartPreset. Started at 1000 with live time 3600 and now at 2000, it returns
    /// 2600. Otherwise it is the same as time_left.
    /// </summary>
    public virtual int time_left_for_bank {
        get {
            if (preset_live_time != 0) {
                return SavedPreset.GetTimeForPreset(id) + preset_live_time - GJCommon.current_timestamp;
            }
            return (int)(end_date - GJCommon.current_timestamp);
        }
    }
    /// <summary>
    /// Runtime-only static state shared by all presets. TryShowBanner reads banners and writes
    /// baner_last_show_time, and UpdateExitBanner polls exitbanner.
    /// </summary>
    [System.NonSerialized]
    public static List<GamePresets> banners = new List<GamePresets>();
    [System.NonSerialized]
    public static int BANER_DELAY = 10;
    [System.NonSerialized]
    public static int baner_last_show_time = 0;
    [System.NonSerialized]
    public static int baner_show_count = 0;
    [System.NonSerialized]
    public static GamePresets exitbanner;

    /// <summary>
    /// Product id groups. ALL_PRICES holds every entry of TOP_PRICES and BOTTOM_PRICES, with
    /// "for_bank" once.
    /// </summary>
    [System.NonSerialized]
    static List<string> TOP_PRICES = new List<string>{
            "crystal_pack_4",
            "crystal_pack_5",
            "coin_pack_4",
            "coin_pack_5",
            "for_bank"
        };

    [System.NonSerialized]
    static List<string> BOTTOM_PRICES = new List<string>{
            "crystal_pack_2",
            "crystal_pack_3",
            "coin_pack_2",
            "coin_pack_3",
            "for_bank"
        };
    [System.NonSerialized]
    static List<string> ALL_PRICES = new List<string>{
            "crystal_pack_2",
            "crystal_pack_3",
            "coin_pack_2",
            "coin_pack_3",
            "crystal_pack_4",
            "crystal_pack_5",
            "coin_pack_4",
            "coin_pack_5",
            "for_bank"
        };
    /// <summary>
    /// Returns the first preset whose bbonus_n equals prod_id, or null if none does; list order
    /// decides among duplicates.
    /// </summary>
    public static GamePresets GetBankBonusItem(List<GamePresets> b_presets, string prod_id) {
        GamePresets gpp = null;
        foreach(GamePresets gp in CollectionViews.GetArray(b_presets)) {
            if(gp.bbonus_n == prod_id) {
                gpp = gp;
                break;
            }
        }
        return gpp;
    }
    /// <summary>
    /// X3PayGroupIsOk and PayGroupIsOk do the same check: true only when pay_groups contains the
    /// current PaymentFlag value. An empty list gives false.
    /// </summary>
    public virtual bool X3PayGroupIsOk(){
        return pay_groups.Contains(PaymentFlag.GetCurentFlag());
    }
    public virtual bool PayGroupIsOk(){
        return pay_groups.Contains(PaymentFlag.GetCurentFlag());
    }
    /// <summary>
    /// In AND mode the result starts true and every trigger must be on; in OR mode it starts false
    /// and one on trigger is enough. With triggers on and off, AND gives false and OR gives true.
    /// With no triggers, the AND default returns true.
    /// </summary>
    public virtual bool IsOk(){
        var rez = true;
        if(use_or_trigers) rez = false;

        foreach(GameTrigger gt in CollectionViews.GetArray(this.start_trigers)) {
            if(use_or_trigers){
                rez = rez || gt.is_on;
            } else {
                rez = rez && gt.is_on;
            }
        }
        return rez;
    }

    //возвращает строку с оставшимся временем
    public virtual string AutoUpdateTimeListener(){
        // Endless presets are checked first, so they never show the zero or countdown text.
        if(preset_endless){
            return GJL.L("ENDLESS");
        }
        if(time_left <= 0){
            return "00:00";
        }
        
        return GJL.L(GameGUI.FormatTime(time_left+1)); //+1 чтобы красиво проигрывало 
    }
    /// <summary>
    /// Shows the rate-us window of the newest live rate preset once per preset (kept in the
    /// player's unistorage), when the player's screen is free; otherwise it tries again later.
    /// </summary>
    public static void TryShowPresetRateWindow(){
        GamePresets preset = null;
        // Types are checked in this order, and the first one with a live preset wins, so a 5-star
        // preset is picked over a variant or plain rate preset.
        foreach (int t in new int[] { PRESET_TYPE_RATE_5STAR, PRESET_TYPE_RATE_VERSION, PRESET_TYPE_RATE }) {
            preset = MainGame.game_data.GetLivePresetOfType(t);
            if (preset != null) break;
        }
        if (preset == null || !preset.IsTargetLocaleOk() || !preset.IsOk()) return;
        string key = "rate_preset_" + preset.id;
        // The storage value "1" for this preset id means the window was already shown, and the
        // preset is then skipped for good.
        if (MainGame.player.unistorage.GetIntValueOrDefault(key, 0) == 1) return;
        // While a window, script or tutorial is active, the check is repeated after 20 timer units
        // instead of being dropped.
        if (WindowStacker.opened || GameScriptEngine.running.Count > 0 || MainGame.player.tutorial_active) {
            GJTimer.AddTimer(20, new CallableAction(TryShowPresetRateWindow));
            return;
        }
        // The shown mark is saved and the player marked dirty before the window is queued, so a
        // later retry cannot open it twice.
        MainGame.player.unistorage.SetValue(key, "1");
        MainGame.player.SetDirty();
        WindowStacker.OpenWindow(new CallableAction(delegate { RateUs.ShowRateUs(preset); }));
    }

    public static void TryGiveQuest(){
        
        // Polling stops once no live give-quest presets remain. Below player level 2 it retries in
        // 10; otherwise it retries every 5 after each pass.
        var presets = MainGame.game_data.GetAllLivePresetOfType(PRESET_TYPE_GIVEQUEST);
        var QuestBarWasRedrawn = false;
        if (presets.Count > 0) {
            if (MainGame.player.level < 2) {
                GJTimer.AddTimer(10, new CallableAction(TryGiveQuest));
            } else {
                foreach (GamePresets preset in CollectionViews.GetArray(presets)) {
                    // A quest is added only when it is not active, not complete and not
                    // IsQuestExp, and the preset's triggers are on. The bar is redrawn at most
                    // once per pass.
                    if (!MainGame.player.quests.IsQuestActive(preset.quest_id) && 
                        !MainGame.player.quests.IsQuestComplete(preset.quest_id) &&
						!MainGame.player.quests.IsQuestExp(preset.quest_id) &&
                        preset.IsOk()) {
                        QuestBarWasRedrawn = true;
                        MainGame.player.quests.AddQuestByID (preset.quest_id );    
                        
                    }
                }
                if (QuestBarWasRedrawn) QuestBar.Redraw();
                GJTimer.AddTimer(5, new CallableAction(TryGiveQuest));
            }
        }
    }
    
    public static void TryGiveDateQuest(){

        Debug.Log("TryGiveDateQuest");
        // Uses GetPresetOfType rather than the live-only lookup used by TryGiveQuest. At level 2
        // or higher every such preset goes to nb_quests in one call, and no retry is scheduled.
        List<GamePresets> presets = MainGame.game_data.GetPresetOfType(GamePresets.PRESET_TYPE_GIVEQUESTDATE);
        Debug.Log("presets count ="+presets.Count);
        if(presets.Count > 0){
            if (MainGame.player.level < 2) {
                if(presets.Count > 0) GJTimer.AddTimer(10, new CallableAction(TryGiveDateQuest));
            } else {
                MainGame.player.nb_quests.AddFromPresets(presets);
                
            }
        }
    }
    
    //дополнительные триггеры
    public List<GameTrigger> start_trigers = new List<GameTrigger>();
    /// <summary>
    /// offers_list holds the product ids from the bank_x modifier's fourth field. use_or_trigers is
    /// set when the trigger text contains '|'.
    /// </summary>
    public List<string> offers_list = new List<string>();
    public bool use_or_trigers = false;
    
    /// <summary>
    /// ProdIDIsInX3 checks a single id; ProdIDsIsInX3 is true if any id in the list is among the
    /// offers.
    /// </summary>
    public virtual bool ProdIDIsInX3(string sp_id) {
        return offers_list.Contains(sp_id);
    }
    public virtual bool ProdIDsIsInX3(List<string> sp_id) {
        foreach(string spp_id in CollectionViews.GetArray(sp_id)){
            if(offers_list.Contains(spp_id)) return true;
        }
        return false;
    }
    
    /// <summary>
    /// Returns the largest multiplier among live bank_x presets whose triggers are on and whose
    /// offers include prod_id, or 1 if none qualifies. A limited preset starts its per-player timer
    /// the first time it qualifies here and is skipped once more than preset_live_time has passed.
    /// Only a preset that beats the current best is considered, so with multipliers 3 then 2 in
    /// list order, the second preset's timer is not started by this call.
    /// </summary>
    public static int GetBestBankModifier(string prod_id) {
        List<GamePresets> b_presets = MainGame.game_data.GetAllLivePresetOfType(PRESET_TYPE_X3);

        int rez = 1;

        foreach(GamePresets gp in CollectionViews.GetArray(b_presets)) {
            if(gp.IsOk() && gp.ProdIDIsInX3(prod_id) && gp.bank_multiplyer > rez) {
                if (gp.preset_live_time != 0) {
                    if (!SavedPreset.IsPresetStarted(gp.id)) { //пресет запущен?
                        SavedPreset.StartPreset(gp.id);
                    } else {
                        int pstart_time = SavedPreset.GetTimeForPreset(gp.id);
                        if (GJCommon.current_timestamp - pstart_time > gp.preset_live_time) {
                            continue;
                        }
                    }
                }
                rez = gp.bank_multiplyer;    
            }

        }
        return rez;
    }

    // для отображения
    //данные о бонусе с наименьшим оставшимся временем
    public static GamePresets GetBestLowestTimeLeftPreset(List<string> prod_ids){
        List<GamePresets> b_presets = MainGame.game_data.GetAllLivePresetOfType(PRESET_TYPE_X3);
        GamePresets rez = null;
        foreach(GamePresets gp in CollectionViews.GetArray(b_presets)) {
            if(gp.IsOk() && (prod_ids == null || gp.ProdIDsIsInX3(prod_ids) )){
                if (gp.preset_live_time != 0) {
                    if (!SavedPreset.IsPresetStarted(gp.id)) { //пресет запущен?
                        SavedPreset.StartPreset(gp.id);
                    } else {
                        int pstart_time = SavedPreset.GetTimeForPreset(gp.id);
                        if (GJCommon.current_timestamp - pstart_time > gp.preset_live_time) {
                            continue;
                        }
                    }
                }
                if(rez == null) rez = gp;
                if(gp.time_left < rez.time_left){
                    rez = gp;
                }
            }
        }
        return rez;
    
    }

    /// <summary>
    /// Live from start_date on. Endless presets stay live after end_date, and others stay live
    /// through a timestamp equal to end_date.
    /// </summary>
    public virtual bool is_live{get{
        var ct = GJCommon.current_timestamp;
        if(ct < start_date) return false;
        if(preset_endless) return true;
        if(end_date < ct) return false;
        return true;
        
    }}

    /// <summary>
    /// Only leader-banner presets qualify. The result is true when a live leaderboard exists and
    /// either no current leaderboard is set or Leaderboards.leaderbord_was_not_open is set. The
    /// PlayerPrefs key is written on every call that passes the type check, whatever the result.
    /// </summary>
    public virtual bool IsLeaderBoardAndNeedToShow (){
        if (type != PRESET_TYPE_LEADER_BANNER) return false;
        
        bool rez = false;
        
        var leader = MainGame.player.leaderbords.GetLiveLeaderbord();

        if (leader != null) {
            if (MainGame.player.leaderbords.cur_leaderbord == null || Leaderboards.leaderbord_was_not_open) rez = true;;
        }
        PlayerPrefs.SetString("leaderbord_was_not_open", "1");
        return rez;
    }

    

    /// <summary>
    /// bank_multiplyer defaults to 1, the neutral value in GetBestBankModifier. A preset_live_time
    /// of 0 means no per-player time limit.
    /// </summary>
    public int bank_multiplyer = 1;
    public int preset_live_time = 0;
    public override string ToString(){
        return "{"+id+","+start_date+","+end_date+","+type+"}";
    }

    /// <summary>
    /// Resets the loaded flag and starts the request; BannerCheckLoaded must then be polled until
    /// it returns true.
    /// </summary>
    public virtual void LoadBannerIcons(){
        var banner = this;
        Debug.Log("LoadPresetAllIcons");
        banner_load_started = true;
        banner_all_loaded = false;

        banner.LoadBannerIcon();

    }

    /// <summary>
    /// Requests the localized banner_link and drops any earlier image. BannerCheckLoaded also calls
    /// this again through a timer after a failed download.
    /// </summary>
    void LoadBannerIcon(){
        Debug.LogWarning("LoadBannerIcon "+ banner_link);

        banner_www = new WWW(banner_link);
        
        banner_icon_img = null;
    }

    /// <summary>
    /// Returns false until LoadBannerIcons has run. After that it stays false while the request is
    /// running, and also while a retry is pending after an error, because banner_www is null then.
    /// On error it schedules a new request in 60 and drops the old one. On success it builds the
    /// atlas sprite, releases the request and returns true from then on.
    /// </summary>
    public virtual bool BannerCheckLoaded() {

        if (!banner_load_started) return false;

        if (banner_all_loaded) {
            return true;
        }

        if (banner_icon_img == null) {
            if (banner_www == null) return false;
            if (!banner_www.isDone) return false;
            if (banner_www.error != null) {
                GJTimer.AddTimer(60, new CallableAction(LoadBannerIcon));
                Debug.LogWarning("ERROR : " + banner_www.error);
                banner_www = null;

                return false;
            }

            banner_icon_img = GJCommonJS.LoadSpriteFromWWWToAtlas(banner_www);
            banner_www = null;


        }

        
        
        banner_all_loaded = true;
        return true;

    }

    /// <summary>
    /// True only when strictly more than BANER_DELAY timestamp units have passed since the last
    /// banner shown.
    /// </summary>
    public static bool ReadyToShowBanner() {
        return GJCommon.current_timestamp - baner_last_show_time > BANER_DELAY;
    }

    /// <summary>
    /// Shows the first banner not shown yet whose icon has loaded and whose triggers are on, when
    /// the screen is free (no window open or queued) and the banner delay has passed. Idle banners
    /// wait for an idle time that nothing counts here, so they are passed over.
    /// </summary>
    public static void TryShowBanner() {
        if (!ReadyToShowBanner() || WindowStacker.opened || SOLRADOREngine.IsModal() || GameScriptEngine.running.Count > 0) return;
        foreach (GamePresets b in CollectionViews.GetArray(banners)) {
            if (b == null || b.baner_was_shown || b.type == PRESET_TYPE_IDLEBANNER || b.type == PRESET_TYPE_IDLEOFFER) continue;
            if (!b.IsOk() || !b.BannerCheckLoaded()) continue;
            b.baner_was_shown = true;
            // The show time is recorded before the banner opens, so the next call waits out the
            // delay, and the return limits each call to one banner.
            baner_last_show_time = GJCommon.current_timestamp;
            Banner.ShowBanner(b);
            return;
        }
    }

    /// <summary>
    /// The result is ignored; the call is made only to advance the exit banner's icon loading.
    /// </summary>
    public static void UpdateExitBanner() {
        if (exitbanner == null) return;
        if (exitbanner.banner_load_started) exitbanner.BannerCheckLoaded();
    }

    //пуш уведомление 
    public string notif_txt = string.Empty;
    /// <summary>
    /// Schedules a local notification with the live push preset's text and button, timed to the
    /// remaining time until its end_date. Nothing is scheduled when no push preset is live.
    /// </summary>
    public string notif_btn = string.Empty;
    public static void TryAddPresetNotification() {
        GamePresets gpp = MainGame.game_data.GetLivePresetOfType(PRESET_TYPE_NOTIF);
        if(gpp != null) 
            MainGame.me.CreateLocalNotification(140, gpp.notif_txt, gpp.notif_btn, (int)(gpp.end_date - GJCommon.current_timestamp));
    }
    //----------- free bonus ----------
    public string bbonus_n;
    /// <summary>
    /// bbonus_num and bbonus_item are parsed from the bbonus modifier's fields 1 and 3.
    /// </summary>
    public int bbonus_num;
    public int bbonus_item;

    // ------- RATE -------
    public int rate_bonus_item;
    /// <summary>
    /// Resolved from rate_bonus_item in the Rate_5_star branch; it stays null when no bonus item id
    /// was given.
    /// </summary>
    public GameItem rate_item;

    /// <summary>
    /// pay_groups is checked by the PayGroupIsOk methods. The idle fields are set by the idlebanner
    /// and idleoffer branches, and quest_id by give_quest and give_qdate.
    /// </summary>
    public List<int> pay_groups = new List<int>();
    public int idle_delay;
    public int idle_lvl;
    public int idle_period;
    public int quest_id;
}
