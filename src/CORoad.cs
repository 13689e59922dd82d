using System;
using System.Collections.Generic;

/// <summary>
/// One road tile. Its id picks the road mask sprite (RoadMasks), so the id changes with its
/// neighbours.
/// </summary>
[Serializable]
public class CORoad : CityObject
{
	/// <summary>
	/// The plain road id the shop sells; the masked variants come from GameData.road_id.
	/// </summary>
	public static int ROAD_ID
	{
		get { return MainGame.game_data.road_id.Count > 0 ? MainGame.game_data.road_id[0] : 0; }
	}

	public CORoad() : base()
	{
	}

	public CORoad(int id, Dictionary<string, object> table) : base(id, table)
	{
	}

	protected override int GetDefaultType()
	{
		return T_ROAD;
	}

	protected override void InitRuleTypes()
	{
		types = new List<int>();
		types.Add(GEOT.T_CO_REMOVE);
	}

	protected override void OnReInit(PlayerMap map)
	{
	}

	/// <summary>
	/// Turns the tile into another road variant and redraws it.
	/// </summary>
	public virtual void ChangeId(int new_id)
	{
		if (new_id == id)
			return;
		id = new_id;
		co = GJIsoEngineBase.GetGJIsoObject(id);
		data = MainGame.game_data.GetCOD(id);
		if (reinit_done && co != null)
		{
			UpdateSprite();
			PlayAnimation();
		}
		SetObjectTypeCollectionDirty();
	}
}
