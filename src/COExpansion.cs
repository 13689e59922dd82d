using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// One fog block over a locked plot of land; all blocks with the same expansion_id go when the
/// plot is unlocked (PlayerMap.RemoveExpansion). Tapping one opens the plot's quest.
/// </summary>
[Serializable]
public class COExpansion : CityObject
{
	/// <summary>
	/// The fence piece put around locked plots (iso object id).
	/// </summary>
	[NonSerialized] public static int FENCE_ID = 9100;

	public int expansion_id;
	[NonSerialized] public CityExpansionData price_data;

	public COExpansion() : base()
	{
	}

	public COExpansion(int id, Dictionary<string, object> table) : base(id, table)
	{
		expansion_id = table.GetInt("ex", 0);
	}

	protected override int GetDefaultType()
	{
		return T_TERR_EXPANSION;
	}

	protected override void OnCreatedFromPlaced(GJIsoObjectPlaced o)
	{
		expansion_id = o.exp_id;
	}

	protected override void InitRuleTypes()
	{
		types = new List<int>();
		types.Add(GEOT.T_CO_EXPANSION);
	}

	protected override void OnReInit(PlayerMap map)
	{
	}

	/// <summary>
	/// Looks up the plot's price data again (after the balance data changed).
	/// </summary>
	public virtual void ReinitExpPrice()
	{
		price_data = MainGame.game_data.GetExpansionPrice(expansion_id);
	}

	/// <summary>
	/// Takes away the fog picture and its particles.
	/// </summary>
	public virtual void KillFogOfWar()
	{
		KillParticleEffects();
		SetVisible(false);
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		d.Add("ex", expansion_id);
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		sb.Append(expansion_id); sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) expansion_id = int.Parse(ss);
		else base.FromGJCodeParameter(param_n, ss);
	}
}
