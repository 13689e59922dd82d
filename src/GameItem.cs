using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item of the balance data (GameData.items): crafted goods, collection pieces, boosters. Ids
/// from ID_CITY_OBJECT up stand for a building kept in the inventory: the id is
/// all_id + ID_CITY_OBJECT * (build phase + 1), so id % ID_CITY_OBJECT is the building's id.
/// </summary>
[Serializable]
public class GameItem
{
	[NonSerialized] public static int ID_CITY_OBJECT = 100000;

	[NonSerialized] public static int TYPE_SIMPLE = 0;
	[NonSerialized] public static int TYPE_CRAFT = 1;
	[NonSerialized] public static int TYPE_COLLECTION = 2;
	[NonSerialized] public static int TYPE_USABLE = 3;
	/// <summary>
	/// Used up the moment it drops: its auto_res is given out at the drop point.
	/// </summary>
	[NonSerialized] public static int TYPE_AUTO_USE_AND_RES = 4;

	/// <summary>
	/// invisibility flags: INVIS_DROP gives the item without a drop object on the map.
	/// </summary>
	[NonSerialized] public static int INVIS_DROP = 1;
	[NonSerialized] public static int INVIS_INVENTORY = 2;

	public int id;
	public string _name = string.Empty;
	public string icon = string.Empty;
	public int type;
	public int invisibility;
	/// <summary>
	/// Crystal price to buy one when it is missing.
	/// </summary>
	public GameRes buy_res;
	/// <summary>
	/// What an auto-use item gives.
	/// </summary>
	public GameRes auto_res;
	/// <summary>
	/// Seconds an item lives in the storage once got (0: for ever).
	/// </summary>
	public int life_time;
	/// <summary>
	/// Script run when a timed item ends (-1: none).
	/// </summary>
	public int script_timer_id = -1;
	/// <summary>
	/// How many are used up at once when the timed script runs.
	/// </summary>
	public int pack_use = 1;

	[NonSerialized]
	public bool is_collectable;

	public GameItem()
	{
	}

	/// <summary>
	/// An inventory building: name and icon come from its city object data.
	/// </summary>
	public GameItem(int id)
	{
		this.id = id;
		if (id >= ID_CITY_OBJECT)
		{
			CityObjectData cod = MainGame.game_data.GetCOD(id % ID_CITY_OBJECT);
			if (cod != null)
			{
				int phase = id / ID_CITY_OBJECT - 1;
				_name = cod.build_phase.Count > phase && phase >= 0 ? cod.build_phase[phase].all_name : cod.all_name;
				icon = "item_" + id;
			}
		}
	}

	public virtual string name
	{
		get { return _name; }
	}

	public virtual bool is_city_object
	{
		get { return id >= ID_CITY_OBJECT; }
	}

	public virtual int city_object_id
	{
		get { return id % ID_CITY_OBJECT; }
	}

	/// <summary>
	/// Points the player to where the item is made: the nearest production building on the map
	/// whose orders give it, with the tutorial arrow. Returns true when such a building is shown,
	/// so the caller's dialog can close.
	/// </summary>
	public virtual bool ShowHintCO()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		List<int> makers = new List<int>();
		foreach (CityObjectData cod in CollectionViews.GetArray(MainGame.game_data.obj_data))
		{
			foreach (CityObjectOrder ord in CollectionViews.GetArray(cod.product_order_list))
			{
				if (ord.universal_drop != null && ord.universal_drop.GivesItem(id))
				{
					if (!makers.Contains(cod.all_id))
						makers.Add(cod.all_id);
				}
			}
		}
		if (makers.Count == 0)
			return false;
		CityObject co = map.FindObjectOfType(CityObject.T_PRODUCT, makers);
		if (co == null)
			co = map.FindObjectOfType(CityObject.T_FARM, makers);
		if (co == null)
		{
			new SimpleWindow(GJL.L(name), GJL.L("ITEM_HINT_NO_BUILDING"), GJL.L("OK"), null);
			return false;
		}
		co.ScrollMapToMe();
		co.ShowTutorialArrow();
		return true;
	}

	/// <summary>
	/// Uses the item where it dropped: its auto_res drops there.
	/// </summary>
	public virtual void AutoUseItem(float x, float y)
	{
		if (auto_res != null)
			DropObject.AddDrop(auto_res, x, y);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_USE_ITEM, id);
	}

	public override string ToString()
	{
		return "[GameItem id=" + id + ", name: " + _name + "]";
	}
}
