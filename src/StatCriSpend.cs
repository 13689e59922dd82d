using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class StatCriSpend : object
{
    public string classificator;
    public string ga_type;
    public GameRes pay_res;
    public GameRes buy_res;
    public int value;
    /// <summary>
    /// Every constructor finds this false on entry, so its reset block always runs, and strings
    /// that constructor does not assign stay empty rather than null.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Sets classification and amount only; ga_type remains empty and both resource fields keep
    /// their defaults.
    /// </summary>
    public StatCriSpend(string cls, int _value)
    {
        if (!this.initialized)
        {
            this.classificator = string.Empty;
            this.ga_type = string.Empty;
            this.initialized = true;
        }
        this.classificator = cls;
        this.value = _value;
    }

    /// <summary>
    /// Same as the two-argument form, but also records ga_type.
    /// </summary>
    public StatCriSpend(string ga, string cls, int _value)
    {
        if (!this.initialized)
        {
            this.classificator = string.Empty;
            this.ga_type = string.Empty;
            this.initialized = true;
        }
        this.classificator = cls;
        this.value = _value;
        this.ga_type = ga;
    }

    /// <summary>
    /// Records a purchased resource with ga_type; classificator stays empty and value stays zero.
    /// </summary>
    public StatCriSpend(string ga, GameRes b_res)
    {
        if (!this.initialized)
        {
            this.classificator = string.Empty;
            this.ga_type = string.Empty;
            this.initialized = true;
        }
        this.buy_res = b_res;
        this.ga_type = ga;
    }

    /// <summary>
    /// Records only the purchased resource, leaving both strings empty and value zero.
    /// </summary>
    public StatCriSpend(GameRes b_res)
    {
        if (!this.initialized)
        {
            this.classificator = string.Empty;
            this.ga_type = string.Empty;
            this.initialized = true;
        }
        this.buy_res = b_res;
    }
}
