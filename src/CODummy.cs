using System;
using System.Collections.Generic;

/// <summary>
/// A building that only stands on the map (monuments, scenery placed by the player).
/// </summary>
[Serializable]
public class CODummy : CityObject
{
	public CODummy() : base()
	{
	}

	public CODummy(int id, Dictionary<string, object> table) : base(id, table)
	{
	}

	protected override int GetDefaultType()
	{
		return T_DUMMY;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_SHOW_HINT);
	}
}
