/*
 * Deposits that pay per_day a day until total is used up, kept in the shared static list
 * cri_deposit. CreateDialog opens a payout window for the first deposit not paid for more than a
 * day. The window's action runs GiveDepRew, which pays, updates the deposit, removes it when empty
 * and saves. is_open stops another window from opening until that payout finishes. ToEncode and
 * ToDecode store the list as dictionaries, and ListToGJCode and FromGJCodeToList store it as a
 * delimited string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UniSeks.Utilities;

[System.Serializable]
public class DepCrystal
{
    public int total;
    
    public int per_day;
    
    public int last_pay;
    
    [NonSerialized]
    public static bool is_open;
    
    private bool fk;
    
    public DepCrystal()
    {
        if (fk)
        {
            return;
        }
        fk = true;
    }
    
    public DepCrystal(int _total, int _per_day, int _last_pay)
    {
        if (fk)
        {
        }
        else
        {
            fk = true;
        }
        total = _total;
        per_day = _per_day;
        last_pay = _last_pay;
    }
    
    /// <summary>
    /// Keys t, pd and lp match ToDict; a missing key keeps the field's current value of 0, which
    /// matches ToDict leaving out non-positive values.
    /// </summary>
    public DepCrystal(Dictionary<string, object> table)
    {
        if (fk)
        {
        }
        else
        {
            fk = true;
        }
        total = DictionaryExtensions.GetInt(table, "t", total);
        per_day = DictionaryExtensions.GetInt(table, "pd", per_day);
        last_pay = DictionaryExtensions.GetInt(table, "lp", last_pay);
    }
    
    /// <summary>
    /// Shared by all deposits; decoding appends to it and GiveDepRew removes deposits that are used
    /// up.
    /// </summary>
    [NonSerialized]
    public static List<DepCrystal> cri_deposit = new List<DepCrystal>();
    
    /// <summary>
    /// Opens at most one window per call, for the first deposit whose last_pay is more than 86400
    /// seconds old. When none qualifies, or a window is already open, WindowStacker.OnClosed is
    /// called instead.
    /// </summary>
    public static void CreateDialog()
    {
        foreach (DepCrystal curDep in CollectionViews.GetArray(cri_deposit))
        {
            if (!is_open && GJCommon.current_timestamp - curDep.last_pay > 86400)
            {
                is_open = true;
                curDep.ShowDialog();
                return;
            }
        }
        WindowStacker.OnClosed();
    }
    
    public virtual void ShowDialog()
    {
        // Counts the payouts left after this one: total 50 and per_day 10 give 4, while total 10
        // gives 0 and shows the last-day text.
        int days = (int)Mathf.Floor((total - per_day) / per_day);
        if (RuntimeServices.EqualityOperator(days, 0))
        {
            new SimpleWindow(GJL.L("DEPOSIT_INCOME_HDR"), GJL.L("DEPOSIT_LAST_DAY"), GJL.L("DEPOSIT_INCOME"), new ActionCallable(CloseWindow), true, true, new ActionCallable(GiveDepRew));
            SimpleWindow.me.SetCri(per_day, GJL.L("DEPOSIT_LAST_DAY"));
        }
        else
        {
            new SimpleWindow(GJL.L("DEPOSIT_INCOME_HDR"), GJL.L("DEPOSIT_DAY", days), GJL.L("DEPOSIT_INCOME"), new ActionCallable(CloseWindow), true, true, new ActionCallable(GiveDepRew));
            SimpleWindow.me.SetCri(per_day, GJL.L("DEPOSIT_DAY", days));
        }
    }
    
    public virtual void CloseWindow()
    {
        if (!RuntimeServices.EqualityOperator(SimpleWindow.me, null))
        {
            SimpleWindow.me.OnClosePressed();
        }
    }

    /// <summary>
    /// Pays one day's amount as the sixth GameRes value, stamps the time and lowers total. At 0 or
    /// below, the deposit leaves cri_deposit before the save. is_open is cleared last so
    /// CreateDialog can open the next window.
    /// </summary>
    public virtual void GiveDepRew()
    {
        var gr = new GameRes(0, 0, 0, 0, 0, per_day);
        gr.ProcessDrop();
        last_pay = GJCommon.current_timestamp;
        total -= per_day;
        if (total <= 0)
        {
            cri_deposit.Remove(this);
        }
        MainGame.player.SerializeAndSave(false);
        is_open = false;
    }
    
    public static List<object> ToEncode()
    {
        List<object> result = new List<object>();
        foreach (DepCrystal curDep in CollectionViews.GetArray(cri_deposit))
        {
            result.Add(curDep.ToDict());
        }
        return result;
    }
    
    /// <summary>
    /// Appends to cri_deposit without clearing it; a null list is ignored, and each element must be
    /// a Dictionary&lt;string, object&gt;.
    /// </summary>
    public static void ToDecode(ArrayList list)
    {
        if (!RuntimeServices.EqualityOperator(list, null))
        {
            foreach (Dictionary<string, object> curDep in list)
            {
                cri_deposit.Add(new DepCrystal(curDep));
            }
        }
    }
    
    /// <summary>
    /// Leaves out zero or negative values; the dictionary constructor reads them back as 0.
    /// </summary>
    public virtual Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        if (total > 0)
        {
            result.Add("t", (object)total);
        }
        if (per_day > 0)
        {
            result.Add("pd", (object)per_day);
        }
        if (last_pay > 0)
        {
            result.Add("lp", (object)last_pay);
        }
        return result;
    }
    
    /// <summary>
    /// Joins each deposit's total~per_day~last_pay with a vertical bar, for example
    /// 50~10~1000|30~5~2000; FromGJCodeToList splits this back.
    /// </summary>
    public static string ListToGJCode()
    {
        string result = string.Empty;
        foreach (DepCrystal curDep in CollectionViews.GetArray(cri_deposit))
        {
            if (result.Length != 0)
            {
                result = RuntimeServices.op_Addition(result, "|");
            }
            result = RuntimeServices.op_Addition(result, curDep.ToGJCode());
        }
        return result.ToString();
    }

    /// <summary>
    /// Skips empty pieces, so an empty string adds nothing; existing entries stay and new ones are
    /// appended.
    /// </summary>
    public static void FromGJCodeToList(string s)
    {
        string[] array = s.Split(new char[] { '|' });
        foreach (string curDepCrystalString in array)
        {
            if (curDepCrystalString == string.Empty)
            {
                continue;
            }
            var dep_crystal = new DepCrystal();
            dep_crystal.FromGJCode(curDepCrystalString);
            cri_deposit.Add(dep_crystal);
        }
    }
    
    public virtual string ToGJCode()
    {
        string result = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((object)total, "~"), (object)per_day), "~"), (object)last_pay);
        return result.ToString();
    }

    /// <summary>
    /// Expects three integers separated by ~; int.Parse throws on anything else.
    /// </summary>
    public virtual void FromGJCode(string s)
    {
        string[] array = s.Split(new char[] { '~' });
        total = int.Parse(array[0]);
        per_day = int.Parse(array[1]);
        last_pay = int.Parse(array[2]);
    }

    /// <summary>
    /// Wraps an Action as the ICallable that SimpleWindow takes; it ignores the call arguments and
    /// returns null.
    /// </summary>
    private sealed class ActionCallable : Boo.Lang.ICallable
    {
        private readonly Action action;

        public ActionCallable(Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }
}
