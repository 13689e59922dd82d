using System;
using System.Collections.Generic;

/// <summary>
/// A field: produces like a COProduct, but planting and harvesting count as such for quests.
/// </summary>
[Serializable]
public class COFarm : COProduct
{
	public COFarm() : base()
	{
	}

	public COFarm(int id, Dictionary<string, object> table) : base(id, table)
	{
	}

	protected override int GetDefaultType()
	{
		return T_FARM;
	}

	protected override void OnOrderStarted(CityObjectOrder order)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PLANT, id);
	}

	protected override void OnProductCollected(int oid)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HARVEST, id);
	}
}
