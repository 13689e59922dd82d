using System;
using UnityEngine;

/// <summary>
/// One kind of resource out of a GameRes, for drawing and buying: its type, amount asked
/// (need_amount), amount the player has (cur_amount), and the crystal price of what is missing.
/// The currency types are the drop object types, so a description can be dropped as it is.
/// </summary>
[Serializable]
public class GameResDescription
{
	[NonSerialized] public static int T_XP = DropObject.DO_XP;
	[NonSerialized] public static int T_CRI = DropObject.DO_CRI;
	[NonSerialized] public static int T_COINS = DropObject.DO_COINS;
	[NonSerialized] public static int T_FOOD = DropObject.DO_FOOD;
	[NonSerialized] public static int T_AMBER = DropObject.DO_AMBER;
	[NonSerialized] public static int T_WOOD = DropObject.DO_WOOD;
	[NonSerialized] public static int T_ORE = DropObject.DO_ORE;
	[NonSerialized] public static int T_ITEM = DropObject.DO_ITEM;
	[NonSerialized] public static int T_FRIENDS = 100;

	public int type;
	public int item_id;
	public int need_amount;
	public int cur_amount;
	/// <summary>
	/// Crystal price of one friend's help, for T_FRIENDS.
	/// </summary>
	public int fr_price;
	public string icon = string.Empty;
	public string name = string.Empty;

	public GameResDescription(int type)
	{
		this.type = type;
		if (type == T_COINS) { icon = "res_coin2"; name = "RES_COINS"; }
		else if (type == T_WOOD) { icon = "res_wood"; name = "RES_WOOD"; }
		else if (type == T_FOOD) { icon = "res_food"; name = "RES_FOOD"; }
		else if (type == T_AMBER) { icon = "res_amber"; name = "RES_AMBER"; }
		else if (type == T_ORE) { icon = "res_ore"; name = "RES_ORE"; }
		else if (type == T_CRI) { icon = "res_cri"; name = "RES_CRI"; }
		else if (type == T_XP) { icon = "res_xp"; name = "RES_XP"; }
		else if (type == T_FRIENDS) { icon = "res_friend"; name = "RES_FRIENDS"; }
	}

	/// <summary>
	/// Reads how much of this kind the player has now.
	/// </summary>
	public virtual void UpdateCurAmount()
	{
		if (MainGame.player == null)
			return;
		if (type == T_ITEM)
			cur_amount = MainGame.player.resources.GetItemsCount(item_id);
		else if (type == T_XP)
			cur_amount = MainGame.player.xp;
		else if (type != T_FRIENDS)
			cur_amount = MainGame.player.resources.GetValueOfType(type);
	}

	/// <summary>
	/// Crystals to pay for the part of need_amount the player lacks: per unit, the resource pack
	/// price (GameData.GetAtomResPrice of pack id 10000 + type) or the item's buy price; friends
	/// cost fr_price each. Rounded up.
	/// </summary>
	public virtual float buy_need_price
	{
		get
		{
			if (type == T_CRI)
				return need_amount;
			if (type == T_FRIENDS)
				return Mathf.Max(0, need_amount - cur_amount) * fr_price;
			int missing = Mathf.Max(0, need_amount - cur_amount);
			if (missing == 0)
				return 0;
			if (type == T_ITEM)
			{
				GameItem it = MainGame.game_data.GetItem(item_id);
				if (it == null || it.buy_res == null)
					return 0;
				return missing * it.buy_res.cri;
			}
			return Mathf.Ceil(missing * MainGame.game_data.GetAtomResPrice(10000 + type));
		}
	}

	public virtual bool is_enough
	{
		get { return cur_amount >= need_amount; }
	}

	public virtual GameRes ToGameRes()
	{
		GameRes r = new GameRes();
		if (type == T_ITEM)
			r.AddItem(item_id, need_amount);
		else
			r.SetValueOfType(type, need_amount);
		return r;
	}

	public virtual string GetShopIconName()
	{
		if (type == T_ITEM && item_id >= GameItem.ID_CITY_OBJECT)
		{
			CityObjectData cod = MainGame.game_data.GetCOD(item_id % GameItem.ID_CITY_OBJECT);
			if (cod != null)
				return cod.GetShopIcon();
		}
		return icon;
	}

	/// <summary>
	/// The name statistics file a crystal purchase of this kind under.
	/// </summary>
	public virtual string GetStatClassificator()
	{
		if (type == T_ITEM)
			return "item_" + item_id;
		return name.Replace("RES_", string.Empty).ToLower();
	}

	/// <summary>
	/// Sets an icon element and its amount text.
	/// </summary>
	public virtual void DrawOnInterface(SOLRADORScene scene, string icon_name, string txt_name)
	{
		if (scene.IsElementPresent(icon_name))
		{
			SOLRADORElement e = scene.GetElementByName(icon_name);
			e.visible = true;
			e.SetIcon(this);
		}
		if (scene.IsElementPresent(txt_name))
		{
			SOLRADORElement t = scene.GetElementByName(txt_name);
			t.visible = true;
			t.SetText(GJCommon.FormatInt(need_amount));
		}
	}
}
