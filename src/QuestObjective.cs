/*
 * Describes one quest goal as a numeric action type, with target ids, optional sub ids and a
 * required count, and decides whether a reported progress value meets it. CheckObjective compares
 * count against GetCurrentProgress. For event-style types that is the reported number as given;
 * for state-style types it is live player state such as resources, buildings, map objects or
 * achievements. CheckMe sends state-style types back into the player's quest checker, and
 * ActRule_1 spends the resources a met goal asks for. IsObjectTarget matches a map object against
 * the target and sub ids, and QuestObjectiveHint holds the data for one hint attached to an
 * objective.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QuestObjective
{	
	/// <summary>
	/// Progress value meaning the goal was paid off directly; CheckObjective accepts it before any
	/// rule or count test.
	/// </summary>
	public static int IS_DONATED = -99;
	// types - any item/craft/food in storage - jams, or flowers, or any else
	public static int ACT_COLLECT_ITEM = 1;
	
	/// <summary>
	/// The action ids are compared with == in GetCurrentProgress, CheckMe and ActRule_1, so each
	/// value must stay unique; an id that no branch of GetCurrentProgress lists makes it log an
	/// error and return -1.
	/// </summary>
	public static int ACT_HAVE_ITEM = 2;
	
	public static int ACT_HARVEST = 3;
	public static int ACT_COLLECT_BUSINESS = 4;
	public static int ACT_COLLECT_HOUSE_RENT = 5;
	public static int ACT_PLACE_BUILDING = 6;
	public static int ACT_HAVE_POPULATION = 7;
	public static int ACT_HAVE_COINS = 8;
	public static int ACT_BUY_EXPANSION = 9;
	public static int ACT_FINISH_BUILD = 10;
	public static int ACT_PLANT = 11; // - any actino flowerdesk - plant or watter
	public static int ACT_HAVE_BUILDING = 12;
	public static int ACT_REMOVE_JUNK = 13;
	public static int ACT_SUPPLY_BUSINESS = 14;
	public static int ACT_COLLECT_COMMUNITY = 15;
	public static int ACT_MOVE = 16;// move out of building
	public static int ACT_PLACE_DECOR = 17; // place decor
	public static int ACT_UNCHARM = 18;
	public static int ACT_HAVE_FOOD = 19;
	public static int ACT_HAVE_WOOD = 20;
	public static int ACT_HAVE_ORE = 21;
	public static int ACT_HAVE_AMBER = 22;
	public static int ACT_COMPLETE_MINI_EVENT = 23;
	public static int ACT_USE_ITEM = 24; // use item from inventory. - not preparet storage items or craft. - like House on wheels
	public static int ACT_TEND_CO = 25;	
	public static int ACT_SPEND_COINS = 26;	
	public static int ACT_SPEND_CRI = 27;	
	public static int ACT_SPEND_ORE = 28;	
	public static int ACT_SPEND_WOOD = 29;
	public static int ACT_SPEND_FOOD = 30;
	public static int ACT_SPEND_AMBER = 31;
	public static int ACT_SPEND_ITEM = 32;
	public static int ACT_UPGRADE_OBJ = 33;
	public static int ACT_COLLECT_TAX= 34;
	public static int ACT_FAST_BUILD= 35;
	public static int ACT_FAST_ACTION= 36;
	public static int ACT_CRAFT_START = 37;
	
	public static int ACT_CRAFT_DONE = 38;
	public static int ACT_HAVE_CASTLE_LVL = 39;
	public static int ACT_HAVE_CHEST_LVL = 40;
	public static int ACT_FINISH_BUILD_POPH = 41;
	
	public static int ACT_FINISH_QUEST = 42;
	public static int ACT_PURCHASE = 43;
	
	public static int ACT_BUILD_N_BUILDING = 44;
	
	public static int ACT_COLLECT_FOOD = 45;
	public static int ACT_COLLECT_WOOD = 46;
	public static int ACT_COLLECT_ORE = 47;
	public static int ACT_COLLECT_AMBER = 48;
	public static int ACT_COLLECT_COINS = 49;
	
	public static int ACT_RATE_US = 50;
	public static int ACT_HAVE_STORAGE = 51;
	public static int ACT_HAVE_UPGRADE = 52;
	public static int ACT_INVREF_USE = 53;
	public static int ACT_FACEBOOK_LOGIN = 54;
	public static int ACT_GET_SPONSORPAY_CRY = 55;
	public static int ACT_FACEBOOK_GROUP = 56;
	
	public static int ACT_ROTATE = 57;
	
	public static int ACT_POST_FB = 58;
	
	public static int ACT_OO_CRI = 59;
	public static int ACT_OO_PROD = 60;
	public static int ACT_PLACE_DUMMY = 61;
	public static int ACT_FINISH_ANY_COLLECTION = 62;
	public static int ACT_FINISH_COLLECTION = 63;
	public static int ACT_HAVE_CRI = 64;
	public static int ACT_COLLECT_CRI = 65;
	
	public static int ACT_SPIN= 66;
	public static int ACT_CROWN = 67;
	
	public static int ACT_MARKET_ORDER = 68;
	
	public static int ACT_MARKET_ORDER_DEF = 69;
	public static int ACT_MARKET_ORDER_GARANT= 70;
	
	public static int ACT_GO_URL= 71;
	
	public static int ACT_GET_ACHIVE = 72;
	public static int ACT_TAKEPART_LEADER = 73;
	public static int ACT_MAKEORDER_LEADER = 74;
	public static int ACT_TAKEPLACE_LEADER = 75;
	public static int ACT_FINISH_QUEST_REP = 76;
	public static int ACT_FB_FRIENS_INV = 77;
	public static int ACT_TAP_JUNK = 78;
	
	public static int ACT_LOGIN_INSTAGRAM = 79;
	
	
	public static int ACT_FOLOW_INSTAGRAM = 80;
	
	
	public static int ACT_HAVE_BUILDINGTYPE = 81;
	
	public static int ACT_HAVE_INTERNET = 82;
	
	public static int ACT_OBJECT_IN_PHASE= 83;
	public static int ACT_OBJECT_TYPE_IN_PHASE= 84;

	public static int ACT_BANK_CLOSE= 85;
	public static int ACT_FIRST_BANK_CLOSE= 86;
	
	public static int ACT_SEE_VIDEOOFFER= 87;
	
	public static int ACT_GO_INSTAGRAM= 88;
	
	public static int ACT_GET_INCOME= 89;
	public static int ACT_GET_INCOME_2= 90;
	
	public static int ACT_MARKET_SALE = 91;
	
	public static int SR_SPEND_OBJ_RES = 1; // будем для обтектов брать количество ресурсов	
	
	
	// integer parameters itemID/craftID/foodID
	public int type;
	
	/// <summary>
	/// Meaning depends on type: item ids are summed for ACT_HAVE_ITEM and building ids are tested
	/// for ACT_HAVE_BUILDING, while ACT_HAVE_STORAGE reads only the first entry and
	/// ACT_HAVE_UPGRADE the first two.
	/// </summary>
	public List<int> target_id;
	// for special objects
	public List<int> sub_target_id;
	// count of all
	public int count;
	
	// it means translation Term with parameter {0}, for work we need fill it and give for localize result 
	[System.NonSerialized]
	public string text;
	
	// simple icon - for checkin
	public string icon_tid;
	
	// для случая - сдать на сумму... ну или если не хватает можно игроку показать, что именно неогходимо купить и сколько стоить.
	public GameRes price;
	
	/// <summary>
	/// Hints for this goal; the constructor starts the list empty.
	/// </summary>
	public List<QuestObjectiveHint> hints;

	/// <summary>
	/// Value SR_SPEND_OBJ_RES (1) stops CheckObjective from ever reporting completion; value 2 is
	/// passed as the last flag to GetObjectsOnMap for the two phase types.
	/// </summary>
	public int special_rule;	
	public GameRes obj_reward;
	public string url;	
	
	
	/// <summary>
	/// Shortcut for goals without sub ids; passing null leaves sub_target_id empty.
	/// </summary>
	public QuestObjective(int _type, List<int> _target_id, int _count) : this(_type, _target_id, null, _count)
	{		
	}

	/// <summary>
	/// Copies both lists element by element, so later changes to the caller's lists don't reach
	/// this objective. _target_id must not be null, and a non-null _sub_target_id needs at least as
	/// many entries as _target_id because it is read at the same index; extra sub ids are dropped.
	/// </summary>
	public QuestObjective(int _type, List<int> _target_id, List<int> _sub_target_id, int _count)
	{		
		target_id = new List<int>();
		sub_target_id = new List<int>();
		hints = new List<QuestObjectiveHint>();
		
		type = _type;
		
		for (int i =0; i< _target_id.Count; i++)
		{
			target_id.Add(_target_id[i]);
			if (_sub_target_id != null)
				sub_target_id.Add(_sub_target_id[i]);
		}
		count = _count;
	}
	
	/// <summary>
	/// Donation wins first, then the spend rule blocks completion, otherwise the goal is met once
	/// progress reaches count; e.g. count 10 with progress 10 gives true and with progress 9 gives
	/// false.
	/// </summary>
	public virtual bool CheckObjective(int progress)
	{
		if (progress == IS_DONATED)
			return true;
		
		if (special_rule == SR_SPEND_OBJ_RES )// траждаем все дальше до исчерпания.
			return false;
		return count <= GetCurrentProgress(progress);
	}
	
	/// <summary>
	/// Returns the value CheckObjective compares to count. Event-style types return the reported
	/// progress unchanged, and the other types read the player or the map instead. Returns 0 when a
	/// required target list is empty or mismatched.
	/// </summary>
	public virtual int GetCurrentProgress(int progress)
	{
		int a = -1;
		// здесь не счетится - progress ибо иногда приходит ID объекта а не прогресс
		// например когда idплейсилочего или полей.
		if (type == ACT_COLLECT_ITEM
			|| type == ACT_COLLECT_BUSINESS
			|| type == ACT_COLLECT_HOUSE_RENT
			|| type == ACT_PLACE_BUILDING
			|| type == ACT_FINISH_BUILD
			|| type == ACT_REMOVE_JUNK
			|| type == ACT_SUPPLY_BUSINESS
			|| type == ACT_UNCHARM
			|| type == ACT_TEND_CO
			|| type == ACT_USE_ITEM
			|| type == ACT_COMPLETE_MINI_EVENT
			|| type == ACT_SPEND_COINS
			|| type == ACT_SPEND_CRI
			|| type == ACT_SPEND_ORE
			|| type == ACT_SPEND_WOOD
			|| type == ACT_SPEND_FOOD
			|| type == ACT_SPEND_AMBER
			|| type == ACT_SPEND_ITEM
			|| type == ACT_UPGRADE_OBJ
			|| type == ACT_COLLECT_TAX
			|| type == ACT_FAST_BUILD
			|| type == ACT_FAST_ACTION
			|| type == ACT_CRAFT_START
			|| type == ACT_CRAFT_DONE
			|| type == ACT_FINISH_BUILD_POPH
			|| type == ACT_FINISH_QUEST
			|| type == ACT_PURCHASE
			|| type == ACT_PLACE_DECOR
			|| type == ACT_BUY_EXPANSION
			|| type == ACT_MOVE
			|| type == ACT_PLANT
			|| type == ACT_HARVEST
			|| type == ACT_COLLECT_FOOD
			|| type == ACT_COLLECT_WOOD
			|| type == ACT_COLLECT_ORE
			|| type == ACT_COLLECT_AMBER
			|| type == ACT_COLLECT_COINS
			|| type == ACT_RATE_US
			|| type == ACT_INVREF_USE
			|| type == ACT_FACEBOOK_GROUP
			|| type == ACT_GET_SPONSORPAY_CRY
			|| type == ACT_ROTATE
			|| type == ACT_POST_FB
			|| type == ACT_PLACE_DUMMY
			|| type == ACT_FINISH_ANY_COLLECTION
			|| type == ACT_FINISH_COLLECTION
			|| type == ACT_COLLECT_CRI
			|| type == ACT_SPIN
			|| type == ACT_CROWN
			|| type == ACT_MARKET_ORDER
			|| type == ACT_MARKET_ORDER_DEF
			|| type == ACT_MARKET_ORDER_GARANT
			|| type == ACT_GO_URL
			|| type == ACT_GO_INSTAGRAM
			|| type == ACT_TAKEPART_LEADER
			|| type == ACT_MAKEORDER_LEADER										
			|| type == ACT_TAKEPLACE_LEADER
			|| type == ACT_FINISH_QUEST_REP
			|| type == ACT_FB_FRIENS_INV
			|| type == ACT_TAP_JUNK
			|| type == ACT_FOLOW_INSTAGRAM
			|| type == ACT_BANK_CLOSE
			||type == ACT_FIRST_BANK_CLOSE 
			|| type == ACT_SEE_VIDEOOFFER
			|| type == ACT_GET_INCOME
			|| type == ACT_GET_INCOME_2
			|| type == ACT_MARKET_SALE
			)
			
			a = progress;
		
		else if (type == ACT_HAVE_POPULATION)
			a = MainGame.player.population;
		else if (type == ACT_HAVE_COINS)
			a = MainGame.player.coins;
		else if (type == ACT_HAVE_CRI)
			a = MainGame.player.cri;
		else if (type == ACT_HAVE_AMBER)
			a = MainGame.player.amber;
		else if (type == ACT_HAVE_FOOD)
			a = MainGame.player.food;
		else if (type == ACT_HAVE_ORE)
			a = MainGame.player.ore;
		else if (type == ACT_HAVE_WOOD)
			a = MainGame.player.wood;
		else if (type == ACT_LOGIN_INSTAGRAM)
		{
			a = (GJInstagram.instagram_token != string.Empty)?1:0;			
		}
		
		else if (type == ACT_HAVE_CASTLE_LVL)
			a = MainGame.player.cur_castle_lvl;
		else if (type == ACT_HAVE_CHEST_LVL)
			a = MainGame.player.cur_chest_lvl;
		else if (type == ACT_HAVE_ITEM)
		{
			if (target_id.Count == 0)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = "+type+", text: " + text);
				return 0;
			}
			// Sums held counts over all target ids, so holding 3 of one and 4 of another gives 7
			// toward count; a starts at -1 and is reset to 0 on the first pass.
			for (int i=0; i<target_id.Count;i++)
			{
				int cc = MainGame.player.resources.GetItemsCount(target_id[i]);
				if (a == -1)
					a = 0;
				a += cc;
			}		
		}
		else if (type == ACT_BUILD_N_BUILDING)		
			a = MainGame.player.GetBuildingVariantCount();		
		else if (type == ACT_HAVE_INTERNET)
		{	
			// Either connectivity flag is enough to report 1.
			a = (GJPing.internet_available || RefFactory.internet_connevtion_ok)?1:0;
		}
		
		else if (type == ACT_GET_ACHIVE)
		{	
			// Each pass overwrites a, so with several targets only the last achievement's stars
			// are returned.
			for (int i=0; i<target_id.Count;i++)
			{	
				Quest q = ((PlayerQuests)(MainGame.player.achievments)).GetQuest(target_id[i]);
				
				int stars = q.GetAchStars();
				if (stars == -1 || stars == 0)// никогда не получал, или не разу не выполнил и предыдущий ачив.
					a = 0;
				else if (stars == 4)	// молчат скрипты, передаем - в хинтах проверяем готовность вручную
					a = 1;
				else a = stars;	// 1,2,3 как звезды
			}		
		}
		else if (type == ACT_HAVE_BUILDING)
		{
			// Reports 1 if any target building exists, because the loop stops updating a once it
			// is 1. The empty check comes first because the loop would otherwise leave a at -1.
			if (target_id.Count == 0)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = "+type+", text: " + text);
				return 0;
			}
			// считаем всегда,т.к. может быть то которое указано у нас в таргете отсутствовать.
			for (int i=0; i<target_id.Count;i++)
				if (a != 1)
					a = MainGame.player.HasBuilding(target_id[i])?1:0;
		}
		else if (type == ACT_HAVE_BUILDINGTYPE)
		{
			// Counts how many of the listed buildings exist, one per target; targets {A,B,C} with
			// A and C built give 2.
			if (target_id.Count == 0)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = "+type+", text: " + text);
				return 0;
			}
			a= 0;
			
			for (int i=0; i<target_id.Count;i++)
				a = a + (MainGame.player.HasBuilding(target_id[i])?1:0);
		}
		else if  (type == ACT_HAVE_STORAGE)
		{
			if (target_id.Count == 0)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = "+type+", text: " + text);
				return 0;
			}
			// Storage levels are compared one higher than cur_storage_lvl: with cur_storage_lvl 2,
			// a target of 3 gives 1 and a target of 4 gives 0.
			a = ((MainGame.player.cur_storage_lvl + 1) < target_id[0] )?0:1;
		}
		else if (type == ACT_HAVE_UPGRADE)
		{
			if (target_id.Count < 2) // upgradeID to find different levels. CheckQuest called first by upgradeID and MUST be return TRUE For waiting while user upgrade or build it
			{
				a = 0;
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress target_id is wrong! type = "+type+", text: " + text);
			}
			else
				a = MainGame.player.GetCurrentMap().GetObjectCountOnMap(target_id[0], target_id[1]);
		}
		else if  (type == ACT_OBJECT_IN_PHASE)
		{
			// Both phase types need one sub id per target, read at the same index.
			// ACT_OBJECT_IN_PHASE counts every matching object, so two matches for one target give
			// 2.
			if (sub_target_id.Count!= target_id.Count)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress  ACT_OBJECT_IN_PHASE  no sub_id!!!");
				return 0;
			}
			a = 0;
			for (int i=0; i<target_id.Count;i++)
				a = a + (MainGame.player.GetCurrentMap().GetObjectsOnMap(target_id[i],0, sub_target_id[i], special_rule==2).Count);
		}
		else if  (type == ACT_OBJECT_TYPE_IN_PHASE)
		{
			// Counts targets that have at least one matching object, so two matches for one target
			// give 1.
			if (sub_target_id.Count!= target_id.Count)
			{
				UnityEngine.Debug.LogError("QuestObjective.GetCurrentProgress  ACT_OBJECT_IN_PHASE  no sub_id!!!");
				return 0;
			}
			a = 0;
			for (int i=0; i<target_id.Count;i++)
				a = a + ((MainGame.player.GetCurrentMap().GetObjectsOnMap(target_id[i],0, sub_target_id[i], special_rule==2).Count>0)?1:0);
			
		}
		else if (type == ACT_FACEBOOK_LOGIN)
		{	
			// Reads the stored Facebook flag with 0 as default, so a player who never connected
			// reports 0.
			Unistorage s = MainGame.player.unistorage;
			a = s.GetIntValueOrDefault("fb_have_conected" , 0);
		}
		else
			UnityEngine.Debug.LogError("GetCurrentProgress, type not found = "+type);
		
		// a stays -1 for an unknown type and for ACT_GET_ACHIVE with no targets.
		return a;
	}
	
	/// <summary>
	/// Re-checks goals that depend on current state rather than on a reported event by sending the
	/// type to the player's quest checker. Pure-state types pass -1, and id-based types pass the
	/// first target id, or -1 when there is none. ACT_FINISH_QUEST is sent only when target_id[0]
	/// is already in quest_done, which needs a non-empty target list. Other types are left alone.
	/// </summary>
	public virtual void CheckMe()
	{
		if (type == ACT_HAVE_POPULATION
			|| type == ACT_HAVE_COINS
			|| type == ACT_HAVE_CRI
			|| type == ACT_HAVE_AMBER
			|| type == ACT_HAVE_FOOD
			|| type == ACT_HAVE_ORE
			|| type == ACT_HAVE_WOOD
			|| type == ACT_HAVE_CASTLE_LVL
			|| type == ACT_HAVE_CHEST_LVL
			|| type == ACT_HAVE_STORAGE
			|| type == ACT_FACEBOOK_LOGIN
			|| type == ACT_HAVE_INTERNET
			|| type == ACT_OBJECT_IN_PHASE
			|| type == ACT_OBJECT_TYPE_IN_PHASE
			)
			MainGame.player.quests.CheckQuestObjective(type, -1);
		else if (type == ACT_HAVE_ITEM
			|| type == ACT_BUILD_N_BUILDING
			
			|| type == ACT_HAVE_BUILDINGTYPE
			|| type == ACT_HAVE_BUILDING
			|| type == ACT_HAVE_UPGRADE
			|| type == ACT_GET_ACHIVE
			)
			MainGame.player.quests.CheckQuestObjective(type, (target_id.Count > 0) ? target_id[0] : -1);
		else if (type == ACT_FINISH_QUEST)
		{
			// нужно проверить есть ли вообще выполненый нами квест.
			if (MainGame.player.quests.quest_done.Contains( target_id[0])) // игрок выполнил этот
				MainGame.player.quests.CheckQuestObjective(type, target_id[0]); // проверим			
		}
		
	}	
	
	/// <summary>
	/// Empty hook taking the reported progress; the base class does nothing with it and subclasses
	/// may override it.
	/// </summary>
	public virtual void ActSpecialRules(int progress)
	{
		
	}

	/// <summary>
	/// Spends what a met goal asks for and passes on_done to SpendRes. ACT_COLLECT_ITEM spends
	/// count of the first target only, and the plain resource types spend count of that resource.
	/// Other types spend nothing and do not call on_done here.
	/// </summary>
	public virtual void ActRule_1(Boo.Lang.ICallable on_done)
	{
		if (type == ACT_COLLECT_ITEM)
			MainGame.player.SpendRes(null, new GameRes(target_id[0], count), on_done); 
		else if (type == ACT_HAVE_ITEM)
		{
			// here we must use all available items on state
			// when all used - syncs in db and then spend remain resource.
			int rc = count;
			// Splits count over the targets in order, taking as much as is held of each until
			// count is used up. E.g. count 5 with 3 of A and 4 of B gives A 3 and B 2; any later
			// targets get 0.
			List<int> target_id_equ = new List<int>();
			for (int i=0; i<target_id.Count;i++)
			{
				int cc = MainGame.player.resources.GetItemsCount(target_id[i]);

				int diff = rc - cc;
				if (diff < 0)
				{
					// more res - save & leave
					if (rc == 0)
						target_id_equ.Add(0);
					else
					{
						target_id_equ.Add(cc + diff);
						rc = 0;
					}
				}
				else
				{
					target_id_equ.Add(cc);
					rc = diff;
				}
			}
			// if items not ended 
			if (rc > 0)
				target_id_equ[0] = target_id_equ[0] + rc;
			
			// Any shortfall left after all targets is charged to the first one: count 10 with 3 of
			// A and 4 of B spends A 6 and B 4.
			GameRes gGameDirector = new GameRes();
			for (int i=0; i<target_id.Count;i++)
			{
				gGameDirector.AddItem(target_id[i], target_id_equ[i]);
			}
			MainGame.player.SpendRes(null, gGameDirector, on_done); // тут же - кассу всю не проблема потратить =)
		}
		else if (type == ACT_HAVE_WOOD)
			MainGame.player.SpendRes(null, new GameRes(0, count, 0, 0, 0, 0), on_done); 
		else if (type == ACT_HAVE_ORE)
			MainGame.player.SpendRes(null, new GameRes(0, 0, 0, 0, count, 0), on_done); 
		else if (type == ACT_HAVE_FOOD)
			MainGame.player.SpendRes(null, new GameRes(0, 0, count, 0, 0, 0), on_done); 
		else if (type == ACT_HAVE_AMBER)
			MainGame.player.SpendRes(null, new GameRes(0, 0, 0, count, 0, 0), on_done); 
		else if (type == ACT_HAVE_COINS)
			MainGame.player.SpendRes(null, new GameRes(count, 0, 0, 0, 0, 0), on_done); 
		else if (type == ACT_HAVE_CRI)
			MainGame.player.SpendRes(null, new GameRes(0,0,0,0,0, count), on_done); 
		else
		{
			// do nothing no delete resource in requirement
		}
	}
	
	/// <summary>
	/// Compares type, count and target ids in order. Sub ids, rule, price and hints are not
	/// compared, and target lists {1,2} and {2,1} count as different.
	/// </summary>
	public virtual bool IsEqual(QuestObjective q_o)
	{
		if (q_o.type != type || q_o.count != count)
			return false;
		if (target_id.Count != q_o.target_id.Count)
			return false;
		for (int i=0; i<target_id.Count;i++)
			if (target_id[i] !=q_o.target_id[i])
				return false;
		return true;
	}
	
	/// <summary>
	/// True when id is among the targets and the sub id fits: the objective has no sub ids, or the
	/// caller passes -1, or the sub id at the same index equals sub_id or is -1. E.g. with targets
	/// {7,8} and subs {2,-1}, (7,2) and (8,5) match but (7,3) does not.
	/// </summary>
	public virtual bool IsObjectTarget(int id, int sub_id)
	{
		for(int i=0; i< target_id.Count; i++)
		{
			
			if (target_id[i] == id) 	// finds in objectives id construction
				if ( (sub_target_id.Count == 0) || (sub_id == -1) ||	// for questObj with no subid, specified object with no SubID - ok then, otherwise we must compare all sub
					 (sub_target_id.Count > i &&	(sub_target_id[i] == sub_id || sub_target_id[i] == -1))	)
				return true;
		}
		
		return false;
	}		
}

/// <summary>
/// Plain data for one hint on a quest objective; hint_type takes the HINT_TYPE_ values declared
/// below.
/// </summary>
[System.Serializable]
public class QuestObjectiveHint
{
	public static int HINT_TYPE_NONE = -1;
	public static int HINT_TYPE_CO = 1;
	public static int HINT_TYPE_ITEM = 2;
	public static int HINT_TYPE_OFFER = 3;
	public static int HINT_TYPE_URL = 4;
	public static int HINT_TYPE_ACHIEVEMENT = 5;
	public static int HINT_TYPE_RUN_SCRIPT = 6;
	
	public static int HINT_TYPE_CO_MAPONLY	= 7;
	
	public static int HINT_TYPE_CO_SHOP = 8;
	public static int HINT_TYPE_CO_MINIEVENT = 9;
	
	public int hint_on_co;// если тип подсказки CO - то здесь его тип. для ASObject временно.
	
	public int hint_id;// кроме ссылок здесь tid-обьекта на карте
	public string hint_tid;
	public string hint_sub_tid;
	public int hint_type; 
	
	/// <summary>
	/// Both type fields start at HINT_TYPE_NONE (-1), so a hint with nothing set counts as none
	/// rather than 0.
	/// </summary>
	public QuestObjectiveHint()
	{
		hint_on_co = HINT_TYPE_NONE;
		hint_type = HINT_TYPE_NONE;
	}
	
}
