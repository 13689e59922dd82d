using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// A bundle of resources: the six currencies, experience and items. Prices, rewards, drops and the
/// player's own stock are all kept in this form. The six-number constructor takes them in the
/// order coins, wood, food, amber, ore, crystals; the seven-number one adds experience.
/// </summary>
[Serializable]
public class GameRes
{
	public int coins;
	public int wood;
	public int food;
	public int amber;
	public int ore;
	public int cri;
	public int xp;
	public List<ItemsCount> items = new List<ItemsCount>();

	/// <summary>
	/// Cleared when items are parsed into a reward; RefFactory pays out only non-free rewards.
	/// </summary>
	public bool is_free = true;

	[NonSerialized]
	private static string[] SEP_FIELDS = new string[] { "/", "\\" };
	[NonSerialized]
	private static string[] SEP_ITEMS = new string[] { "+", "=" };
	[NonSerialized]
	private static string[] SEP_ITEM = new string[] { "*", "_" };

	public GameRes()
	{
	}

	/// <summary>
	/// One item: count copies of item id.
	/// </summary>
	public GameRes(int item_id, int count)
	{
		AddItem(item_id, count);
	}

	public GameRes(int coins, int wood, int food, int amber, int ore, int cri) : this(coins, wood, food, amber, ore, cri, 0)
	{
	}

	public GameRes(int coins, int wood, int food, int amber, int ore, int cri, int xp)
	{
		this.coins = coins;
		this.wood = wood;
		this.food = food;
		this.amber = amber;
		this.ore = ore;
		this.cri = cri;
		this.xp = xp;
		UpdateFree();
	}

	/// <summary>
	/// Reads the form ToEncode writes.
	/// </summary>
	public GameRes(Dictionary<string, object> table)
	{
		coins = table.GetInt("c", 0);
		wood = table.GetInt("w", 0);
		food = table.GetInt("f", 0);
		amber = table.GetInt("a", 0);
		ore = table.GetInt("o", 0);
		cri = table.GetInt("cr", 0);
		xp = table.GetInt("x", 0);
		if (table.ContainsKey("it"))
		{
			foreach (object o in table.GetArray("it"))
			{
				Dictionary<string, object> it = o as Dictionary<string, object>;
				AddItem(it.GetInt("id"), it.GetInt("n"));
			}
		}
		UpdateFree();
	}

	private void UpdateFree()
	{
		is_free = IsResEmpty();
	}

	public virtual GameRes Clone()
	{
		GameRes r = new GameRes(coins, wood, food, amber, ore, cri, xp);
		foreach (ItemsCount ic in items)
			r.items.Add(new ItemsCount(ic.getItemId(), ic.count));
		r.is_free = is_free;
		return r;
	}

	//----------------------------------------------------------------------------------------------
	// Amounts
	//----------------------------------------------------------------------------------------------

	public virtual void AddItem(int item_id, int count)
	{
		foreach (ItemsCount ic in items)
		{
			if (ic.getItemId() == item_id)
			{
				ic.count += count;
				return;
			}
		}
		items.Add(new ItemsCount(item_id, count));
		is_free = false;
	}

	public virtual void AddItem(ItemsCount ic)
	{
		AddItem(ic.getItemId(), ic.count);
	}

	/// <summary>
	/// Adds each listed item; source tells where they come from (RemoteController.IDS_*).
	/// </summary>
	public virtual void AddItems(List<ItemsCount> list, int source)
	{
		if (list == null)
			return;
		foreach (ItemsCount ic in CollectionViews.GetArray(list))
			AddItem(ic.getItemId(), ic.count);
	}

	/// <summary>
	/// Adds the items of a text list in the RemoteController.IDS_* form.
	/// </summary>
	public virtual void AddItems(string list, int format)
	{
		if (string.IsNullOrEmpty(list))
			return;
		if (format == RemoteController.IDS_ONLY)
		{
			foreach (string id in list.Split(','))
				if (id.Trim().Length > 0)
					AddItem(int.Parse(id.Trim()), 1);
		}
		else
			ParseItemsDropFromString(list);
	}

	/// <summary>
	/// Takes count of an item away; the entry goes when nothing is left. With allow_negative false
	/// the amount never goes below zero.
	/// </summary>
	public virtual void RemoveItem(int item_id, int count, bool allow_negative)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].getItemId() != item_id)
				continue;
			int left = items[i].count - count;
			if (left < 0 && !allow_negative)
				left = 0;
			if (left == 0)
				items.RemoveAt(i);
			else
				items[i].count = left;
			return;
		}
		if (allow_negative && count != 0)
			items.Add(new ItemsCount(item_id, -count));
	}

	public virtual int GetItemsCount(int item_id)
	{
		foreach (ItemsCount ic in items)
		{
			if (ic.getItemId() == item_id)
				return ic.count;
		}
		return 0;
	}

	public virtual void Add(GameRes r)
	{
		if (r == null)
			return;
		coins += r.coins;
		wood += r.wood;
		food += r.food;
		amber += r.amber;
		ore += r.ore;
		cri += r.cri;
		xp += r.xp;
		foreach (ItemsCount ic in CollectionViews.GetArray(r.items))
			AddItem(ic.getItemId(), ic.count);
		if (!r.is_free)
			is_free = false;
	}

	/// <summary>
	/// Subtracts r; items that run out are dropped from the list.
	/// </summary>
	public virtual void Substract(GameRes r)
	{
		if (r == null)
			return;
		coins -= r.coins;
		wood -= r.wood;
		food -= r.food;
		amber -= r.amber;
		ore -= r.ore;
		cri -= r.cri;
		xp -= r.xp;
		foreach (ItemsCount ic in CollectionViews.GetArray(r.items))
			RemoveItem(ic.getItemId(), ic.count, false);
	}

	/// <summary>
	/// True when this bundle holds at least every amount of need, item by item.
	/// </summary>
	public virtual bool IsEnough(GameRes need)
	{
		if (need == null)
			return true;
		if (coins < need.coins || wood < need.wood || food < need.food || amber < need.amber
			|| ore < need.ore || cri < need.cri || xp < need.xp)
			return false;
		foreach (ItemsCount ic in need.items)
		{
			if (GetItemsCount(ic.getItemId()) < ic.count)
				return false;
		}
		return true;
	}

	public virtual bool IsResEmpty()
	{
		if (coins != 0 || wood != 0 || food != 0 || amber != 0 || ore != 0 || cri != 0 || xp != 0)
			return false;
		foreach (ItemsCount ic in items)
		{
			if (ic.count != 0)
				return false;
		}
		return true;
	}

	public virtual bool IsCriOnly()
	{
		return cri != 0 && coins == 0 && wood == 0 && food == 0 && amber == 0 && ore == 0 && xp == 0 && items.Count == 0;
	}

	/// <summary>
	/// The first item here that has no crystal price to buy it with, or null.
	/// </summary>
	public virtual ItemsCount ResHasZeroCostItem()
	{
		foreach (ItemsCount ic in items)
		{
			GameItem it = ic.GetItem();
			if (it == null || it.buy_res == null || it.buy_res.cri == 0)
				return ic;
		}
		return null;
	}

	/// <summary>
	/// The amount of one kind, by GameResDescription type; a resource pack id (10000 + type)
	/// gives the amount of the kind it sells.
	/// </summary>
	public virtual int GetValueOfType(int type)
	{
		if (type >= 10000)
			type -= 10000;
		if (type == GameResDescription.T_COINS) return coins;
		if (type == GameResDescription.T_WOOD) return wood;
		if (type == GameResDescription.T_FOOD) return food;
		if (type == GameResDescription.T_AMBER) return amber;
		if (type == GameResDescription.T_ORE) return ore;
		if (type == GameResDescription.T_CRI) return cri;
		if (type == GameResDescription.T_XP) return xp;
		return 0;
	}

	public virtual void SetValueOfType(int type, int value)
	{
		if (type == GameResDescription.T_COINS) coins = value;
		else if (type == GameResDescription.T_WOOD) wood = value;
		else if (type == GameResDescription.T_FOOD) food = value;
		else if (type == GameResDescription.T_AMBER) amber = value;
		else if (type == GameResDescription.T_ORE) ore = value;
		else if (type == GameResDescription.T_CRI) cri = value;
		else if (type == GameResDescription.T_XP) xp = value;
	}

	/// <summary>
	/// Items from the text form "id:count,id:count" (a missing count means 1).
	/// </summary>
	public virtual void ParseItemsDropFromString(string s)
	{
		if (string.IsNullOrEmpty(s))
			return;
		foreach (string part in s.Split(','))
		{
			if (part.Trim() == string.Empty)
				continue;
			string[] kv = part.Split(':');
			int n = kv.Length > 1 ? int.Parse(kv[1].Trim()) : 1;
			AddItem(int.Parse(kv[0].Trim()), n);
		}
	}

	public virtual bool IsAutoUseItem()
	{
		foreach (ItemsCount ic in items)
		{
			GameItem it = ic.GetItem();
			if (it != null && it.type == GameItem.TYPE_AUTO_USE_AND_RES)
				return true;
		}
		return false;
	}

	//----------------------------------------------------------------------------------------------
	// Descriptions
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// One entry per non-zero kind, currencies first (coins, wood, food, amber, ore, crystals,
	/// experience) and then items; each entry's need_amount is the amount here and cur_amount what
	/// the player has.
	/// </summary>
	public virtual List<GameResDescription> GetResourcesDescription()
	{
		List<GameResDescription> res = new List<GameResDescription>();
		AddDescription(res, GameResDescription.T_COINS, coins);
		AddDescription(res, GameResDescription.T_WOOD, wood);
		AddDescription(res, GameResDescription.T_FOOD, food);
		AddDescription(res, GameResDescription.T_AMBER, amber);
		AddDescription(res, GameResDescription.T_ORE, ore);
		AddDescription(res, GameResDescription.T_CRI, cri);
		AddDescription(res, GameResDescription.T_XP, xp);
		foreach (ItemsCount ic in items)
		{
			if (ic.count == 0)
				continue;
			GameResDescription d = new GameResDescription(GameResDescription.T_ITEM);
			d.item_id = ic.getItemId();
			d.need_amount = ic.count;
			GameItem it = ic.GetItem();
			if (it != null)
			{
				d.icon = it.icon;
				d.name = it.name;
			}
			d.UpdateCurAmount();
			res.Add(d);
		}
		return res;
	}

	private static void AddDescription(List<GameResDescription> res, int type, int amount)
	{
		if (amount == 0)
			return;
		GameResDescription d = new GameResDescription(type);
		d.need_amount = amount;
		d.UpdateCurAmount();
		res.Add(d);
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder("[GameRes");
		foreach (GameResDescription d in GetResourcesDescription())
			sb.Append(" " + (d.type == GameResDescription.T_ITEM ? "item " + d.item_id : d.name) + "=" + d.need_amount);
		sb.Append("]");
		return sb.ToString();
	}

	//----------------------------------------------------------------------------------------------
	// Giving
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Drops the bundle on the map at the centre of the view, to be collected by tapping.
	/// </summary>
	public virtual void ProcessDrop()
	{
		ProcessDrop(0, 0);
	}

	/// <summary>
	/// Drops the bundle at a world point of the map layer; (0, 0) means the centre of the view.
	/// </summary>
	public virtual void ProcessDrop(int x, int y)
	{
		if (x == 0 && y == 0)
		{
			Vector2 c = GJScreenCore.GetMainCameraXY();
			DropObject.AddDrop(this, c.x, c.y);
		}
		else
			DropObject.AddDrop(this, x, y);
	}

	/// <summary>
	/// Gives the bundle straight to the player, with no drop objects.
	/// </summary>
	public virtual void ProcessDropInvisible()
	{
		MainGame.player.AddRes(this, false);
	}

	//----------------------------------------------------------------------------------------------
	// Save forms
	//----------------------------------------------------------------------------------------------

	public virtual Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		if (coins != 0) d.Add("c", coins);
		if (wood != 0) d.Add("w", wood);
		if (food != 0) d.Add("f", food);
		if (amber != 0) d.Add("a", amber);
		if (ore != 0) d.Add("o", ore);
		if (cri != 0) d.Add("cr", cri);
		if (xp != 0) d.Add("x", xp);
		if (items.Count > 0)
		{
			List<object> its = new List<object>();
			foreach (ItemsCount ic in items)
				its.Add(new Dictionary<string, object>() { { "id", ic.getItemId() }, { "n", ic.count } });
			d.Add("it", its);
		}
		return d;
	}

	/// <summary>
	/// "coins/wood/food/amber/ore/cri/xp/id*n+id*n" at level 0. Level 1 uses '\', '=' and '_' so
	/// that a level-1 bundle can sit inside a level-0 text. None of these characters is used by the
	/// save texts around it (':', '^', '|', '#', ';', '$', '!', ',').
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb, int level)
	{
		string f = SEP_FIELDS[level];
		sb.Append(coins); sb.Append(f);
		sb.Append(wood); sb.Append(f);
		sb.Append(food); sb.Append(f);
		sb.Append(amber); sb.Append(f);
		sb.Append(ore); sb.Append(f);
		sb.Append(cri); sb.Append(f);
		sb.Append(xp); sb.Append(f);
		for (int i = 0; i < items.Count; i++)
		{
			if (i > 0) sb.Append(SEP_ITEMS[level]);
			sb.Append(items[i].getItemId());
			sb.Append(SEP_ITEM[level]);
			sb.Append(items[i].count);
		}
	}

	public virtual void ToGJCode(StringBuilder sb)
	{
		ToGJCode(sb, 0);
	}

	public virtual string ToGJCode()
	{
		StringBuilder sb = new StringBuilder();
		ToGJCode(sb, 0);
		return sb.ToString();
	}

	public virtual bool FromGJCode(string s)
	{
		return FromGJCode(s, s.IndexOf(SEP_FIELDS[0]) == -1 && s.IndexOf(SEP_FIELDS[1]) != -1 ? 1 : 0);
	}

	public virtual bool FromGJCode(string s, int level)
	{
		string[] f = s.Split(SEP_FIELDS[level][0]);
		if (f.Length < 8)
		{
			Debug.LogError("GameRes.FromGJCode error: " + s);
			return false;
		}
		coins = int.Parse(f[0]);
		wood = int.Parse(f[1]);
		food = int.Parse(f[2]);
		amber = int.Parse(f[3]);
		ore = int.Parse(f[4]);
		cri = int.Parse(f[5]);
		xp = int.Parse(f[6]);
		items.Clear();
		foreach (string it in f[7].Split(SEP_ITEMS[level][0]))
		{
			if (it.Length == 0)
				continue;
			string[] kv = it.Split(SEP_ITEM[level][0]);
			items.Add(new ItemsCount(int.Parse(kv[0]), int.Parse(kv[1])));
		}
		UpdateFree();
		return true;
	}

	//----------------------------------------------------------------------------------------------
	// Drawing on GUI scenes
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Fills the reward row of a dialog: "iback_N" (the slot), "icon_N" and "txt_ic_N" for N = 1..3,
	/// hiding the slots left over. Returns how many slots are used.
	/// </summary>
	public virtual int DrawOnDialog(SOLRADORScene scene, bool with_names, bool hide_unused)
	{
		List<GameResDescription> desc = GetResourcesDescription();
		int n = 0;
		for (int i = 1; i <= 3; i++)
		{
			bool used = i <= desc.Count;
			SetVisible(scene, "iback_" + i, used || !hide_unused);
			SetVisible(scene, "icon_" + i, used);
			SetVisible(scene, "txt_ic_" + i, used);
			if (!used)
				continue;
			n++;
			GameResDescription d = desc[i - 1];
			d.DrawOnInterface(scene, "icon_" + i, "txt_ic_" + i);
			if (with_names && scene.IsElementPresent("txt_ic_" + i))
				scene.GetElementByName("txt_ic_" + i).SetText("+" + d.need_amount + " " + GJL.L(d.name));
		}
		return n;
	}

	/// <summary>
	/// Puts back what DrawOnDialog changed so the scene can be shown again with other rewards.
	/// </summary>
	public virtual void RestoreDrawOnDialog(SOLRADORScene scene)
	{
		for (int i = 1; i <= 3; i++)
		{
			SetVisible(scene, "iback_" + i, true);
			SetVisible(scene, "icon_" + i, true);
			SetVisible(scene, "txt_ic_" + i, true);
		}
	}

	/// <summary>
	/// A price row of small icons: prefix + "i_N" and prefix + "txt_N" from N = 1, each amount
	/// coloured by whether the player has it. Returns the number of the first slot left unused.
	/// </summary>
	public virtual int DrawNeedOnSmallIconDialog(SOLRADORScene scene, string prefix, bool with_cur_amount)
	{
		List<GameResDescription> desc = GetResourcesDescription();
		int n = 1;
		foreach (GameResDescription d in desc)
		{
			if (!scene.IsElementPresent(prefix + "i_" + n))
				break;
			SOLRADORElement icon = scene.GetElementByName(prefix + "i_" + n);
			SOLRADORElement txt = scene.GetElementByName(prefix + "txt_" + n);
			icon.visible = true;
			icon.SetIcon(d);
			txt.visible = true;
			txt.SetText(with_cur_amount ? d.cur_amount + "/" + d.need_amount : string.Empty + d.need_amount);
			GameRes one = d.ToGameRes();
			txt.SetTextEnoughColor(one);
			n++;
		}
		return n;
	}

	/// <summary>
	/// Large icons of what is needed: prefix + "i_N" and prefix + "txt_N", hiding the slots up to 5
	/// that are left over. Returns how many are drawn.
	/// </summary>
	public virtual int DrawNeedLargeIconDialog(SOLRADORScene scene, string prefix, bool with_cur_amount)
	{
		List<GameResDescription> desc = GetResourcesDescription();
		int n = 0;
		for (int i = 1; i <= 5; i++)
		{
			if (!scene.IsElementPresent(prefix + "i_" + i))
				break;
			bool used = i <= desc.Count;
			scene.GetElementByName(prefix + "i_" + i).visible = used;
			if (scene.IsElementPresent(prefix + "txt_" + i))
				scene.GetElementByName(prefix + "txt_" + i).visible = used;
			if (!used)
				continue;
			n++;
			GameResDescription d = desc[i - 1];
			scene.GetElementByName(prefix + "i_" + i).SetIcon(d);
			if (scene.IsElementPresent(prefix + "txt_" + i))
				scene.GetElementByName(prefix + "txt_" + i).SetText(with_cur_amount ? d.cur_amount + "/" + d.need_amount : string.Empty + d.need_amount);
		}
		return n;
	}

	/// <summary>
	/// Writes "have/need" under each large icon drawn by DrawNeedLargeIconDialog.
	/// </summary>
	public virtual void DrawNeedLargeIconDialogCurAmount(SOLRADORScene scene, string prefix)
	{
		List<GameResDescription> desc = GetResourcesDescription();
		for (int i = 1; i <= desc.Count; i++)
		{
			if (!scene.IsElementPresent(prefix + "txt_" + i))
				break;
			SOLRADORElement txt = scene.GetElementByName(prefix + "txt_" + i);
			GameResDescription d = desc[i - 1];
			txt.SetText(Mathf.Min(d.cur_amount, d.need_amount) + "/" + d.need_amount);
			txt.SetTextEnoughColor(d.ToGameRes());
		}
	}

	/// <summary>
	/// Draws the first entry into an item tile ("item_icon", "item_count") and makes the tile's
	/// "info" button show the item description, calling on_info first.
	/// </summary>
	public virtual void DrawOnItemInfo(SOLRADORScene item, Action on_info)
	{
		List<GameResDescription> desc = GetResourcesDescription();
		if (desc.Count == 0)
			return;
		GameResDescription d = desc[0];
		if (item.IsElementPresent("item_icon"))
			item.GetElementByName("item_icon").SetIcon(d);
		if (item.IsElementPresent("info"))
		{
			int item_id = d.item_id;
			item.AddListener("info", new CallableAction(delegate
			{
				if (on_info != null)
					on_info();
				ShowInfo(item_id, null);
			}));
		}
	}

	private static void SetVisible(SOLRADORScene scene, string name, bool v)
	{
		if (scene.IsElementPresent(name))
			scene.GetElementByName(name).visible = v;
	}

	/// <summary>
	/// The item's window: its name, its hint text ("{name}_HINT") and icon.
	/// </summary>
	public static void ShowInfo(int item_id, Boo.Lang.ICallable on_close)
	{
		GameItem it = MainGame.game_data.GetItem(item_id);
		if (it == null)
			return;
		if (it.ShowHintCO())
			return;
		new SimpleWindow(GJL.L(it.name), GJL.L(it.name + "_HINT"), GJL.L("OK"), null, true, true, on_close);
		SimpleWindow.me.SetItem(GJL.L(it.name), it);
	}

	/// <summary>
	/// Floats "+N name" texts from a screen point, one line per entry.
	/// </summary>
	public virtual void ShowPopUpText(Vector2 pos, bool plus, bool is_auto_use)
	{
		float y = pos.y;
		foreach (GameResDescription d in GetResourcesDescription())
		{
			string txt = (plus ? "+" : string.Empty) + d.need_amount + " " + GJL.L(d.name);
			PopupText.DrawPopUp(txt, pos.x, y, !is_auto_use);
			y -= 30;
		}
	}

	public virtual void ShowPopUpTextWithPlus(int x, int y)
	{
		ShowPopUpText(new Vector2(x, y), true, false);
	}
}
