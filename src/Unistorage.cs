/*
 * Keeps string key-value pairs and reads or writes them as comma-separated key:value text.
 * FromGJCode replaces all content, ToGJCode appends it to the caller's StringBuilder, and the
 * getters fall back to a default when a key is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[Serializable]
public class Unistorage
{
    private Dictionary<string, string> dict;
    
    public Unistorage() => 
        dict = new Dictionary<string, string>();

    public virtual void FromGJCode(string s)
    {
        dict.Clear();
        var strArray = s.Split(',');
        var index = 0;
        for (var length = strArray.Length; index < length; ++index)
        {
            string str = strArray[index];
            if (str == string.Empty)
                continue;
            // Pieces without exactly one ':' are skipped; a repeated key makes Dictionary.Add
            // throw.
            var strArray1 = str.Split(':');
            if (strArray1.Length != 2)
                continue;
            dict.Add(strArray1[0], strArray1[1]);
        }
    }

    public virtual void ToGJCode(StringBuilder sb)
    {
        // The flag leaves out the comma before the first pair, e.g. a=1 and b=2 write a:1,b:2 in
        // dictionary order.
        var flag = true;
        var array = CollectionViews.GetArray(dict.Keys);
        foreach (string key in array)
        {
            if (!flag)
                sb.Append(",");
            sb.Append(key);
            sb.Append(":");
            sb.Append(dict[key]);
            flag = false;
        }
    }

    public virtual string GetValueOrDefault(string key, string def) =>
        dict.ContainsKey(key) ? dict[key] : def;
    
    /// <summary>
    /// Int32.Parse throws if the stored text is not an integer.
    /// </summary>
    public virtual int GetIntValueOrDefault(string key, int def) => 
        dict.ContainsKey(key) ? Int32.Parse(dict[key]) : def;
    
    public virtual void SetValue(string key, string value)
    {
        if (!dict.ContainsKey(key))
            dict.Add(key, value);
        else
            dict[key] = value;
    }
    
    /// <summary>
    /// A missing key logs a warning and gives an empty string instead of throwing.
    /// </summary>
    public virtual string GetValue(string key)
    {
        if (dict.ContainsKey(key))
            return dict[key];
        Debug.LogWarning("Key '" + key + "' not found in unistorage!");
        return string.Empty;
    }
}
