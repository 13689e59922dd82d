/*
 * Tracks which remote asset bundles are current and loads them over several frames. Update is
 * polled repeatedly after Start. It first loads the saved version map and the built-in resources,
 * then requests the remote versions text and queues a cached-or-downloaded request for each bundle
 * in either the new map or the saved one. Once every request finishes, CheckLoaded routes each
 * bundle into static engine fields. When both the balance and gfx bundles arrived and the build is
 * current, it also replaces game data, locales and atlases from them. Versions are kept as
 * name:version entries joined by semicolons, written by ToGJCode and read by FromGJCode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

[Serializable]
public class AssetsVer {
    /// <summary>
    /// Bundle name to version; the only per-instance state, persisted through ToGJCode and rebuilt
    /// by FromGJCode.
    /// </summary>
    public Dictionary<string, float> assets;

    [NonSerialized]
    public static float BUILD_VERSION = 1.043f;

    [NonSerialized]
    public static float GAME_DATA_BUILD_VERSION = 1.23f;

    [NonSerialized]
    public static List<WWW> wwws = new List<WWW>();

    [NonSerialized]
    private static WWW www_new_ver;

    [NonSerialized]
    private static List<string> www_names = new List<string>();

    [NonSerialized]
    private static bool loaded_vers;

    [NonSerialized]
    private static bool loading_vers;

    [NonSerialized]
    public static bool need_update;

    [NonSerialized]
    public static AssetsVer new_assets;

    [NonSerialized]
    public static AssetsVer cur_assets;

    [NonSerialized]
    public static bool all_done;

    [NonSerialized]
    private static string ASSETS_URL = "http://static.assets.example/bundles/android/";

    [NonSerialized]
    public static string IOS_DOWNLOAD_LINK = string.Empty;

    [NonSerialized]
    public static string ANDROID_DOWNLOAD_LINK = string.Empty;

    [NonSerialized]
    private static bool IGNORE_BUNDLES_IN_EDITOR= false;

    [NonSerialized]
    public static float LAST_BUILD_VERSION = 0;

    [NonSerialized]
    public static float ADS_VERSION = 0;

    /// <summary>
    /// Counts down in seconds in Update while non-negative; set to 60 when the versions request
    /// starts and to ERROR_TIMEOUT_FRAMES when a bundle fails.
    /// </summary>
    [NonSerialized]
    public static float error_timeout;
    
    [NonSerialized]
    private static float ERROR_TIMEOUT_FRAMES = 5;
    
    [NonSerialized]
    public static bool loaded_versions_txt;
    
    [NonSerialized]
    public static string VERSIONS_FILENAME = "versions_new_2";

    [NonSerialized]
    private static AssetBundle balance_bundle;
    
    [NonSerialized]
    private static AssetBundle gfx_bundle;

    [NonSerialized]
    private static bool started;

    public AssetsVer() {
        assets = new Dictionary<string, float>();
    }

    public static void Start() {
        if (started)
            return;

        started = true;

        Debug.Log("AssetsVer.Start");
        // Resets the stage flags and empties both request lists before the first Update.
        all_done = false;
        need_update = true;
        loading_vers = loaded_vers = false;
        wwws = new List<WWW>();
        www_names = new List<string>();
    }

    /// <summary>
    /// Polled each frame and returns early while waiting. It moves through three stages: send the
    /// versions request, pick a version map and queue its bundles, then wait for CheckLoaded and
    /// save.
    /// </summary>
    public static void Update() {
        if (error_timeout >= 0)
            error_timeout -= Time.deltaTime;

        if (!loaded_vers) {
            if (!loading_vers) {
                Debug.Log("Assets: Begin load www");
                LoadCurVersions();
                LoadLocalAssets();
                loading_vers = true;
                // The random query value gives each request a different URL, so caches do not
                // return an earlier copy of the versions file.
                www_new_ver = new WWW(BillingManager.PAYMENT_SERVER_URL + VERSIONS_FILENAME + ".txt?r=" + UnityEngine.Random.Range(1, 99999999));
                error_timeout = 60;
            } else {
                if (www_new_ver == null) {
                    Debug.LogError("www_new_ver is null!");
                    // Clearing loading_vers makes the next Update send the request again.
                    loading_vers = false;
                }
                else {
                    // Waits for the response before deciding; with IGNORE_BUNDLES_IN_EDITOR set,
                    // the wait is skipped and the saved versions are used.
                    if (!IGNORE_BUNDLES_IN_EDITOR && !www_new_ver.isDone)
                        return;

                    // The response is accepted only with no error and a text that is not an HTML
                    // page, meaning one without <!DOCTYPE.
                    if (
                        (!IGNORE_BUNDLES_IN_EDITOR && (www_new_ver.error == null || www_new_ver.error == string.Empty)) &&
                        (www_new_ver.isDone && !(www_new_ver.text == null || www_new_ver.text.IndexOf("<!DOCTYPE") != -1))
                    ) {
                        Debug.Log("Assets: new");
                        new_assets = new AssetsVer();
                        new_assets.FromGJCode(www_new_ver.text);
                        loaded_versions_txt = true;
                        LoadAllAssets(new_assets);
                        // Records that a remote versions file was accepted at least once; the
                        // fallback branch checks this key.
                        PlayerPrefs.SetInt("ever_loaded_vers", 1);
                    } else {
                        loaded_versions_txt = false;
                        Debug.Log("Loading current assets");
                        LoadAllAssets(cur_assets);

                        // Without any earlier successful fetch, loaded_vers stays false, so each
                        // later Update repeats this branch and re-queues the saved bundles instead
                        // of moving on to CheckLoaded.
                        if (!PlayerPrefs.HasKey("ever_loaded_vers"))
                            return;
                    }
                    loaded_vers = true;
                }
            }
        } else {
            if (loaded_vers) {
                Debug.Log("loaded_vers");
                // Stays in this stage until every queued request is done.
                if (!CheckLoaded())
                    return;
                
                Debug.Log("loaded_vers : all ok");
                MainGame.need_to_load_assets_anyway = false;
                MainGame.already_loaded = true;
                need_update = false;
                all_done = true;
                // Persists cur_assets, which CheckLoaded updated with the versions of bundles that
                // actually loaded, so a later failed fetch falls back to them.
                cur_assets.Save();
            }
        }
    }

    /// <summary>
    /// Loads built-in game data and one locale resource per available locale, skipping locales
    /// already present so repeated calls add no duplicate keys.
    /// </summary>
    private static void LoadLocalAssets() {
        Debug.Log("LoadLocalAssets");
        MainGame.game_data = GJCommons.LoadResource<GameData>(GameData.RESOURCE_NAME);
        string[] scs = GJL.AVAILABLE_LOCALES;
        for (int ui = 0; ui < scs.Length; ui++) {
            if (GJL.langs.ContainsKey(scs[ui]))
                continue;

            GJL.langs.Add(scs[ui], GJCommons.LoadResource<GJL>("Locales/lng_" + scs[ui]));
        }
    }

    /// <summary>
    /// Rebuilds cur_assets from the saved assets_ver string; with no saved key it stays empty, and
    /// the fallback path then queues nothing.
    /// </summary>
    private static void LoadCurVersions() {
        Debug.Log("LoadCurVersions");
        cur_assets = new AssetsVer();
        if (!PlayerPrefs.HasKey("assets_ver"))
            return;
            
        string ver_str = PlayerPrefs.GetString("assets_ver");
        cur_assets.FromGJCode(ver_str);
    }

    /// <summary>
    /// Replaces the request queue with one request per listed bundle. Retina and iPad graphics
    /// names are skipped, as is a balance bundle older than GAME_DATA_BUILD_VERSION.
    /// </summary>
    private static void LoadAllAssets(AssetsVer a) {
        Debug.Log("LoadAllAssets");
        wwws.Clear();
        www_names.Clear();
        if (a == null)
            Debug.LogError("AssetsVer is null");
        else if (a.assets == null)
            Debug.LogError("AssetsVer.assets is null");
        else {
            string as_;
            foreach (string загрузка_in in a.assets.Keys) {
                as_ = загрузка_in;

                if (IsRetinaGFXName(as_)) {
                    continue;
                }
                else if (as_ == "ipad1_gfx") {
                    continue;
                }
                else if (as_ == "ipad_gfx") {
                    continue;
                }
                else if ((as_ == "balance" || as_ == "balance_data") && !(GAME_DATA_BUILD_VERSION <= a.assets[as_])) {
                    continue;
                }
                
                // The cache version is the float scaled by 1000 and truncated, for example 2.5
                // becomes 2500, so versions that differ only after the third decimal map to the
                // same number.
                int i_ver = (int)(a.assets[as_] * 1000);
                wwws.Add(WWW.LoadFromCacheOrDownload(ASSETS_URL + as_ + ".bdl", i_ver));
                Debug.Log("LoadFromCacheOrDownload(\"" + ASSETS_URL + as_ + ".bdl\", ver " + a.assets[as_] + "), ver = " + i_ver);
                // Added right after its request, so www_names[i] names wwws[i].
                www_names.Add(as_);
            }
        }
    }

    /// <summary>
    /// True for names whose first ten characters are retina_gfx, including retina_gfx itself.
    /// </summary>
    public static bool IsRetinaGFXName(string s) {
        return s.Length >= 10 && s.Substring(0, 10) == "retina_gfx";

    }

    /// <summary>
    /// Returns false while any request is still running. Otherwise it assigns each loaded bundle by
    /// name, applies bundle data when the conditions below hold, and returns true.
    /// </summary>
    private static bool CheckLoaded() {
        WWW w = null;
        foreach (WWW w_ in wwws.ToArray()) {
            w = w_;
            if (w == null || !w.isDone) {
                Debug.Log("CheckLoaded returning, waiting for: " + w.url);
                return false;
            }
        }
        Debug.Log("CheckLoaded #2");
        balance_bundle = null;
        gfx_bundle = null;
        int ui = 0;
        for (; ui < wwws.Count; ui++) {
            w = wwws[ui];
            if (w == null) {
                continue;
            }
            if (!string.IsNullOrEmpty(w.error)) {
                Debug.LogWarning("Error loading asset bundle: " + w.error + ", URL: " + w.url);
                // A failed bundle is logged and skipped, and loading still completes.
                error_timeout = ERROR_TIMEOUT_FRAMES;
            }
            else {
                if (!w.assetBundle) {
                    continue;
                }
                // Only bundles that actually loaded get their new version copied into cur_assets,
                // so a failed bundle keeps its old saved version.
                if (new_assets != null)
                    cur_assets.SetAssetVer(www_names[ui], new_assets.assets[www_names[ui]]);
                
                Debug.Log("Processing bundle: " + www_names[ui]);
                string as_ = www_names[ui];
                if (as_ == "balance" || as_ == "balance_data") {
                    balance_bundle = w.assetBundle;
                } else if (as_ == "gfx" || as_ == "graphics") {
                    gfx_bundle = w.assetBundle;
                } else if (as_ == "retina_gfx" || as_ == "ipad1_gfx" || as_ == "ipad_gfx" || as_ == "ipad_gfx_new") {
                    MainGame.custom_gfx_assetbundle = w.assetBundle;
                } else if (as_ == "main_bundle") {
                    GJIsoEngineBase.main_bundle = w.assetBundle;
                    // was_started is set only once main_bundle holds a non-null bundle.
                    if (GJIsoEngineBase.main_bundle != null)
                        PlayerPrefs.SetInt("was_started", 1);
                } else if (IsRetinaGFXName(www_names[ui])) {
                    MainGame.custom_gfx_assetbundle = w.assetBundle;
                }
            }
        }
        Debug.Log("---------------- Bundle loading complete ----------------");
        // Bundle data is applied only when both the gfx and balance bundles loaded, a non-zero
        // remote build version was read, and this build is not older than that version. For
        // example, BUILD_VERSION 1.043 with LAST_BUILD_VERSION 1.05 skips this block.
        if (gfx_bundle != null && balance_bundle != null && LAST_BUILD_VERSION != 0 && !(BUILD_VERSION < LAST_BUILD_VERSION)) {
            MainGame.game_data = (GameData) GJCommons.LoadAsset(balance_bundle, "GameBalanceData");
            string[] scs = GJL.AVAILABLE_LOCALES;
            for (int li = 0; li < scs.Length; li++) {
                GJL.langs[scs[li]] = (GJL) GJCommons.LoadAsset(balance_bundle, "lng_" + scs[li]);
            }
            string s = null;
            exAtlas atlas = null;

            // Atlases are numbered from 1 upward, and the loop stops at the first missing number,
            // so a gap hides every later atlas. An _ETC variant is preferred when ETC textures are
            // enabled.
            ui = 0;
            while (true) {
                ui++;
                s = "cobjs_u_" + ui;
                if (GJCommon.USE_ETC_TEXTURES && gfx_bundle.Contains(s + "_ETC"))
                    s += "_ETC";
                if (!gfx_bundle.Contains(s))
                    break;

                atlas = GJCommons.LoadAssetOfType<exAtlas>(gfx_bundle, s);
                Debug.Log("Using external bundle " + s);
                ExternalGFX.cobjs.Add(atlas);
            }

            ui = 0;
            while (true) {
                ui++;
                s = "gui_u_" + ui;
                // A retina factor of 2 or higher selects the _retina name before the _ETC suffix
                // is tried.
                if (!(GlobalPrefs.retina_factor < 2))
                    s += "_retina";
                if (GJCommon.USE_ETC_TEXTURES && gfx_bundle.Contains(s + "_ETC"))
                    s += "_ETC";
                if (!gfx_bundle.Contains(s))
                    break;

                atlas = GJCommons.LoadAssetOfType<exAtlas>(gfx_bundle, s);
                ExternalGFX.gui.Add(atlas);
                Debug.Log("Using external bundle " + s);
                SOLRADOREngine.LoadAtlas(atlas);
            }

            ui = 0;
            while (true) {
                ui++;
                s = "isoobjs_" + ui;
                if (!gfx_bundle.Contains(s))
                    break;

                GJIsoPack pack = GJCommons.LoadAssetOfType<GJIsoPack>(gfx_bundle, s);
                // A pack that fails to load is logged and skipped, and the loop goes on to the
                // next number.
                if (pack == null) {
                    Debug.LogError("Error loading " + s + " from bundle!");
                } else {
                    ExternalGFX.iso_objs.Add(pack);
                    ExternalGFX.iso_objs_names.Add(s);
                    Debug.Log("Using external isoobjs: \"" + s + "\"");
                }
            }
        }
        
        // Drops the static references so these bundles are not held past this call.
        balance_bundle = null;
        gfx_bundle = null;
        return true;
    }

    public virtual void Save() {
        PlayerPrefs.SetString("assets_ver", ToGJCode());
    }

    public virtual void SetAssetVer(string name, float ver) {
        // Adds or overwrites, so repeated calls keep one entry per name.
        if (!(assets.ContainsKey(name)))
            assets.Add(name, ver);
        else
            assets[name] = ver;
    }

    /// <summary>
    /// Joins entries as name:version with semicolons between them, in dictionary enumeration order.
    /// The invariant culture always gives a decimal point; for example gfx 1.5 and balance 2 become
    /// gfx:1.5;balance:2.
    /// </summary>
    public virtual string ToGJCode() {
        string s = string.Empty;
        string ss;
        foreach (string s_ in assets.Keys) {
            ss = s_;
            if (s.Length > 0)
                s += ";";

            s += ss + ":" + assets[ss].ToString(CultureInfo.InvariantCulture);
        }
        return s;
    }

    /// <summary>
    /// Reads either the saved form or the remote file, whose fields are separated by |. Versions
    /// come from field 14 when it exists and from field 0 otherwise; field 3 gives
    /// LAST_BUILD_VERSION, field 4 the download link and field 10 ADS_VERSION.
    /// </summary>
    public virtual void FromGJCode(string s) {
        assets.Clear();
        // An empty string leaves the map empty.
        if (s.Length == 0)
            return;

        if (s.IndexOf("<!DOCTYPE") != -1)
            return;

        // Line breaks are removed so a multi-line file parses as one string.
        s = s.Replace("\n", string.Empty);
        s = s.Replace("\r", string.Empty);

        string[] spart = s.Split(new char[]{'|'});
        int iPart = 0;
        iPart = 14;
        if (iPart >= spart.Length)
            iPart = 0;

        string[] spart2 = spart[iPart].Split(new char[]{';'});
        string sa;
        string str_ver;
        float f_ver;
        foreach (string sa_ in spart2) {
            sa = sa_;
            if (sa.Length == 0)
                continue;

            string[] sspart = sa.Split(new char[] { ':' });
            // A malformed entry is logged and skipped while the other entries are still read. This
            // covers an entry with no colon, a bad number, or a name already added.
            try {
                str_ver = sspart[1];
                if (str_ver.Contains("/"))// значит строка должна состоять ТОЛЬКО из версий ассетов и ничего лишнего (может произойти путаница в данных если произошло неправильное распознавание данных в строке)
                    throw new Exception("Wrong character / found!");
                f_ver = float.Parse(str_ver, CultureInfo.InvariantCulture);
                assets.Add(sspart[0], f_ver);
            } catch (Exception e) {
                Debug.LogError("Error parsing asset version: " + e + ", value = " + sa);
            }
        }

        // The saved form has no | fields, so it stops here and leaves LAST_BUILD_VERSION
        // unchanged.
        if (spart.Length < 4)
            return;

        LAST_BUILD_VERSION = MainGame.VersionToFloat(spart[3]);
        if (spart.Length >= 5)
            ANDROID_DOWNLOAD_LINK = spart[4];

        if (spart.Length >= 11)
            ADS_VERSION = MainGame.VersionToFloat(spart[10]);
        Debug.Log("Loaded assets versions: " + LAST_BUILD_VERSION + ", download link: " + ANDROID_DOWNLOAD_LINK + ", spart = " + spart.Length + ", s.Length = " + s.Length);
    }

    /// <summary>
    /// Schedules the update window when this build is older than the remote one and no tutorial is
    /// active. While a SimpleWindow is open, the window is delayed through GJTimer with 5. Also
    /// enables the daily bonus from player level 2.
    /// </summary>
    public static void CheckForUpdate() {
        Debug.Log("CheckForUpdate, MainGame.show_daily_bonus = " + MainGame.show_daily_bonus);
        if ((BUILD_VERSION < LAST_BUILD_VERSION) && !MainGame.player.tutorial_active) {
            if (SimpleWindow.me != null)
                GJTimer.AddTimer(5, new CallableAction(ShowUpdateAvailableWindowOnTime));
            else
                ShowUpdateAvailableWindowOnTime();
                
        }

        GameGUI.CheckShowFreeCrystallsReminderWindow();
        
        if (MainGame.show_daily_bonus && MainGame.player.level >= 2)
            MainGame.can_show_daily_bonus = true;
    }

    private static void ShowUpdateAvailableWindowOnTime() {
        WindowStacker.OpenWindow(new CallableAction(ShowUpdateAvailableWindow));
    }
    private static void ShowUpdateAvailableWindow(){
        new NewVersionWindow();
    }

    /// <summary>
    /// Opens the download link read from the remote file and does nothing when none was read.
    /// </summary>
    public static void DownloadNewVersion() {
        string s = string.Empty;
        s = ANDROID_DOWNLOAD_LINK;
        if (s == string.Empty)
            return;

        Application.OpenURL(s);
    }
}
