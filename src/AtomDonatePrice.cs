/*
 * Describes one store product with its text form, and grants a purchased special offer. Gold,
 * crystal and untyped products use colon-separated fields, while a special offer is stored as its
 * product id alone. After a purchase, ShowBuySuccessWindowAndDropOnClose shows a success window
 * whose close action calls GiveItToPlayerOnDialogClose. That method finds the offer item, rewards
 * the player, records the offer, confirms the payment and clears purchased_special_offer.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class AtomDonatePrice {
    [NonSerialized]
    public static int CRISTAL = 1;

    [NonSerialized]
    public static int SPECIAL_OFFERS = 2;

    [NonSerialized]
    public static int GOLD = 0;

    [NonSerialized]
    public static string last_trans_id = string.Empty;

    public int type;

    public string price_str;

    public int count;

    public int bonus;

    public string prod_id;
    
    public string prod_name;

    public bool modifing;

    public string currency_code;

    public string simple_price_count;

    [NonSerialized]
    public static SpecialOfferItem purchased_special_offer;

    /// <summary>
    /// type -1 marks an unset product, and the strings start empty rather than null.
    /// </summary>
    public AtomDonatePrice() {
        type = -1;
        price_str = string.Empty;
        prod_id = string.Empty;
        prod_name = string.Empty;
        currency_code = string.Empty;
        simple_price_count = string.Empty;
    }

    public virtual string ToGJCode() {
        int i = type;
        // Types -1, 0 and 1 give type:count:bonus:prod_id:flag:prod_name, for example
        // 1:100:10:p1:0:Pack; type 2 gives only prod_id, and any other type gives null.
        return i == -1 || i == 0 || i == 1 ? type + ":" + count + ":" + bonus + ":" + prod_id + ":" + (modifing ? "1" : "0") + ":" + prod_name : i != 2 ? null : prod_id;
    }

    /// <summary>
    /// A single field is read as a special-offer id. With four or more fields, type, count, bonus
    /// and id are parsed, and int.Parse throws on a bad number. prod_name is taken from the seventh
    /// field only, and two or three fields leave the object unchanged.
    /// </summary>
    public virtual void FromGJCode(string s) {
        string[] spart = s.Split(new char[]{':'});
        if (spart.Length == 1) {
            type = SPECIAL_OFFERS;
            prod_id = spart[0];
        } else if (spart.Length >= 4) {
            type = int.Parse(spart[0]);
            count = int.Parse(spart[1]);
            bonus = int.Parse(spart[2]);
            prod_id = spart[3];
            if (spart.Length >= 5)
                modifing = spart[4] == "1";

            if (spart.Length > 6)
                prod_name = spart[6];
        }
    }

    public static void ShowBuySuccessWindow(string str) {
        new SimpleWindow(GJL.L("BUY_SUCCESS"), str, "OK", null, false, true, new CallableAction(ReOpenOffer));
    }
    
    public virtual void ShowBuySuccessWindowAndDropOnClose(string str, string paymentId)
    {
        // The id is copied to a local so the close callback receives the value passed here.
        string paymentIdFromFieldToStrings = paymentId;
        Debug.Log("ShowBuySuccessWindowAndDropOnClose");
        new SimpleWindow(GJL.L("BUY_SUCCESS"), str, "OK", null, false, true, new CallableAction(delegate {
            GiveItToPlayerOnDialogClose(paymentIdFromFieldToStrings);
        }));
    }

    /// <summary>
    /// Resolves the offer item in this order: purchased_special_offer if set, then the item saved
    /// under last_offer, then the last item with a non-empty id among those matching prod_id.
    /// </summary>
    public virtual void GiveItToPlayerOnDialogClose(string paymentId){
        Debug.Log("GiveItToPlayerOnDialogClose");
        
        SpecialOfferItem so = null;
        string last_offer = null;
        if (purchased_special_offer == null) {
            if (PlayerPrefs.HasKey("last_offer")) {
                last_offer = PlayerPrefs.GetString("last_offer");
                so = MainGame.game_data.GetSpecialOfferItemByOfferID(last_offer);
                if (so != null)
                    PlayerPrefs.SetString("last_offer", string.Empty);
            }

            if (so == null) {
                List<SpecialOfferItem> all_soi = MainGame.game_data.GetAllSpecialOfferItemsByOfferID(prod_id);
                foreach (SpecialOfferItem soi in all_soi) {
                    Debug.Log("AtomDonatePrice: id " + soi.id + "; offer_id "
                               + soi.offer_id + "; type " + soi.type);
                    if (!string.IsNullOrEmpty(soi.id)) {
                        so = soi;
                    }
                }
            }
        } else
            so = purchased_special_offer;

        // Without an item, it returns before any reward, payment confirmation or reset.
        if (so == null) {
            Debug.LogWarning("Offer ERROR, no offer fo offer id = " + last_offer);
            return;

        }
        so.GiveReward(MainGame.player);
        SpecialOffer obj_offer = MainGame.game_data.GetSpecialOfferByOfferItemID(so.id);
        Debug.Log("Special offer to trigger " + obj_offer + " by offer item id = " + so.id);
        if (obj_offer != null) {
            Debug.LogWarning("CheckTrigger " + obj_offer.id);
            MainGame.player.offers_bougt_list.Add(obj_offer.id + string.Empty);
            MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_OFFER_BOUGHT, obj_offer.id);
            MainGame.player.SetDirty();
            // RefFactory.BuyOffer is called only for offers that are not balance offers.
            if (!obj_offer.balance_offer)
                RefFactory.BuyOffer(so.id);
        }

        MainGame.billing.ConfirmPayment(prod_id, paymentId);
        so.use_count++;

        StatEngine.OnPaymentDone(prod_id);
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PURCHASE, -1);
        // Cleared so the next purchase does not reuse this offer.
        purchased_special_offer = null;
        Debug.Log("OneTimeOfferDialog : " + OneTimeOfferDialog.me + ", " + OneTimeOfferDialog.do_not_remove);
    }

    public virtual void GivePresetBonus() {
        List<GamePresets> presets = MainGame.game_data.GetAllLivePresetOfType(GamePresets.PRESET_TYPE_BBONUS);
        GamePresets gp = null;
        gp = GamePresets.GetBankBonusItem(presets, prod_id);
        // Grants one of the bank-bonus item from a live bank-bonus preset that matches prod_id.
        if (gp != null)
            MainGame.player.AddRes(new GameRes(gp.bbonus_item, 1), false);
    }

    private static void ReOpenOffer() {
        // Reopens the one-time offer only when it exists and is flagged not to be removed.
        if (OneTimeOfferDialog.me != null && OneTimeOfferDialog.do_not_remove)
            OneTimeOfferDialog.ReOpenWindow();
    }
}
