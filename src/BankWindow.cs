/*
 * Runs the in-game bank dialog, which keeps its purchase content hidden behind a waiting state
 * until a connectivity check reports back. The static ShowBank starts a product-data request or a
 * server connection, then builds a window; the constructor draws the "bank" scene, records the
 * window in me and calls SetBankWaiting. The static InternetChecked receives the check result:
 * with no window and need_show_bank set, it queues ShowBankImid through WindowStacker; with a
 * window still waiting, it runs OnInternetChecked once. OnInternetChecked then either draws the
 * bank or closes the window and shows an error.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class BankWindow : BigDialog
{
    /// <summary>
    /// Set to each new window in the constructor; InternetChecked uses it to decide between opening
    /// a bank and finishing the waiting one.
    /// </summary>
    [NonSerialized]
    public static BankWindow me;
    [NonSerialized]
    public static bool visible;
    [NonSerialized]
    public static bool show_tutorial_arrow_on_special_offer;
    /// <summary>
    /// Reset to true in the constructor and cleared by InternetChecked before OnInternetChecked
    /// runs, so one window handles at most one check result.
    /// </summary>
    public bool wait_internet_check = true;
    public bool wait_purchase = true;
    /// <summary>
    /// When set and no window exists yet, InternetChecked opens the bank and clears it; the
    /// constructor also clears it.
    /// </summary>
    [NonSerialized]
    public static bool need_show_bank;
    [NonSerialized]
    private static bool blink_free_crystals = true;
    [NonSerialized]
    public static bool special_offer_is_on = true;

    /// <summary>
    /// Wraps a parameterless action as a Boo ICallable, so methods can be passed to
    /// WindowStacker.OpenWindow and PlayAnimationByName; call arguments are ignored and the result
    /// is always null.
    /// </summary>
    private sealed class ActionCallable : Boo.Lang.ICallable
    {
        private readonly System.Action action;

        public ActionCallable(System.Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }

    public BankWindow()
    {
        // Any open fortune wheel is closed immediately before the bank scene is drawn.
        if (FortuneWheel.visible) FortuneWheel.me.CloseImmidiate();
        Debug.Log("BankWindow");
        visible = true;
        SideFairyBubble.CloseAny();
        // Must come before the element lookups below, which read from the scene it creates.
        DrawScene("bank");
        me = this;
        wait_internet_check = true;
        need_show_bank = false;
        scene.GetElementByName("header").SetText(GJL.L("HDR_BANK"));
        // The offer text is cleared only when the scene layout contains the sp_offer element.
        if (scene.IsElementPresent("sp_offer")) scene.GetElementByName("txt_sp_offer").SetText(string.Empty);
        GameGUI.HideAllTutorialArrows();
        SetBankWaiting();
        RefFactory.Ping();
        GJStats.LogCustomEvent("Monetization:Bank_Open");
    }

    public virtual void PurchaseProduct(string product_id)
    {
        // SetBankWaiting writes the loading text through SetLoadingState, so the purchase text has
        // to be set after it to replace that text.
        SetBankWaiting();
        scene.GetElementByName("center_text").SetText(GJL.L("PROCES_PURCHASE"));
        MainGame.billing.PurchaseProduct(product_id);
    }

    public virtual void RedrawX3()
    {
    }

    public virtual void OnInternetChecked()
    {
        ShowWaitingCircle(false);
        // Either connection flag is enough, but price data is always required; without both, the
        // window closes and an internet-problem SimpleWindow opens instead.
        if ((RefFactory.internet_connevtion_ok || GJPing.internet_available) && MainGame.prices.has_data)
        {
            ShowBonus(MainGame.prices.has_bonus);
            Debug.Log("BankWindow has_data = true");
            DrawBank();
            MainGame.sponsor_pay.need_check_coins = true;
            // Cleared here so that a later ShowDone no longer shows the special-offer arrow once
            // real content is drawn.
            show_tutorial_arrow_on_special_offer = false;
            TapjoyMainSceneScript.CheckCoins();
            return;
        }
        Close();
        new SimpleWindow(GJL.L("INTERNET_PROBLEM_HDR"), GJL.L("INTERNET_PROBLEM_BANK_TXT"), string.Empty, null, false, true, null);
    }

    /// <summary>
    /// Hides the bonus panel, the crystal and gold sections, both x3 offers (through their
    /// null-preset calls) and every bbonus slot, then shows the waiting circle.
    /// </summary>
    public virtual void SetBankWaiting()
    {
        Debug.Log("SetBankWaiting");
        ShowBonus(false);
        SetLoadingState(true);
        HideDrawX3();
        HideDrawSX3();
        ForceHideBBonus();
        ShowWaitingCircle(true);
    }

    private void ShowWaitingCircle(bool show)
    {
        MainGame.me.waiting_circle_2.SetActive(show);
        if (scene != null)
        {
            SOLRADORElement back = scene.GetElementByName("back");
            // Places the circle half the back element's width right of its origin and half its
            // height plus 50 below, scaled by retina_factor; e.g. a 400x300 back at factor 2 gives
            // an offset of (400, -400), with z set to 0 by the Vector2-to-Vector3 conversion.
            Vector3 offset = new Vector2(back.width / 2, -back.height / 2 - 50) * GlobalPrefs.retina_factor;
            MainGame.me.waiting_circle_2.transform.position = back.go.transform.position + offset;
        }
    }

    public static void InternetChecked()
    {
        if (me == null)
        {
            if (need_show_bank)
            {
                need_show_bank = false;
                // The window is queued through WindowStacker rather than created here;
                // ShowBankImid runs when the stacker calls it.
                WindowStacker.OpenWindow(new ActionCallable(ShowBankImid));
            }
        }
        else if (me.wait_internet_check)
        {
            me.wait_internet_check = false;
            me.OnInternetChecked();
        }
    }

    private void UpdateSpecialOfferVisibility()
    {
        bool show = !(AssetsVer.BUILD_VERSION > AssetsVer.ADS_VERSION) && MainGame.prices.has_data;
        SOLRADORElement offer = scene.GetElementByName("sp_offer");
        SOLRADORElement offerText = scene.GetElementByName("txt_sp_offer");
        offerText.visible = show;
        offer.visible = show;
        if (scene.IsElementPresent("ic_sp_offer"))
        {
            scene.GetElementByName("ic_sp_offer").visible = show;
        }
        if (scene.IsElementPresent("act_sp"))
        {
            SOLRADORElement action = scene.GetElementByName("act_sp");
            action.visible = show && scene.GetElementByName("act_sp").visible;
        }
        special_offer_is_on = show;
    }

    public virtual void HideBBonus()
    {
        // Despite the name, all eight slots are hidden first and then one slot is shown for each
        // live bbonus preset; unlike ForceHideBBonus, every slot element must exist in the scene.
        for (int i = 1; i < 9; i++)
        {
            SOLRADORElement bonus = scene.GetElementByName("bbonus_" + i);
            SOLRADORElement icon = scene.GetElementByName("bbonus_i_" + i);
            icon.visible = false;
            bonus.visible = false;
        }
        foreach (GamePresets preset in CollectionViews.GetArray<GamePresets>(MainGame.game_data.GetAllLivePresetOfType(GamePresets.PRESET_TYPE_BBONUS)))
        {
            SOLRADORElement bonus = scene.GetElementByName("bbonus_" + preset.bbonus_num);
            SOLRADORElement icon = scene.GetElementByName("bbonus_i_" + preset.bbonus_num);
            icon.visible = true;
            bonus.visible = true;
            GameItem item = MainGame.game_data.GetItem(preset.bbonus_item);
            scene.GetElementByName("bbonus_i_" + preset.bbonus_num).SetSprite(item.icon);
            // Slots 1, 5 and 6 share screen space with the left arrow and the two right arrows, so
            // those arrows and their texts are hidden while such a slot is shown.
            if (preset.bbonus_num == 1)
            {
                SOLRADORElement arrow = scene.GetElementByName("arrow_l");
                SOLRADORElement arrowText = scene.GetElementByName("txt_arr_l_1");
                arrowText.visible = false;
                arrow.visible = false;
            }
            if (preset.bbonus_num == 5)
            {
                SOLRADORElement arrow = scene.GetElementByName("arrow_r_1");
                SOLRADORElement arrowText = scene.GetElementByName("txt_arr_r_1");
                arrowText.visible = false;
                arrow.visible = false;
            }
            if (preset.bbonus_num == 6)
            {
                SOLRADORElement arrow = scene.GetElementByName("arrow_r_2");
                SOLRADORElement arrowText = scene.GetElementByName("txt_arr_r_2");
                arrowText.visible = false;
                arrow.visible = false;
            }
        }
    }

    /// <summary>
    /// Checks that each slot exists first, so it also works on a scene layout without bbonus
    /// elements.
    /// </summary>
    public virtual void ForceHideBBonus()
    {
        for (int i = 1; i < 9; i++)
        {
            if (scene.IsElementPresent("bbonus_" + i))
            {
                SOLRADORElement bonus = scene.GetElementByName("bbonus_" + i);
                SOLRADORElement icon = scene.GetElementByName("bbonus_i_" + i);
                icon.visible = false;
                bonus.visible = false;
            }
        }
    }

    private void OnFreeCrystalsClicked()
    {
        if (scene == null)
        {
            visible = false;
        }
        else
        {
            // Setting the flag to false and then assigning it stops the offer from blinking before
            // the offer wall opens.
            blink_free_crystals = false;
            GameGUI.HideTutorialArrowGUI("bank_special_offer");
            scene.GetElementByName("sp_offer").blinking = blink_free_crystals;
            MainGame.sponsor_pay.LaunchOfferWall();
            GJStats.LogCustomEvent("Monetization:Free_Crystals_Event_Open");
        }
    }

    public virtual void DrawX3(GamePresets preset, GamePresets bot_preset)
    {
    }

    public virtual void DrawSX3(GamePresets preset)
    {
        // A null preset hides the act_sp element; HideDrawSX3 relies on this.
        scene.GetElementByName("act_sp").visible = preset != null;
    }

    public virtual void HideDrawX3()
    {
        DrawX3(null, null);
    }

    public virtual void HideDrawSX3()
    {
        DrawSX3(null);
    }

    public static void ShowBank()
    {
        if (MainGame.prices.has_prod_id)
        {
            Debug.Log("ShowBank has_prod_id = " + MainGame.prices.has_prod_id);
            // Product data is requested only if it is missing and no request is in progress, so
            // opening the bank repeatedly starts no duplicate fetches; in every case a new window
            // is built below.
            if (!MainGame.prices.has_data && !MainGame.billing.pdata_in_progress) MainGame.billing.GetProductData(MainGame.prices);
        }
        else
        {
            MainGame.ConectToServer();
        }
        new BankWindow();
    }

    private static void ShowBankImid()
    {
        ShowBank();
        // The window just built is in me with wait_internet_check true, so this call runs
        // OnInternetChecked on it at once.
        InternetChecked();
    }

    public static void GetProdInfo()
    {
    }

    private void SetLoadingState(bool loading)
    {
        if (scene == null)
        {
            visible = false;
        }
        else
        {
            Debug.Log("SetLoadingState = " + loading);
            SetCriVisible(!loading);
            // Gold stays hidden while loading, and after loading it is shown only when prices
            // report that gold is on sale.
            SetGoldVisible(!loading && MainGame.prices.selling_gold);
            if (loading) scene.GetElementByName("center_text").SetText(GJL.L("BANK_LOADING"));
        }
    }

    private void SetCriVisible(bool vis)
    {
        if (scene == null)
        {
            visible = false;
        }
        else
        {
            // The centre status text is the inverse of the crystal section: it shows exactly while
            // the crystal buttons are hidden.
            scene.GetElementByName("center_text").visible = !vis;
            scene.GetElementByName("txt_crist").visible = vis;
            scene.GetElementByName("crist").visible = vis;
            scene.GetElementByName("arrow_l").visible = vis;
            scene.GetElementByName("txt_arr_l_1").visible = vis;
            for (int i = 1; i <= 4; i++)
            {
                scene.GetElementByName("ic_but_cr_" + i).visible = vis;
                scene.GetElementByName("but_cr_" + i).visible = vis;
                scene.GetElementByName("txt_but_cr_" + i).visible = vis;
                scene.GetElementByName("txt_but_crn_" + i).visible = vis;
                // There are four crystal buttons but only three bonus labels between them, so
                // labels exist only for indices 1 to 3.
                if (i < 4)
                {
                    scene.GetElementByName("bonus_l_" + i).visible = vis;
                    scene.GetElementByName("txt_bonus_l_" + i).visible = vis;
                    scene.GetElementByName("cr_bon_l_" + i).visible = vis;
                }
            }
        }
    }

    private void SetGoldVisible(bool vis)
    {
        if (scene == null)
        {
            visible = false;
        }
        else
        {
            scene.GetElementByName("txt_gold").visible = vis;
            scene.GetElementByName("gold").visible = vis;
            scene.GetElementByName("arrow_r_1").visible = vis;
            scene.GetElementByName("arrow_r_2").visible = vis;
            scene.GetElementByName("txt_arr_r_1").visible = vis;
            scene.GetElementByName("txt_arr_r_2").visible = vis;
            for (int i = 1; i <= 4; i++)
            {
                scene.GetElementByName("ic_but_g_" + i).visible = vis;
                scene.GetElementByName("but_g_" + i).visible = vis;
                scene.GetElementByName("txt_but_g_" + i).visible = vis;
                scene.GetElementByName("txt_but_gn_" + i).visible = vis;
                // Like the crystal section, the gold section has four buttons and three bonus
                // labels.
                if (i < 4)
                {
                    scene.GetElementByName("bonus_r_" + i).visible = vis;
                    scene.GetElementByName("txt_bonus_r_" + i).visible = vis;
                    scene.GetElementByName("coin_bon_r_" + i).visible = vis;
                }
            }
        }
    }

    private void ShowBonus(bool flag)
    {
        Debug.LogWarning("ShowBonus = " + flag);
        if (scene == null)
        {
            visible = false;
        }
        else if (GlobalPrefs.retina_phone)
        {
            SOLRADORElement offerText = scene.GetElementByName("txt_sp_offer");
            SOLRADORElement offer = scene.GetElementByName("sp_offer");
            SOLRADORElement offerIcon = scene.GetElementByName("ic_sp_offer");
            offerIcon.visible = flag;
            offer.visible = flag;
            offerText.visible = flag;
        }
        else
        {
            scene.GetElementByName("info").visible = flag;
            scene.GetElementByName("hook_1").visible = flag;
            scene.GetElementByName("hook_2").visible = flag;
            scene.GetElementByName("info_buy").visible = flag;
            scene.GetElementByName("txt_but_buy").visible = flag;
            scene.GetElementByName("info_ic_clock").visible = flag;
            scene.GetElementByName("txt_clock").visible = flag;
            scene.GetElementByName("txt_info").visible = flag;
            scene.GetElementByName("txt_info_header").visible = flag;
        }
    }

    private void ClosePressed()
    {
        if (scene == null)
        {
            visible = false;
        }
        else
        {
            Debug.Log("ClosePressed Bank");
            visible = false;
            // Close runs only when the "hide" animation calls back, while visible is cleared at
            // once.
            scene.PlayAnimationByName("hide", new ActionCallable(Close));
            GameGUI.HideTutorialArrowGUI("bank_special_offer");
        }
    }

    protected override void ShowDone()
    {
        base.ShowDone();
        // A visible centre text means the window is still loading, so the circle is shown again
        // and placed against the now-positioned back element.
        if (scene.GetElementByName("center_text").visible) ShowWaitingCircle(true);
        if (show_tutorial_arrow_on_special_offer)
        {
            if (special_offer_is_on)
            {
                GameGUI.ShowTutorialArrowGUI("bank_special_offer");
            }
            else
            {
                GameGUI.HideAllTutorialArrows();
            }
        }
    }

    public virtual void DoClose()
    {
        Close();
    }

    public override void Close()
    {
        // The circle belongs to MainGame rather than to the scene, so it has to be hidden here or
        // it would outlive the window.
        ShowWaitingCircle(false);
        base.Close();
        // A one-time offer marked do_not_remove is reopened after the bank closes.
        if (OneTimeOfferDialog.do_not_remove) OneTimeOfferDialog.ReOpenWindow();
        GameGUI.HideTutorialArrowGUI("bank_special_offer");
    }

    protected override void CloseDone()
    {
        base.CloseDone();
        // The arrow is hidden again after the close animation, in addition to the hide already
        // done in Close.
        GameGUI.HideTutorialArrowGUI("bank_special_offer");
    }
}
