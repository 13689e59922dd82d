using System;

/// <summary>
/// One object placed on an authored map (GJIsoMap.objects): which iso object, its type, cell,
/// rotation and starting build phase.
/// </summary>
[Serializable]
public class GJIsoObjectPlaced
{
	public int obj_id;
	public int type;
	public int x;
	public int y;
	public int rotation;
	public int def_phase;
	/// <summary>
	/// The expansion a fog or fence object belongs to.
	/// </summary>
	public int exp_id;
	/// <summary>
	/// The object starts charmed.
	/// </summary>
	public bool def_charmed;

	/// <summary>
	/// The iso object placed (looked up in the loaded packs).
	/// </summary>
	public GJIsoObject co
	{
		get { return GJIsoEngineBase.GetGJIsoObject(obj_id); }
	}

	public GJIsoObjectPlaced()
	{
	}

	public GJIsoObjectPlaced(int obj_id, int type, int x, int y)
	{
		this.obj_id = obj_id;
		this.type = type;
		this.x = x;
		this.y = y;
	}
}
