/*
 * Spawns resource and item pickups in the isometric world and credits them to the player once they
 * are collected. Every AddDrop overload ends in the five-argument form. That form picks one of
 * three coin types by amount and handles auto-use and invisible items directly. Otherwise it
 * creates the object, plays a sound and adds the amount to the static total_drops tally. Collect
 * credits the player, subtracts the same amount from total_drops and shows popup text, so the
 * tally holds what is dropped but not yet picked up. fly_targets maps a drop type to the point its
 * object flies to when collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class DropObject : GJIsoDropObject
{
	public static int DO_XP = 1;
	public static int DO_CRI = 2;
	public static int DO_COINS = 3;
	public static int DO_COINS1 = 8;
	public static int DO_COINS2 = 9;
	public static int DO_COINS3 = 10;
	public static int DO_FOOD = 4;
	public static int DO_AMBER = 5;
	public static int DO_WOOD = 6;
	public static int DO_ORE = 7;
	public static int DO_POPULATION = 11;
	public static int DO_ITEM = 77;
	public static int DO_COLLECTION_ITEM = 78;
	private static int COINS_ANMOUNT_2 = 10;
	private static int COINS_ANMOUNT_3 = 50;
	private static float AUTOPICKUP_TIME = 5;
	/// <summary>
	/// Running total of uncollected drops, increased in AddDrop and decreased in Collect.
	/// </summary>
	public static GameRes total_drops = new GameRes();
	public static Dictionary<int, Vector2> fly_targets = new Dictionary<int, Vector2>();
	/// <summary>
	/// For DO_ITEM this holds the item id rather than an amount, and the quantity is kept in
	/// _count_item.
	/// </summary>
	private int _count;
	private int _type;
	private float dropped_time;
	private float pickup_time;
	private bool collected;
	private int _count_item;

	protected override void OnDropStopped()
	{
		Particles.Start(Particles.star_blast, x + GJIsoDropObject.spr_width / 2, y - GJIsoDropObject.spr_width / 2);
	}

	public override void Update()
	{
		base.Update();

		// Collects automatically once the object has landed and more than pickup_time seconds have
		// passed since dropped_time. Collect's own guard keeps the repeated per-frame calls
		// harmless.
		if (!_is_flying
			&& !this.is_dead
			&& !(GJCommon.ticks_in_seconds - dropped_time <= pickup_time))
		{
			Collect();
		}
	}

	protected override string GetSpriteName()
	{
		if (_type == DropObject.DO_ITEM)
		{
			GameItem item = MainGame.game_data.GetItem(this._count);
			if (item is null)
			{
				Debug.LogError("Item #" + this._count + " not found!");
				return string.Empty;
			}
			return item.icon;
		}
		return base.GetSpriteName();
	}

	/// <summary>
	/// Coin drops are split by amount into three sprite types. For example, 5 gives DO_COINS1, 10
	/// or 49 give DO_COINS2, and 50 gives DO_COINS3. Every other type is returned unchanged.
	/// </summary>
	private static int FixType(int type, int count)
	{
		int res = type;

		if (type == DO_COINS)
		{
			if (count < COINS_ANMOUNT_2)
				res = DO_COINS1;
			else if (count < COINS_ANMOUNT_3)
				res = DO_COINS2;
			else
				res = DO_COINS3;
		}

		return res;
	}

	public static void AddDrop(int type, int count, float pos_x, float pos_y)
	{
		AddDrop(type, count, pos_x, pos_y, 1);
	}

	public static void AddDrop(int type, int count, float pos_x, float pos_y, int item_count)
	{
		Debug.Log("AddDrop type=" + type + ", count=" + count + " item_count = " + item_count);

		type = FixType(type, count);

		if (type == DO_ITEM)
		{
			var item = MainGame.game_data.GetItem(count);
			if (item is null)
			{
				Debug.LogError("AddDrop error. Item is null, id = " + count);
				return;
			}

			// Auto-use items are used once per unit at a position shifted by the camera position
			// divided by the zoom factor, and AddDrop returns after the last unit. For other items
			// the loop does nothing, and when item_count is 0 the item falls through to the checks
			// below.
			for (var i = 0; i < item_count; i++)
			{
				if (item.type == GameItem.TYPE_AUTO_USE_AND_RES)
				{
					item.AutoUseItem(pos_x - Camera.main.transform.position.x / GJIsoEngine.GetZoomFactor(), pos_y - Camera.main.transform.position.y / GJIsoEngine.GetZoomFactor());
					if (i == item_count - 1) return;
				}
			}

			// Items flagged INVIS_DROP skip the visible object and go straight into the player's
			// resources with their full quantity.
			if ((item.invisibility & GameItem.INVIS_DROP) != 0)
			{
				MainGame.player.AddRes(new GameRes(item.id, item_count));
				return;
			}
		}

		var d = new DropObject(type, count);
		if (d is null)
			Debug.LogError("AddDrop dobj is null!");
		else
		{
			GJGameEngine._me.AddObjectSmoothUpdate(d);
			d.data = GJIsoEngine.GetDropObjectTypeDescriptionByID(type);
			d.MoveTo(pos_x, pos_y);

			if (type == DO_AMBER)
			{
				Sound.Play(Sound.SND_DROP_AMBER);
				total_drops.amber += count;
			}
			else if (type == DO_FOOD)
			{
				Sound.Play(Sound.SND_DROP_FOOD);
				total_drops.food += count;
			}
			else if (type == DO_ITEM)
			{
				Sound.Play(Sound.SND_DROP_ITEM);
				// Only item drops keep a separate quantity; resource drops carry their amount in
				// _count.
				d._count_item = item_count;
			}
			else if (type == DO_ORE)
			{
				Sound.Play(Sound.SND_DROP_ORE);
				total_drops.ore += count;
			}
			else if (type == DO_WOOD)
			{
				Sound.Play(Sound.SND_DROP_WOOD);
				total_drops.wood += count;
			}
			else if (type == DO_XP)
			{
				Sound.Play(Sound.SND_DROP_XP);
				total_drops.xp += count;
			}
			else if (type == DO_CRI)
			{
				Sound.Play(Sound.SND_DROP_XP);
				total_drops.cri += count;
			}
			else if (type == DO_COINS || type == DO_COINS1 || type == DO_COINS2 || type == DO_COINS3)
			{
				Sound.Play(Sound.SND_DROP_COINS);
				total_drops.coins += count;
			}
		}
	}

	public static void AddDrop(List<ItemsCount> items, float pos_x, float pos_y)
	{
		foreach (var item in CollectionViews.GetArray(items))
		{
			var it = item.GetItem().id;
			AddDrop(DO_ITEM, it, pos_x, pos_y, item.count);
		}
	}

	public static void AddDrop(GameRes res, float pos_x, float pos_y)
	{
		if (res is null)
		{
			Debug.LogError("AddDrop is null");
			return;
		}

		Debug.Log("AddDrop: " + res);

		List<GameResDescription> res_d = res.GetResourcesDescription();

		foreach (var d in CollectionViews.GetArray(res_d))
		{
			// Item descriptions carry the id in item_id and the quantity in need_amount, so these
			// are passed as count and item_count.
			if (d.type != DO_ITEM)
				AddDrop(d.type, (int)d.need_amount, pos_x, pos_y);
			else
				AddDrop(d.type, d.item_id, pos_x, pos_y, (int)d.need_amount);
		}
	}

	public static void AddDrop(GameRes res, int bonus, float pos_x, float pos_y)
	{
		List<GameResDescription> res_d = res.GetResourcesDescription();

		foreach (var d in CollectionViews.GetArray(res_d))
		{
			// Items are skipped here and dropped once at the end from res.items, without the
			// bonus; XP is dropped without the bonus as well.
			if (d.type == GameResDescription.T_ITEM)
				continue;
			else if (d.type == GameResDescription.T_XP)
			{
				AddDrop(d.type, (int)d.need_amount, pos_x, pos_y);
				continue;
			}

			// The bonus is a whole-number percentage of the amount, rounded down. For example,
			// need_amount 25 with bonus 20 gives floor(500 / 100) = 5, so 30 is dropped.
			var bbb = (int)Mathf.Floor(bonus * d.need_amount / 100);
			Debug.Log("bb" + bonus);
			Debug.Log("Bonus is = " + bbb);

			AddDrop(d.type, (int)(d.need_amount + bbb), pos_x, pos_y);
		}

		AddDrop(res.items, pos_x, pos_y);
	}

	public override void Collect()
	{
		// Marks the object first so that later calls, including those from Update, return without
		// crediting the player twice.
		if (collected) return;

		collected = true;

		if (fly_targets.ContainsKey(drop_object_type))
		{
			// Item drops fly to the collection target if the item is collectable, and to the
			// ordinary item target if not.
			if (drop_object_type == DropObject.DO_ITEM)
				data.target = (MainGame.game_data.GetItem(_count).is_collectable ? fly_targets[DropObject.DO_COLLECTION_ITEM] : fly_targets[DropObject.DO_ITEM]);
			else
				data.target = fly_targets[drop_object_type];
		}

		base.Collect();

		String txt = string.Empty;

		int type = drop_object_type;

		if (type == DO_COINS || type == DO_COINS1 || type == DO_COINS2 || type == DO_COINS3)
		{
			// In each branch the argument position passed to the GameRes constructor selects which
			// resource _count is credited to.
			MainGame.player.AddRes(new GameRes(_count, 0, 0, 0, 0, 0), false);
			total_drops.coins -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_COINS");
			Sound.Play(Sound.SND_COLLECT_DROP_COINS);
		}
		else if (type == DO_POPULATION)
		{
			// The population before the increase is kept so that IsChestLevelUp can compare it
			// against the new value.
			int x = MainGame.player.population;
			MainGame.player.population = MainGame.player.population + _count;
			txt = GJL.L("RES_POPULATION");
			Sound.Play(Sound.SND_COLLECT_DROP_POPULAT);
			MainGame.player.OnPopulationChange();
			MainGame.player.IsChestLevelUp(x);
		}
		else if (type == DO_XP)
		{
			MainGame.player.AddRes(new GameRes(0, 0, 0, 0, 0, 0, _count), false);
			total_drops.xp -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_XP");
			Sound.Play(Sound.SND_COLLECT_DROP_XP);
		}
		else if (type == DO_FOOD)
		{
			MainGame.player.AddRes(new GameRes(0, 0, _count, 0, 0, 0), false);
			total_drops.food -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_FOOD");
			Sound.Play(Sound.SND_COLLECT_DROP_FOOD);
		}
		else if (type == DO_WOOD)
		{
			MainGame.player.AddRes(new GameRes(0, _count, 0, 0, 0, 0, 0), false);
			total_drops.wood -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_WOOD");
			Sound.Play(Sound.SND_COLLECT_DROP_WOOD);
		}
		else if (type == DO_AMBER)
		{
			MainGame.player.AddRes(new GameRes(0, 0, 0, _count, 0, 0), false);
			total_drops.amber -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_AMBER");
			Sound.Play(Sound.SND_COLLECT_DROP_AMBER);
		}
		else if (type == DO_ORE)
		{
			MainGame.player.AddRes(new GameRes(0, 0, 0, 0, _count, 0), false);
			total_drops.ore -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_ORE");
			Sound.Play(Sound.SND_COLLECT_DROP_ORE);
		}
		else if (type == DO_ITEM)
		{
			ItemsCount icount = new ItemsCount(_count, 1);
			// Credits the item id with its full quantity, while the ItemsCount above is used only
			// for the item's name and collectable flag.
			MainGame.player.AddRes(new GameRes(_count, _count_item));
			// show collection item bubble
			if (icount.item.is_collectable)
				new ShowCollectionBubble(icount.item);
			txt = GJL.L(icount.item.name);
			if (_count_item > 1)
				txt = "+" + _count_item + " " + txt;
			Sound.Play(Sound.SND_COLLECT_DROP_ITEM);
		}
		else if (type == DO_CRI)
		{
			MainGame.player.AddRes(new GameRes(0, 0, 0, 0, 0, _count), false);
			total_drops.cri -= _count;
			txt = "+ " + _count + " " + GJL.L("RES_CRI");
			Sound.Play(Sound.SND_COLLECT_DROP_XP);
		}

		// The popup appears at the sprite's current position, with empty text for types that no
		// branch handles.
		var pt = spr.transform.position;
		new PopupText(txt, pt.x, pt.y);
		MainGame.player.SetDirty();
	}
}
