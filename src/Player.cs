using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The player: resources, level, castle/storage/chest levels, town map, quests, achievements,
/// triggers and counters, and their save. The save is one text kept in PlayerPrefs "player_data":
/// the fields below joined by ';' (field 11 is the player id, which the preloader shows before the
/// rest is read). Each field is the text form of its part (PlayerMap.ToGJCode,
/// PlayerQuests.ToGJCode, GameTriggerSystem.ToGJCode, ...); the preset quests, whose own form uses
/// ';', come last and take the rest of the text.
/// </summary>
[Serializable]
public class Player
{
	[NonSerialized] public static bool player_save_disabled;
	[NonSerialized] public static GJIsoMap start_map;
	[NonSerialized] public static string SAVE_KEY = "player_data";
	[NonSerialized] private static string SAVE_VERSION = "gj1";
	[NonSerialized] private static int F_NB_QUESTS = 29;

	public GameRes resources = new GameRes();
	public int xp;
	public int cur_level = 1;
	public int cur_castle_lvl;
	public int cur_storage_lvl;
	public int cur_chest_lvl;
	public int population;
	public bool tutorial_active = true;
	public int session_count;
	public int first_play_time = -1;
	public int tax_start_time = -1;
	public string unique_id = string.Empty;
	public string ref_code = string.Empty;
	public string ref_password = string.Empty;
	public bool ref_reg;
	public List<PlayerMap> maps = new List<PlayerMap>();
	public int cur_map;
	public PlayerQuests quests = new PlayerQuests();
	public PlayerAch achievments = new PlayerAch();
	public GameTriggerSystem triggers = new GameTriggerSystem();
	public Unistorage unistorage = new Unistorage();
	public FriendBuyRequest friend_buy_request = new FriendBuyRequest();
	public ItemTimes items_time = new ItemTimes();
	public PlayerCounters counters = new PlayerCounters();
	public Leaderboards leaderbords = new Leaderboards();
	public AchievementsProgress achievment_progress = new AchievementsProgress();
	public NoBalanceQuests nb_quests = new NoBalanceQuests();
	public List<string> offers_bougt_list = new List<string>();
	public List<string> using_friends = new List<string>();
	public int fortune_wheel_in_row;
	public int fortune_wheel_variant;
	public int days_in_row;
	public int weeks_in_row;
	public int last_day_bonus_time = -1;
	public int bank_tutorial;
	public int bank_first_exit;
	public float last_build_version;

	[NonSerialized] public bool is_new;
	[NonSerialized] public PlayerIncome incomes = new PlayerIncome();
	[NonSerialized] public List<COProduct> fasted_co = new List<COProduct>();
	[NonSerialized] private bool dirty = true;

	public Player()
	{
	}

	//----------------------------------------------------------------------------------------------
	// Creation and save
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// A new player: the start resources, the start map (GJ_Iso_Maps/map1) with its objects, the
	/// tutorial on.
	/// </summary>
	public virtual void CreatePlayer()
	{
		is_new = true;
		unique_id = GenerateUniqueID();
		resources = MainGame.game_data.start_res != null ? MainGame.game_data.start_res.Clone() : new GameRes();
		xp = resources.xp;
		resources.xp = 0;
		tutorial_active = !MainGame.game_data.editor_ignore_tutorial;
		first_play_time = GJCommon.current_timestamp;
		tax_start_time = GJCommon.current_timestamp;
		last_day_bonus_time = -1;
		cur_level = MainGame.game_data.GetLevelFromXP(xp);
		if (start_map == null)
			start_map = GJCommons.LoadResource<GJIsoMap>("GJ_Iso_Maps/map1");
		GJIsoEngineBase.InitSpritePacks(start_map.pack_names);
		PlayerMap map = new PlayerMap();
		maps.Clear();
		maps.Add(map);
		cur_map = 0;
		map.CreateFromIsoMap(start_map);
		SetDirty();
	}

	/// <summary>
	/// A player id: the device id with the start time, so two installs never share one.
	/// </summary>
	public virtual string GenerateUniqueID()
	{
		unique_id = GJCommon.GetDeviceUniqueID() + "-" + GJCommon.GetNowTimestamp().ToString("x");
		SetDirty();
		return unique_id;
	}

	/// <summary>
	/// The short form of a player id shown to the player: 8 characters from a hash of it.
	/// </summary>
	public static string ConvertToShortID(string id)
	{
		if (string.IsNullOrEmpty(id))
			return string.Empty;
		uint h = 2166136261;
		foreach (char c in id)
			h = (h ^ c) * 16777619;
		return h.ToString("X8");
	}

	public virtual PlayerMap GetCurrentMap()
	{
		return maps.Count > cur_map ? maps[cur_map] : null;
	}

	/// <summary>
	/// Something saved has changed: the next save writes the map lists anew.
	/// </summary>
	public virtual void SetDirty()
	{
		dirty = true;
		PlayerMap map = GetCurrentMap();
		if (map == null)
			return;
		map.cos_house.SetDirty();
		map.cos_pophouse.SetDirty();
		map.cos_product.SetDirty();
		map.cos_farm.SetDirty();
		map.cos_decor.SetDirty();
		map.cos_junk.SetDirty();
		map.cos_untyped.SetDirty();
		map.cos_block.SetDirty();
		map.cos_road.SetDirty();
		map.cos_dummy.SetDirty();
		map.cos_market.SetDirty();
	}

	/// <summary>
	/// The whole save text.
	/// </summary>
	public virtual string Encode()
	{
		StringBuilder sb = new StringBuilder();
		SetDirty();
		sb.Append(SAVE_VERSION); sb.Append(';');                                   // 0
		resources.ToGJCode(sb, 0); sb.Append(';');                                 // 1
		sb.Append(xp); sb.Append(';');                                             // 2
		sb.Append(cur_castle_lvl); sb.Append(';');                                 // 3
		sb.Append(cur_storage_lvl); sb.Append(';');                                // 4
		sb.Append(cur_chest_lvl); sb.Append(';');                                  // 5
		sb.Append(population); sb.Append(';');                                     // 6
		sb.Append(tutorial_active ? '1' : '0'); sb.Append(';');                    // 7
		sb.Append(session_count); sb.Append(';');                                  // 8
		sb.Append(first_play_time); sb.Append(';');                                // 9
		sb.Append(tax_start_time); sb.Append(';');                                 // 10
		sb.Append(unique_id); sb.Append(';');                                      // 11
		sb.Append(ref_code); sb.Append(';');                                       // 12
		sb.Append(ref_password); sb.Append(';');                                   // 13
		sb.Append(ref_reg ? '1' : '0'); sb.Append(';');                            // 14
		GetCurrentMap().ToGJCode(sb); sb.Append(';');                              // 15
		quests.ToGJCode(sb); sb.Append(';');                                       // 16
		achievments.ToGJCode(sb); sb.Append(';');                                  // 17
		triggers.ToGJCode(sb); sb.Append(';');                                     // 18
		unistorage.ToGJCode(sb); sb.Append(';');                                   // 19
		sb.Append(items_time.ToGJCode()); sb.Append(';');                          // 20
		counters.ToGJCode(sb); sb.Append(';');                                     // 21
		sb.Append(leaderbords.ToGJCode()); sb.Append(';');                         // 22
		achievment_progress.ToGJCode(sb); sb.Append(';');                          // 23
		sb.Append(string.Join(",", offers_bougt_list.ToArray())); sb.Append(';');  // 24
		sb.Append(string.Join(",", using_friends.ToArray())); sb.Append(';');      // 25
		sb.Append(fortune_wheel_in_row); sb.Append(',');                           // 26
		sb.Append(fortune_wheel_variant); sb.Append(',');
		sb.Append(days_in_row); sb.Append(',');
		sb.Append(weeks_in_row); sb.Append(',');
		sb.Append(last_day_bonus_time); sb.Append(',');
		sb.Append(bank_tutorial); sb.Append(',');
		sb.Append(bank_first_exit); sb.Append(',');
		sb.Append(DepCrystal.ListToGJCode()); sb.Append(',');
		sb.Append(friend_buy_request.ToGJCode()); sb.Append(',');
		sb.Append(SavedPreset.ListToGJCode()); sb.Append(';');
		sb.Append(last_build_version.ToString(System.Globalization.CultureInfo.InvariantCulture)); sb.Append(';'); // 27
		sb.Append(cur_level); sb.Append(';');                                      // 28
		nb_quests.ToGJCode(sb);                                                    // 29: the rest
		return sb.ToString();
	}

	/// <summary>
	/// Reads a save text; null when it does not parse.
	/// </summary>
	public static Player Decode(string s)
	{
		try
		{
			string[] f = s.Split(';');
			if (f.Length < F_NB_QUESTS + 1 || f[0] != SAVE_VERSION)
			{
				Debug.LogError("Player.Decode: wrong save, fields: " + f.Length);
				return null;
			}
			Player p = new Player();
			p.resources = new GameRes();
			if (!p.resources.FromGJCode(f[1], 0))
				return null;
			p.xp = int.Parse(f[2]);
			p.cur_castle_lvl = int.Parse(f[3]);
			p.cur_storage_lvl = int.Parse(f[4]);
			p.cur_chest_lvl = int.Parse(f[5]);
			p.population = int.Parse(f[6]);
			p.tutorial_active = f[7] == "1";
			p.session_count = int.Parse(f[8]);
			p.first_play_time = int.Parse(f[9]);
			p.tax_start_time = int.Parse(f[10]);
			p.unique_id = f[11];
			p.ref_code = f[12];
			p.ref_password = f[13];
			p.ref_reg = f[14] == "1";
			p.maps.Clear();
			if (!PlayerMap.FromGJCode(f[15], p.maps))
			{
				Debug.LogError("Player.Decode: map does not parse");
				return null;
			}
			if (!p.quests.FromGJCode(f[16]))
				return null;
			if (!p.achievments.FromGJCode(f[17]))
				return null;
			if (!p.triggers.FromGJCode(f[18]))
				return null;
			p.unistorage.FromGJCode(f[19]);
			p.items_time.FromGJCode(f[20]);
			p.counters.FromGJCode(f[21]);
			p.leaderbords.FromGJCode(f[22], p);
			p.achievment_progress.FromGJCode(f[23]);
			p.offers_bougt_list = SplitList(f[24]);
			p.using_friends = SplitList(f[25]);
			string[] m = f[26].Split(',');
			p.fortune_wheel_in_row = int.Parse(m[0]);
			p.fortune_wheel_variant = int.Parse(m[1]);
			p.days_in_row = int.Parse(m[2]);
			p.weeks_in_row = int.Parse(m[3]);
			p.last_day_bonus_time = int.Parse(m[4]);
			p.bank_tutorial = int.Parse(m[5]);
			p.bank_first_exit = int.Parse(m[6]);
			DepCrystal.cri_deposit.Clear();
			if (m.Length > 7)
				DepCrystal.FromGJCodeToList(m[7]);
			if (m.Length > 8)
				p.friend_buy_request.FromGJCode(m[8]);
			SavedPreset.FromGJCodeToList(m.Length > 9 ? m[9] : "~");
			p.last_build_version = float.Parse(f[27], System.Globalization.CultureInfo.InvariantCulture);
			p.cur_level = int.Parse(f[28]);
			p.nb_quests.FromGJCode(string.Join(";", f, F_NB_QUESTS, f.Length - F_NB_QUESTS));
			return p;
		}
		catch (Exception e)
		{
			Debug.LogError("Player.Decode error: " + e);
			return null;
		}
	}

	private static List<string> SplitList(string s)
	{
		List<string> l = new List<string>();
		foreach (string x in s.Split(','))
			if (x.Length > 0)
				l.Add(x);
		return l;
	}

	/// <summary>
	/// The saved player, or null when there is none or it does not parse.
	/// </summary>
	public static Player DeserializeAndLoad(bool log)
	{
		if (!PlayerPrefs.HasKey(SAVE_KEY))
			return null;
		string s = PlayerPrefs.GetString(SAVE_KEY);
		if (string.IsNullOrEmpty(s))
			return null;
		if (log)
			Debug.Log("Loading player, " + s.Length + " chars");
		Player p = Decode(s);
		if (p != null)
			p.is_new = false;
		return p;
	}

	public virtual void SerializeAndSave(bool to_cloud)
	{
		SerializeAndSave(to_cloud, false);
	}

	/// <summary>
	/// Writes the save to PlayerPrefs (and the save file); to_cloud also sends it to the cloud
	/// stores. sync writes the prefs to disk at once.
	/// </summary>
	public virtual void SerializeAndSave(bool to_cloud, bool sync)
	{
		if (player_save_disabled)
			return;
		string data = Encode();
		PlayerPrefs.SetString(SAVE_KEY, data);
		PlayerPrefs.Save();
		if (MainGame.me != null && MainGame.me.saveManager != null)
			MainGame.me.saveManager.SaveToFile(data, sync);
		dirty = false;
		if (to_cloud)
			SaveToCloud(data, null);
	}

	/// <summary>
	/// Saves everywhere and calls done once the cloud store has it.
	/// </summary>
	public virtual void SerializeAndSave(Action done)
	{
		if (player_save_disabled)
			return;
		SerializeAndSave(false, true);
		SaveToCloud(Encode(), done);
	}

	protected virtual void SaveToCloud(string data, Action done)
	{
		CloudStorageData local = CloudStorage.GetMyLocalStorageData(data);
		RefFactory.StoragePut(local, RefFactory.AFTER_STORAGE_PUT_DO_NOTHING);
		if (PlayerPrefs.GetInt("gpgs_enabled") == 1)
			MainGame.me.saveManager.GpgsSave(local.ToJson(), delegate { if (done != null) done(); });
		else if (done != null)
			done();
	}

	/// <summary>
	/// Loads the sprite packs of the player's own map when it is not the start map.
	/// </summary>
	public virtual void LoadCustomCObjs()
	{
		PlayerMap map = GetCurrentMap();
		if (map != null && map.isomap != null && map.isomap != start_map && map.isomap.pack_names != null)
			GJIsoEngineBase.InitSpritePacks(map.isomap.pack_names);
	}

	public virtual void InitMapGrid()
	{
		GetCurrentMap().InitMap();
	}

	/// <summary>
	/// At start: on a new local day since the last one marked, the streak of days in a row goes on
	/// (or starts again after a missed day; a new week every DAY_IN_ROW days), the fortune wheel's
	/// free spins come back to the daily total, the day's videos ("shown_vo") count from 0 again,
	/// and the day's bonus is due.
	/// </summary>
	public virtual void CheckNewDay()
	{
		DateTime today = DateTime.Now.Date;
		if (last_day_bonus_time != -1)
		{
			DateTime last = DateTimeOffset.FromUnixTimeSeconds(last_day_bonus_time).LocalDateTime.Date;
			if (last == today)
				return;
			if (last == today.AddDays(-1))
				days_in_row++;
			else
			{
				days_in_row = 1;
				weeks_in_row = 0;
			}
		}
		else
			days_in_row = 1;
		if (days_in_row % DailyBonusData.DAY_IN_ROW == 1)
			weeks_in_row++;
		last_day_bonus_time = GJCommon.current_timestamp;
		unistorage.SetValue("free_spins", unistorage.GetIntValueOrDefault("total_freespins", 1) + string.Empty);
		unistorage.SetValue("shown_vo", "0");
		MainGame.show_daily_bonus = true;
		SetDirty();
	}

	//----------------------------------------------------------------------------------------------
	// Resources
	//----------------------------------------------------------------------------------------------

	public virtual int coins { get { return resources.coins; } set { resources.coins = value; } }
	public virtual int wood { get { return resources.wood; } set { resources.wood = value; } }
	public virtual int food { get { return resources.food; } set { resources.food = value; } }
	public virtual int amber { get { return resources.amber; } set { resources.amber = value; } }
	public virtual int ore { get { return resources.ore; } set { resources.ore = value; } }
	public virtual int cri { get { return resources.cri; } set { resources.cri = value; } }

	public virtual int level
	{
		get { return cur_level; }
	}

	public virtual int total_food_spent
	{
		get { return counters.total_food_spent; }
		set { counters.total_food_spent = value; }
	}

	public virtual int total_exp_bought
	{
		get { return counters.total_exp_bought; }
		set { counters.total_exp_bought = value; }
	}

	public virtual bool IsEnoughRes(GameRes need)
	{
		return resources.IsEnough(need);
	}

	public virtual void AddRes(GameRes res)
	{
		AddRes(res, false, false);
	}

	public virtual void AddRes(GameRes res, bool show_popup)
	{
		AddRes(res, show_popup, false);
	}

	/// <summary>
	/// Adds a bundle. Wood, food, amber and ore stop at the storage capacity unless over_cap;
	/// experience raises the level; timed items start their clocks. Collect objectives count what
	/// came in.
	/// </summary>
	public virtual void AddRes(GameRes res, bool show_popup, bool over_cap)
	{
		if (res == null)
			return;
		GameRes cap = GetCurStorageCapacity();
		coins += res.coins;
		cri += res.cri;
		wood = AddCapped(wood, res.wood, cap != null ? cap.wood : 0, over_cap);
		food = AddCapped(food, res.food, cap != null ? cap.food : 0, over_cap);
		amber = AddCapped(amber, res.amber, cap != null ? cap.amber : 0, over_cap);
		ore = AddCapped(ore, res.ore, cap != null ? cap.ore : 0, over_cap);
		foreach (ItemsCount ic in CollectionViews.GetArray(res.items))
		{
			resources.AddItem(ic.getItemId(), ic.count);
			GameItem it = ic.GetItem();
			if (it != null && it.life_time > 0)
				for (int i = 0; i < ic.count; i++)
					items_time.AddNewItemTime(ic.getItemId());
			if (ic.count > 0)
				quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_ITEM, ic.getItemId(), ic.count);
		}
		if (res.coins > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_COINS, -1, res.coins);
		if (res.cri > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_CRI, -1, res.cri);
		if (res.food > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_FOOD, -1, res.food);
		if (res.wood > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_WOOD, -1, res.wood);
		if (res.ore > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_ORE, -1, res.ore);
		if (res.amber > 0) quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_AMBER, -1, res.amber);
		if (res.xp != 0)
			AddXP(res.xp);
		CheckHaveObjectives();
		if (show_popup && GameGUI.scene_main != null)
		{
			Vector2 c = new Vector2(GlobalPrefs.screen_width / 2, GlobalPrefs.screen_height / 2);
			res.ShowPopUpText(c, true, false);
		}
		SetDirty();
		GameGUI.UpdateHeaderStats();
	}

	private static int AddCapped(int have, int add, int cap, bool over_cap)
	{
		if (add <= 0 || over_cap || cap <= 0)
			return have + add;
		if (have >= cap)
			return have;
		return Mathf.Min(have + add, cap);
	}

	public virtual void AddResOverCap(GameRes res)
	{
		AddRes(res, false, true);
	}

	public virtual void AddResOverCap(GameRes res, bool show_popup)
	{
		AddRes(res, show_popup, true);
	}

	/// <summary>
	/// Income from a sale: added, and counted for the statistics.
	/// </summary>
	public virtual void BuyProduct(GameRes price, StatMarketSell stat)
	{
		AddRes(price, false, false);
		if (stat != null)
			stat.Send(price);
	}

	private void AddXP(int n)
	{
		xp += n;
		int lvl = MainGame.game_data.GetLevelFromXP(xp);
		if (lvl > cur_level && lvl != 99999999)
		{
			cur_level = lvl;
			triggers.CheckGameTrigger(GameTrigger.TR_LEVEL, cur_level);
			quests.CheckQuestObjective(QuestObjective.ACT_HAVE_BUILDING, -1);
			if (!MainGame.game_starting)
				WindowStacker.OpenWindow(new CallableAction(LevelUpDialog.OpenWindow));
		}
	}

	public virtual int GetNextLevelXP()
	{
		int i = cur_level - 1;
		if (i < 0 || i >= MainGame.game_data.levels.Count)
			return 0;
		return MainGame.game_data.levels[i].xp;
	}

	public virtual int GetPrevLevelXP()
	{
		int i = cur_level - 2;
		if (i < 0 || i >= MainGame.game_data.levels.Count)
			return 0;
		return MainGame.game_data.levels[i].xp;
	}

	private void CheckHaveObjectives()
	{
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_COINS, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_CRI, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_FOOD, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_WOOD, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_ORE, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_AMBER, -1);
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_ITEM, -1);
	}

	public virtual void SpendRes(StatCriSpend stat, GameRes res, Boo.Lang.ICallable on_done)
	{
		SpendRes(stat, res, on_done, true, Vector2.zero);
	}

	public virtual void SpendRes(StatCriSpend stat, GameRes res, Boo.Lang.ICallable on_done, bool need_spend_res)
	{
		SpendRes(stat, res, on_done, need_spend_res, Vector2.zero);
	}

	public virtual void SpendRes(StatCriSpend stat, GameRes res, Boo.Lang.ICallable on_done, Vector2 pos)
	{
		SpendRes(stat, res, on_done, true, pos);
	}

	public virtual void SpendRes(StatCriSpend stat, GameRes res, Action on_done)
	{
		SpendRes(stat, res, on_done != null ? new CallableAction(on_done) : null, true, Vector2.zero);
	}

	public virtual void SpendRes(StatCriSpend stat, GameRes res, Action on_done, Vector2 pos)
	{
		SpendRes(stat, res, on_done != null ? new CallableAction(on_done) : null, true, pos);
	}

	/// <summary>
	/// Pays res and then calls on_done. When the player has not enough, nothing is taken: the
	/// bubble to buy the missing part with crystals opens (it pays and comes back here), or the
	/// crystal bank when only crystals are missing; a small lack may be asked of a Facebook friend
	/// instead (FriendBuyRequest). need_spend_res false only checks and calls.
	/// </summary>
	public virtual void SpendRes(StatCriSpend stat, GameRes res, Boo.Lang.ICallable on_done, bool need_spend_res, Vector2 pos)
	{
		if (res == null || res.IsResEmpty())
		{
			if (on_done != null)
				on_done.Call(new object[0]);
			return;
		}
		if (!resources.IsEnough(res))
		{
			if (res.IsCriOnly())
				BankWindowNew.ShowCriBank();
			else if (friend_buy_request.CanShowFriendRequest(BuyResBubble.GetCriPrice(BuyResBubble.GetMissingRes(res))))
				friend_buy_request.ShowFriendRequest(stat, res, on_done, need_spend_res, pos);
			else
				new BuyResBubble(stat, res, on_done, need_spend_res, pos);
			return;
		}
		if (need_spend_res)
		{
			resources.Substract(res);
			CountSpent(res);
			if (stat != null && res.cri > 0)
			{
				stat.pay_res = res;
				StatEngine.CriSpendSendStat(stat);
			}
			SetDirty();
			GameGUI.UpdateHeaderStats();
		}
		if (on_done != null)
			on_done.Call(new object[0]);
	}

	private void CountSpent(GameRes res)
	{
		if (res.coins > 0) quests.CheckQuestObjective(QuestObjective.ACT_SPEND_COINS, -1, res.coins);
		if (res.cri > 0) quests.CheckQuestObjective(QuestObjective.ACT_SPEND_CRI, -1, res.cri);
		if (res.ore > 0) quests.CheckQuestObjective(QuestObjective.ACT_SPEND_ORE, -1, res.ore);
		if (res.wood > 0) quests.CheckQuestObjective(QuestObjective.ACT_SPEND_WOOD, -1, res.wood);
		if (res.amber > 0) quests.CheckQuestObjective(QuestObjective.ACT_SPEND_AMBER, -1, res.amber);
		if (res.food > 0)
		{
			counters.total_food_spent += res.food;
			quests.CheckQuestObjective(QuestObjective.ACT_SPEND_FOOD, -1, res.food);
		}
		foreach (ItemsCount ic in res.items)
		{
			quests.CheckQuestObjective(QuestObjective.ACT_SPEND_ITEM, ic.getItemId(), ic.count);
			GameItem it = ic.GetItem();
			if (it != null && it.life_time > 0)
				for (int i = 0; i < ic.count; i++)
					items_time.RemoveItemTime(ic.getItemId());
		}
	}

	/// <summary>
	/// Calls on_ok when income fits in the storage; otherwise asks first, since what does not fit
	/// is lost.
	/// </summary>
	public virtual void TryStorage(GameRes income, Action on_ok, Action on_cancel)
	{
		GameRes cap = GetCurStorageCapacity();
		bool fits = cap == null
			|| ((income.wood == 0 || wood + income.wood <= cap.wood)
				&& (income.food == 0 || food + income.food <= cap.food)
				&& (income.amber == 0 || amber + income.amber <= cap.amber)
				&& (income.ore == 0 || ore + income.ore <= cap.ore));
		if (fits)
		{
			if (on_ok != null)
				on_ok();
			return;
		}
		GetOverStorageDlg.Show(new CallableAction(delegate
			{
				if (on_ok != null)
					on_ok();
			}), on_cancel != null ? new CallableAction(on_cancel) : null);
	}

	//----------------------------------------------------------------------------------------------
	// Storage, castle, chest and tax
	//----------------------------------------------------------------------------------------------

	public virtual GameRes GetCurStorageCapacity()
	{
		List<StorageLevel> l = MainGame.game_data.storage_levels;
		if (l.Count == 0)
			return null;
		return l[Mathf.Clamp(cur_storage_lvl, 0, l.Count - 1)].capacity;
	}

	public virtual StorageLevel GentNextStorageLvl()
	{
		List<StorageLevel> l = MainGame.game_data.storage_levels;
		return cur_storage_lvl + 1 < l.Count ? l[cur_storage_lvl + 1] : null;
	}

	private TaxInfo ChestAt(int i)
	{
		List<TaxInfo> l = MainGame.game_data.chest_levels;
		if (l.Count == 0)
			return new TaxInfo();
		return l[Mathf.Clamp(i, 0, l.Count - 1)];
	}

	public virtual TaxInfo castle_chest { get { return ChestAt(cur_chest_lvl); } }
	public virtual TaxInfo castle_next_chest { get { return ChestAt(cur_chest_lvl + 1); } }
	public virtual TaxInfo castle_prev_chest { get { return ChestAt(cur_chest_lvl - 1); } }

	/// <summary>
	/// Coins gathered in the castle so far: the chest's income in proportion to the time since the
	/// last collection, full after its time.
	/// </summary>
	public virtual int tax_value
	{
		get
		{
			TaxInfo t = castle_chest;
			if (t.income == null)
				return 0;
			if (t.time <= 0 || is_tax_ready)
				return t.income.coins;
			return (int)((long)t.income.coins * (GJCommon.current_timestamp - tax_start_time) / t.time);
		}
	}

	public virtual bool is_tax_ready
	{
		get { return GetSecondsToNextTax() <= 0; }
	}

	public virtual int GetSecondsToNextTax()
	{
		if (tax_start_time == -1)
			tax_start_time = GJCommon.current_timestamp;
		return Mathf.Max(0, castle_chest.time - (GJCommon.current_timestamp - tax_start_time));
	}

	public virtual string AutoUpdateTaxCollectTime()
	{
		int left = GetSecondsToNextTax();
		return left > 0 ? GJL.L(GameGUI.FormatTime(left)) : "00:00";
	}

	/// <summary>
	/// Takes the gathered coins (and, when full, the chest's extra income) and starts again.
	/// </summary>
	public virtual void CollectTax()
	{
		TaxInfo t = castle_chest;
		GameRes r = new GameRes(tax_value, 0, 0, 0, 0, 0);
		if (is_tax_ready && t.dop_income != null)
			r.Add(t.dop_income);
		tax_start_time = GJCommon.current_timestamp;
		if (!r.IsResEmpty() && castle_for_drop != null)
		{
			Vector2 p = castle_for_drop.GetDropPoint();
			DropObject.AddDrop(r, p.x, p.y);
		}
		else
			AddRes(r);
		Sound.Play(Sound.SND_COLLECT_TAXES);
		quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_TAX, -1);
		GameScriptEngine.TaxCollected();
		SetDirty();
	}

	private CityObject castle_for_drop
	{
		get { PlayerMap m = GetCurrentMap(); return m != null ? m.castle : null; }
	}

	/// <summary>
	/// Raises the chest level as far as the population allows; true when it rose.
	/// </summary>
	public virtual bool TryNewChestLvl()
	{
		List<TaxInfo> l = MainGame.game_data.chest_levels;
		int lvl = cur_chest_lvl;
		while (lvl + 1 < l.Count && population >= l[lvl + 1].need_pop)
			lvl++;
		if (lvl == cur_chest_lvl)
			return false;
		cur_chest_lvl = lvl;
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_CHEST_LVL, -1);
		SetDirty();
		return true;
	}

	/// <summary>
	/// After the population changed from old_population: a new chest level shows its dialog.
	/// </summary>
	public virtual bool IsChestLevelUp(int old_population)
	{
		if (population <= old_population)
			return false;
		if (!TryNewChestLvl())
			return false;
		if (!MainGame.game_starting)
			WindowStacker.OpenWindow(new CallableAction(ChestUpDialog.ShowDialog));
		return true;
	}

	/// <summary>
	/// Population is what the finished, awake dwellings give.
	/// </summary>
	public virtual void RecalcPopulation()
	{
		int old = population;
		population = GetCurrentMap().GetPopulation();
		if (population != old)
		{
			OnPopulationChange();
			IsChestLevelUp(old);
		}
	}

	public virtual void OnPopulationChange()
	{
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_POPULATION, -1);
		SetDirty();
		GameGUI.UpdateHeaderStats();
	}

	/// <summary>
	/// Lists the production buildings whose order runs auto-fasted.
	/// </summary>
	public virtual void UpdateBonusCounters()
	{
		fasted_co.Clear();
		PlayerMap map = GetCurrentMap();
		foreach (CityObject c in map.map_product)
			if (c is COProduct && (c as COProduct).is_avtofasted > 0)
				fasted_co.Add(c as COProduct);
		foreach (CityObject c in map.map_farm)
			if (c is COProduct && (c as COProduct).is_avtofasted > 0)
				fasted_co.Add(c as COProduct);
	}

	//----------------------------------------------------------------------------------------------
	// Map
	//----------------------------------------------------------------------------------------------

	public virtual bool HasBuilding(int id)
	{
		if (id == CityObject.CASTLE_CO_ID)
			return true;
		return GetCurrentMap().GetObjectCountOnMap(id) > 0;
	}

	public virtual int GetNumberOfBuildings()
	{
		PlayerMap m = GetCurrentMap();
		return m.map_house.Count + m.map_pophouse.Count + m.map_product.Count + m.map_farm.Count + m.map_market.Count + m.map_dummy.Count;
	}

	public virtual int GetBuildingVariantCount()
	{
		return GetCurrentMap().GetBuildingVariantCount();
	}

	public virtual CityObject PlaceMovingObject(int id, Vector2 pos)
	{
		int type = id >= CharBuilder.BUILDER_ID ? CityObject.T_CHAR_BUILDER : CityObject.T_CHAR_WONDERER;
		return GetCurrentMap().PlaceMovingObject(id, pos, type);
	}

	/// <summary>
	/// Puts the shop's or inventory's building on the map as a preview to place.
	/// </summary>
	public virtual CityObject PlaceObjectForBuild(int co_id, Vector2 pos)
	{
		CityObjectData cod = MainGame.game_data.GetCOD(co_id);
		if (cod == null)
		{
			Debug.LogError("PlaceObjectForBuild: no data for " + co_id);
			return null;
		}
		CityObject co = GetCurrentMap().PlaceBuilding(cod, new Vector3(pos.x, pos.y, 0), false);
		if (co != null && MainGame.IfGlobalStateIs(MainGame.GSTATE_INV_BUILDING))
			co.build_step = MainGame.build_from_inv_phase;
		return co;
	}

	/// <summary>
	/// Commits the object being placed or moved: a preview becomes a real building where it
	/// stands; a moved building stays at its new place.
	/// </summary>
	public virtual void FinishObjectForBuild()
	{
		CityObject bo = MainGame.building_object;
		if (bo == null)
			return;
		PlayerMap map = GetCurrentMap();
		if (MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING))
		{
			MainGame.SetBuildingObject(null);
			map.FillGridMap();
			if (bo.co_type == CityObject.T_DECOR)
			{
				CODecoration d = bo as CODecoration;
				map.AddOrRemoveObjLinkedToDecor(d, map.map_house, -1, true);
				map.AddOrRemoveObjLinkedToDecor(d, map.map_farm, -1, true);
				map.AddOrRemoveObjLinkedToDecor(d, map.map_product, -1, true);
				map.AddOrRemoveObjLinkedToDecor(d, map.map_pophouse, -1, true);
				d.linked_object.Clear();
			}
			map.InitDecorationBonusForAllObj();
			if (MainGame.building_object_has_been_moved || bo.x != MainGame.old_building_position.x || bo.y != MainGame.old_building_position.y)
				quests.CheckQuestObjective(QuestObjective.ACT_MOVE, bo.id);
			if (bo.rotation != (int)MainGame.old_building_position_rot)
				quests.CheckQuestObjective(QuestObjective.ACT_ROTATE, bo.id);
			SetDirty();
			return;
		}
		int step = MainGame.IfGlobalStateIs(MainGame.GSTATE_INV_BUILDING) ? MainGame.build_from_inv_phase : bo.data.all_build_step;
		Vector3 pos = new Vector3(bo.x, bo.y, bo.rotation);
		CityObjectData cod = bo.data;
		MainGame.SetBuildingObject(null);
		bo.KillMe();
		MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		CityObject co = map.PlaceBuilding(cod, pos, true, step);
		if (co != null)
		{
			if (co.co_type == CityObject.T_DECOR)
				co.UpdateBonus(new List<CODecoration>());
			map.InitDecorationBonusForAllObj();
			map.TryAddBuildingVariant(cod.all_id);
			quests.CheckQuestObjective(QuestObjective.ACT_BUILD_N_BUILDING, -1);
			quests.CheckQuestObjective(QuestObjective.ACT_HAVE_BUILDING, cod.all_id);
			if (co.is_build)
				quests.CheckQuestObjective(QuestObjective.ACT_HAVE_BUILDINGTYPE, cod.all_id);
		}
		BuildGrid.Hide();
		map.FillGridMap();
		RecalcPopulation();
		GJIsoEngine.Sort();
		SetDirty();
	}

	/// <summary>
	/// Drops the preview, or puts a moved building back where it was.
	/// </summary>
	public virtual void CancelObjectForBuild()
	{
		CityObject bo = MainGame.building_object;
		MainGame.SetBuildingObject(null);
		if (bo != null)
		{
			if (MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING))
			{
				bo.MoveTo(MainGame.old_building_position.x, MainGame.old_building_position.y);
				bo.SetRotation((int)MainGame.old_building_position_rot);
				bo.SetZ(MainGame.old_building_position.z);
				GetCurrentMap().FillGridMap();
				GetCurrentMap().InitDecorationBonusForAllObj();
			}
			else
				bo.KillMe();
		}
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING))
			MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		BuildGrid.Hide();
		GJIsoEngine.Sort();
	}

	//----------------------------------------------------------------------------------------------
	// Friends, mail
	//----------------------------------------------------------------------------------------------

	public virtual void AddUsingFriend(string id)
	{
		if (!using_friends.Contains(id))
			using_friends.Add(id);
		SetDirty();
	}

	/// <summary>
	/// Opens a mail to the game's support with the player id in it.
	/// </summary>
	public virtual void ComposeEmail(string subject)
	{
		string body = "Player ID: " + ConvertToShortID(unique_id) + " (" + unique_id + ")";
		Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
	}
}
