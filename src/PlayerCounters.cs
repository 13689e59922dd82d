/*
 * Holds two running totals for a player and converts them to and from two save formats: a
 * dictionary that leaves out zero totals, and comma-separated text. NeedSave tells a caller
 * whether anything is worth saving. ToEncode/ToDecode and ToGJCode/FromGJCode are matching pairs
 * over the same two fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable()]
public class PlayerCounters
{
	public int total_food_spent;

	public int total_exp_bought;

	/// <summary>
	/// True when at least one total is nonzero; for example 0 food spent and 3 exp bought gives
	/// true.
	/// </summary>
	public virtual bool NeedSave()
	{
		bool flag = !(total_exp_bought == 0);
		if (!flag)
		{
			flag = !(total_food_spent == 0);
		}
		return flag;
	}

	public virtual Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Zero totals are skipped, so an all-zero record encodes as an empty dictionary.
		if (total_food_spent != 0)
		{
			dictionary.Add("tfs", total_food_spent);
		}
		if (total_exp_bought != 0)
		{
			dictionary.Add("teb", total_exp_bought);
		}
		return dictionary;
	}

	public virtual void ToDecode(Dictionary<string, object> table)
	{
		// A null table leaves both totals unchanged.
		if (!RuntimeServices.EqualityOperator(table, null))
		{
			total_food_spent = NorteNia.Utilities.DictionaryExtensions.GetInt(table, "tfs", total_food_spent);
			total_exp_bought = NorteNia.Utilities.DictionaryExtensions.GetInt(table, "teb", total_exp_bought);
		}
	}

	/// <summary>
	/// Writes food then exp, each followed by a comma; 5 and 2 become "5,2,".
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb)
	{
		sb.Append(total_food_spent);
		sb.Append(",");
		sb.Append(total_exp_bought);
		sb.Append(",");
	}

	public virtual void FromGJCode(string inp)
	{
		// The trailing comma from ToGJCode yields an empty third part, which is ignored. Fewer
		// than two parts logs an error and keeps the old values. A non-numeric field makes
		// int.Parse throw.
		string[] array = inp.Split(",".ToCharArray());
		if (array.Length < 2)
		{
			Debug.LogError(RuntimeServices.op_Addition("PlayerCounters.FromGJCode error: ", inp));
			return;
		}
		total_food_spent = int.Parse(array[0]);
		total_exp_bought = int.Parse(array[1]);
	}
}
