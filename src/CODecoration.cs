using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A decoration: buildings of its bonus_type within radius cells earn bonus percent more
/// (linked_object holds them). A charmed decoration gives no bonus until woken.
/// </summary>
[Serializable]
public class CODecoration : CityObject
{
	[NonSerialized]
	public List<CityObject> linked_object = new List<CityObject>();

	public CODecoration() : base()
	{
	}

	public CODecoration(int id, Dictionary<string, object> table) : base(id, table)
	{
	}

	protected override int GetDefaultType()
	{
		return T_DECOR;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_SHOW_HINT);
	}

	public virtual int bonus
	{
		get { return data != null ? data.decor_profit : 0; }
	}

	public virtual int radius
	{
		get { return data != null ? data.decor_rad : 0; }
	}

	/// <summary>
	/// Shows "+N%" over every linked building for a few seconds.
	/// </summary>
	public virtual void ShowLinkedObjBonus()
	{
		foreach (CityObject c in CollectionViews.GetArray(linked_object))
		{
			if (c.income_bonus != 0)
				c.SetText("+" + c.income_bonus + "%");
		}
		GJTimer.AddTimer(3f, new CallableAction(HideLinkedObjBonus));
	}

	public virtual void HideLinkedObjBonus()
	{
		foreach (CityObject c in CollectionViews.GetArray(linked_object))
			c.SetText(string.Empty);
	}

	public override void Charm()
	{
		if (!is_charmed)
		{
			foreach (CityObject c in CollectionViews.GetArray(linked_object))
				c.income_bonus -= bonus;
		}
		base.Charm();
	}

	protected override void OnUncharmed()
	{
		foreach (CityObject c in CollectionViews.GetArray(linked_object))
			c.income_bonus += bonus;
	}

	/// <summary>
	/// Wakes a charmed decoration at once (the "uncharm all totems" offer).
	/// </summary>
	public virtual void OnUncharm()
	{
		if (is_charmed)
			DoForcedUncharm();
	}
}
