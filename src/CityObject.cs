using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// An object on the player's map: a building, decoration, road, piece of junk or locked plot. Its
/// kind and numbers come from its CityObjectData (data) and its picture from its GJIsoObject
/// (co). The rules (R_CO*) act on it each frame; what it is doing is kept here and saved.
///
/// Phases: data.build_phase lists the phases in order; build_step is the current one. A phase that
/// is not is_usable is a construction phase: its price is paid (and its friends found), then its
/// phase_time runs (build_is_in_progress), and when it ends the object moves on to the next phase
/// and gets the phase's universal_drop. A usable phase is the working building (is_build). Phases
/// of type PHASE_UPGRADE after it are upgrades: paid, timed (upgrading), then moved to, one by one.
/// </summary>
[Serializable]
public class CityObject : GJIsoCityObject
{
	// Types, in the numbering CityObjectFactory and PlayerMap's lists use.
	[NonSerialized] public static int T_ANY_TYPE = -1;
	[NonSerialized] public static int T_UNTYPED = 0;
	[NonSerialized] public static int T_HOUSE = 1;
	[NonSerialized] public static int T_PRODUCT = 2;
	[NonSerialized] public static int T_JUNK = 3;
	[NonSerialized] public static int T_TERR_EXPANSION = 4;
	[NonSerialized] public static int T_FARM = 5;
	[NonSerialized] public static int T_DECOR = 6;
	[NonSerialized] public static int T_ROAD = 7;
	[NonSerialized] public static int T_POPHOUSE = 8;
	[NonSerialized] public static int T_DUMMY = 9;
	[NonSerialized] public static int T_MARKET = 10;
	[NonSerialized] public static int T_RESPACK = 11;
	[NonSerialized] public static int T_CHAR_WONDERER = 12;
	[NonSerialized] public static int T_CHAR_BUILDER = 13;

	[NonSerialized] public static int CASTLE_CO_ID = 15;

	/// <summary>
	/// Index of the first save field after GJGameObject's seven; subclasses add theirs after
	/// P_END.
	/// </summary>
	protected const int P_FIRST = 7;
	protected const int P_END = P_FIRST + 12;

	public int build_step;
	/// <summary>
	/// When the running construction phase started, or -1.
	/// </summary>
	public int build_start_time = -1;
	/// <summary>
	/// When the running upgrade started, or -1.
	/// </summary>
	public int upgrade_start_time = -1;
	public int cur_upgrade;
	public bool is_charmed;
	public int last_action_time = -1;
	public bool uncharm_processing;
	public int uncharm_start_time = -1;
	public BuildByFriendState approved_friends = new BuildByFriendState();
	public bool has_linked_request;
	public bool waiting_for_swap_sprites;

	[NonSerialized] public CityObjectData data;
	[NonSerialized] public int co_type;
	[NonSerialized] public int income_bonus;
	[NonSerialized] public bool is_object_available = true;
	[NonSerialized] public bool need_to_play_finish_build_effect;
	[NonSerialized] public bool pb_uncharm_processing;
	[NonSerialized] public bool showing_progressbar;
	[NonSerialized] protected bool reinit_done;

	public CityObject() : base()
	{
		co_type = GetDefaultType();
	}

	/// <summary>
	/// From the dictionary save form (ToEncode).
	/// </summary>
	public CityObject(int id, Dictionary<string, object> table) : base(id, table)
	{
		co_type = GetDefaultType();
		this.id = id;
		_x = table.GetInt("x", 0);
		_y = table.GetInt("y", 0);
		_rotation = table.GetInt("r", 0);
		build_step = table.GetInt("bs", 0);
		build_start_time = table.GetInt("bst", -1);
		upgrade_start_time = table.GetInt("ust", -1);
		cur_upgrade = table.GetInt("cu", 0);
		is_charmed = table.GetInt("ch", 0) == 1;
		last_action_time = table.GetInt("lat", -1);
		uncharm_processing = table.GetInt("up", 0) == 1;
		uncharm_start_time = table.GetInt("ucs", -1);
		has_linked_request = table.GetInt("lr", 0) == 1;
		if (table.ContainsKey("fr"))
			approved_friends.ToDecode(table.GetDict("fr"));
	}

	protected virtual int GetDefaultType()
	{
		return T_UNTYPED;
	}

	public virtual Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("x", (int)_x);
		d.Add("y", (int)_y);
		if (_rotation != 0) d.Add("r", _rotation);
		if (build_step != 0) d.Add("bs", build_step);
		if (build_start_time != -1) d.Add("bst", build_start_time);
		if (upgrade_start_time != -1) d.Add("ust", upgrade_start_time);
		if (cur_upgrade != 0) d.Add("cu", cur_upgrade);
		if (is_charmed) d.Add("ch", 1);
		if (last_action_time != -1) d.Add("lat", last_action_time);
		if (uncharm_processing) d.Add("up", 1);
		if (uncharm_start_time != -1) d.Add("ucs", uncharm_start_time);
		if (has_linked_request) d.Add("lr", 1);
		if (approved_friends.IsNeedSave()) d.Add("fr", approved_friends.ToEncode());
		return d;
	}

	//----------------------------------------------------------------------------------------------
	// Text save form: GJGameObject's "id:x:y:vis:rot:sx:sy:" then the fields below, each followed
	// by ':'.
	//----------------------------------------------------------------------------------------------

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		sb.Append(build_step); sb.Append(':');
		sb.Append(build_start_time); sb.Append(':');
		sb.Append(upgrade_start_time); sb.Append(':');
		sb.Append(cur_upgrade); sb.Append(':');
		sb.Append(is_charmed ? '1' : '0'); sb.Append(':');
		sb.Append(last_action_time); sb.Append(':');
		sb.Append(uncharm_processing ? '1' : '0'); sb.Append(':');
		sb.Append(uncharm_start_time); sb.Append(':');
		approved_friends.ToObjGJCode(sb); sb.Append(':');
		sb.Append(has_linked_request ? '1' : '0'); sb.Append(':');
		sb.Append(waiting_for_swap_sprites ? '1' : '0'); sb.Append(':');
		sb.Append(0); sb.Append(':');
	}

	/// <summary>
	/// Reads the text form; false when it does not parse. Hides GJGameObject's version, which
	/// reports nothing.
	/// </summary>
	public new virtual bool FromGJCode(string s)
	{
		try
		{
			string[] parts = s.Split(':');
			if (parts.Length < P_FIRST)
				return false;
			for (int i = 0; i < parts.Length; i++)
				FromGJCodeParameter(i, parts[i]);
		}
		catch (Exception e)
		{
			Debug.LogError("CityObject.FromGJCode error: " + s + "\n" + e);
			return false;
		}
		return true;
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n < P_FIRST)
		{
			base.FromGJCodeParameter(param_n, ss);
			return;
		}
		switch (param_n - P_FIRST)
		{
			case 0: build_step = int.Parse(ss); break;
			case 1: build_start_time = int.Parse(ss); break;
			case 2: upgrade_start_time = int.Parse(ss); break;
			case 3: cur_upgrade = int.Parse(ss); break;
			case 4: is_charmed = ss == "1"; break;
			case 5: last_action_time = int.Parse(ss); break;
			case 6: uncharm_processing = ss == "1"; break;
			case 7: uncharm_start_time = int.Parse(ss); break;
			case 8: approved_friends.FromObjGJCode(ss); break;
			case 9: has_linked_request = ss == "1"; break;
			case 10: waiting_for_swap_sprites = ss == "1"; break;
		}
	}

	//----------------------------------------------------------------------------------------------
	// Creation
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// The object of the class its type asks for, at the placed entry's spot and rotation.
	/// </summary>
	public static CityObject CreateCObyType(GJIsoObjectPlaced o)
	{
		int type = o.type;
		CityObjectData cod = MainGame.game_data.GetCOD(o.obj_id);
		if (cod != null && type != T_TERR_EXPANSION && type != T_CHAR_WONDERER && type != T_CHAR_BUILDER)
			type = cod.all_type;
		CityObject co;
		if (type == T_HOUSE) co = new COHouse();
		else if (type == T_POPHOUSE) co = new COPopHouse();
		else if (type == T_PRODUCT) co = new COProduct();
		else if (type == T_FARM) co = new COFarm();
		else if (type == T_MARKET) co = new COMarket();
		else if (type == T_DECOR) co = new CODecoration();
		else if (type == T_DUMMY) co = new CODummy();
		else if (type == T_JUNK) co = new COJunk();
		else if (type == T_ROAD) co = new CORoad();
		else if (type == T_TERR_EXPANSION) co = new COExpansion();
		else if (type == T_CHAR_WONDERER) co = new CharWonderer();
		else if (type == T_CHAR_BUILDER) co = new CharBuilder();
		else co = new CityObject();
		co.InitStartValues(o.obj_id, o.x, o.y, 0);
		co._rotation = o.rotation;
		co.build_step = o.def_phase;
		co.OnCreatedFromPlaced(o);
		return co;
	}

	protected virtual void OnCreatedFromPlaced(GJIsoObjectPlaced o)
	{
	}

	/// <summary>
	/// Finds the object's picture and balance data by its id, and takes its size from the picture.
	/// </summary>
	public virtual void MakeLinks()
	{
		co = GJIsoEngineBase.GetGJIsoObject(id);
		data = MainGame.game_data.GetCOD(id);
		if (co != null)
		{
			size_x = co.size_x;
			size_y = co.size_y;
		}
	}

	/// <summary>
	/// The rule groups the object belongs to (GEOT types).
	/// </summary>
	protected virtual void InitRuleTypes()
	{
		types = new List<int>();
		if (data == null)
			return;
		types.Add(GEOT.T_CO_MOVE);
		types.Add(GEOT.T_CO_REMOVE);
		types.Add(GEOT.T_CO_TO_INVENTORY);
		if (HasBuildPhases())
			types.Add(GEOT.T_CO_BUILD);
		if (HasCharm())
			types.Add(GEOT.T_CO_CHARM);
	}

	protected virtual bool HasBuildPhases()
	{
		return data != null && data.build_phase.Count > 0;
	}

	protected virtual bool HasCharm()
	{
		if (data == null)
			return false;
		foreach (CityObjectPhase p in data.build_phase)
			if (p.all_charm_start_time != -1 && p.all_charm_start_time != 0)
				return true;
		return false;
	}

	/// <summary>
	/// Brings a loaded or newly placed object to life on the map: links, rule groups, sprites,
	/// the animation of its phase, and registration with the engine. The castle becomes the map's
	/// castle.
	/// </summary>
	public virtual void ReInitSavedObject(PlayerMap map)
	{
		MakeLinks();
		if (co == null)
		{
			Debug.LogError("ReInitSavedObject: no iso object for id " + id);
			return;
		}
		if (last_action_time == -1)
			last_action_time = GJCommon.current_timestamp;
		InitRuleTypes();
		Create();
		if (id == CASTLE_CO_ID)
			map.castle = this;
		reinit_done = true;
		OnReInit(map);
	}

	protected virtual void OnReInit(PlayerMap map)
	{
		if (is_charmed)
			SetBubble(GetCharmOrb());
		else if (!is_build && !build_is_in_progress && HasBuildPhases())
			SetBubble(data.all_build_orb);
	}

	/// <summary>
	/// Makes the sprites and registers the object with the engine's rules.
	/// </summary>
	public virtual void Create()
	{
		if (co == null)
			MakeLinks();
		Init();
		UpdatePhaseAnimation();
		// The sprites are made where the prefab lies; the screen engine moves them to the cell.
		Redraw();
		MainGame.me.AddObject(this);
	}

	public override void KillMe()
	{
		base.KillMe();
		HideTutorialArrow();
	}

	//----------------------------------------------------------------------------------------------
	// Phases
	//----------------------------------------------------------------------------------------------

	public virtual CityObjectPhase GetCurBuildPhase()
	{
		if (data == null || data.build_phase.Count == 0)
			return null;
		int i = Mathf.Clamp(build_step, 0, data.build_phase.Count - 1);
		return data.build_phase[i];
	}

	public virtual CityObjectPhase GetNextBuildPhase()
	{
		if (data == null || build_step + 1 >= data.build_phase.Count)
			return null;
		return data.build_phase[build_step + 1];
	}

	/// <summary>
	/// The working building: its current phase is usable (objects without phases always are).
	/// </summary>
	public virtual bool is_build
	{
		get
		{
			CityObjectPhase p = GetCurBuildPhase();
			return p == null || p.is_usable;
		}
	}

	public virtual bool is_build_ready
	{
		get { return is_build && !upgrading; }
	}

	public virtual bool build_is_in_progress
	{
		get { return build_start_time != -1 && !is_build; }
	}

	public virtual bool upgrading
	{
		get { return upgrade_start_time != -1; }
	}

	/// <summary>
	/// Price of the construction phase the object is at (or of the next one while waiting to swap
	/// sprites).
	/// </summary>
	public virtual GameRes GetBuildPhase1Price()
	{
		CityObjectPhase p = IsObjectInChangingPhase() ? GetNextBuildPhase() : GetCurBuildPhase();
		if (p == null || p.price == null)
			return new GameRes();
		return p.price;
	}

	public virtual bool IsObjectInChangingPhase()
	{
		return waiting_for_swap_sprites && GetNextBuildPhase() != null;
	}

	/// <summary>
	/// Starts the timer of the current construction phase; when it has run out (or it takes no
	/// time), ends the phase instead: gives its reward and moves to the next phase.
	/// </summary>
	public virtual void StartBuildPhase()
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p == null || is_build)
			return;
		if (build_start_time == -1)
		{
			build_start_time = GJCommon.current_timestamp;
			last_action_time = build_start_time;
			SetBubble(string.Empty);
			SwitchToBuildingAnimation();
			MainGame.player.SetDirty();
			SetObjectTypeCollectionDirty();
			if (p.phase_time > 0)
			{
				if (p.custom_param == CityObjectPhase.PARAM_NEED_BUILDER_DWARF && reinit_done)
					CharBuilder.SendTo(this);
				return;
			}
		}
		FinishBuildPhase();
	}

	/// <summary>
	/// Ends the running construction phase.
	/// </summary>
	protected virtual void FinishBuildPhase()
	{
		CityObjectPhase p = GetCurBuildPhase();
		string from = p.animation_name;
		build_start_time = -1;
		waiting_for_swap_sprites = false;
		if (build_step + 1 < data.build_phase.Count)
			build_step++;
		last_action_time = GJCommon.current_timestamp;
		if (p.universal_drop != null)
			p.universal_drop.ProcessDrop(this);
		CityObjectPhase np = GetCurBuildPhase();
		if (reinit_done)
			PlayPhaseChangeAnimation(from, np.animation_name);
		if (is_build)
		{
			need_to_play_finish_build_effect = true;
			SetBubble(string.Empty);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD, id);
			if (co_type == T_POPHOUSE)
			{
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD_POPH, id);
				MainGame.player.RecalcPopulation();
			}
			OnBuildFinished();
		}
		else if (reinit_done)
			SetBubble(data.all_build_orb);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_OBJECT_IN_PHASE, id);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	protected virtual void OnBuildFinished()
	{
	}

	/// <summary>
	/// Seconds until the running construction phase ends (0 when none runs).
	/// </summary>
	public virtual int GetBuildLeftTime()
	{
		if (!build_is_in_progress)
			return 0;
		return Mathf.Max(0, GetCurBuildPhase().phase_time - (GJCommon.current_timestamp - build_start_time));
	}

	public virtual bool is_build_phase_done
	{
		get { return build_is_in_progress && GetBuildLeftTime() <= 0; }
	}

	/// <summary>
	/// Finishes the running construction phase at once.
	/// </summary>
	public virtual void FastBuild()
	{
		if (!build_is_in_progress)
			return;
		build_start_time = GJCommon.current_timestamp - GetCurBuildPhase().phase_time - 1;
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_BUILD, id);
	}

	//----------------------------------------------------------------------------------------------
	// Upgrades
	//----------------------------------------------------------------------------------------------

	public virtual CityObjectPhase GetUpgradePhase()
	{
		CityObjectPhase p = GetNextBuildPhase();
		if (p != null && p.phase_type == CityObjectPhase.PHASE_UPGRADE)
			return p;
		return null;
	}

	public virtual bool CanUpgrade()
	{
		return is_build_ready && GetUpgradePhase() != null;
	}

	/// <summary>
	/// Pays the next upgrade's price and starts its timer.
	/// </summary>
	public virtual void Upgrade()
	{
		CityObjectPhase p = GetUpgradePhase();
		if (p == null || upgrading)
			return;
		MainGame.player.SpendRes(new StatCriSpend("upgrade_" + id, 1), p.price, new CallableAction(StartUpgrade));
	}

	protected virtual void StartUpgrade()
	{
		upgrade_start_time = GJCommon.current_timestamp;
		SwitchToBuildingAnimation();
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	public virtual bool is_upgrade_ready
	{
		get { return upgrading && GetUpgradeLeftTime() <= 0; }
	}

	public virtual int GetUpgradeLeftTime()
	{
		CityObjectPhase p = GetNextBuildPhase();
		if (!upgrading || p == null)
			return 0;
		return Mathf.Max(0, p.phase_time - (GJCommon.current_timestamp - upgrade_start_time));
	}

	/// <summary>
	/// Moves to the upgrade phase once its time has run.
	/// </summary>
	public virtual void FinishUpgrade()
	{
		if (!upgrading)
			return;
		CityObjectPhase from = GetCurBuildPhase();
		CityObjectPhase p = GetNextBuildPhase();
		upgrade_start_time = -1;
		if (p != null)
		{
			build_step++;
			cur_upgrade++;
			if (p.universal_drop != null)
				p.universal_drop.ProcessDrop(this);
			PlayPhaseChangeAnimation(from.animation_name, p.animation_name);
		}
		need_to_play_finish_build_effect = true;
		PlayFinishBuildingEffect();
		need_to_play_finish_build_effect = false;
		last_action_time = GJCommon.current_timestamp;
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_UPGRADE_OBJ, id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_UPGRADE, id);
		MainGame.player.RecalcPopulation();
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	//----------------------------------------------------------------------------------------------
	// Menus and hints
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// The build window for the phase to pay for.
	/// </summary>
	public virtual void ShowBuildUpMenu()
	{
		new BuildCOWindow(this, GetBuildPhase1Price());
	}

	public virtual void ShowBuildInProgressHint()
	{
		new CityObjectHint(this);
	}

	//----------------------------------------------------------------------------------------------
	// Charm (idle buildings fall asleep)
	//----------------------------------------------------------------------------------------------

	public virtual string GetCharmOrb()
	{
		return "orb_charm";
	}

	public virtual void Charm()
	{
		is_charmed = true;
		uncharm_processing = false;
		pb_uncharm_processing = false;
		if (reinit_done)
			SetBubble(GetCharmOrb());
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	/// <summary>
	/// Starts waking the object: after the phase's all_uncharm_time it can be woken for good.
	/// </summary>
	public virtual void StartUncharm()
	{
		uncharm_processing = true;
		uncharm_start_time = GJCommon.current_timestamp;
		MainGame.player.SetDirty();
	}

	public virtual bool IsUncharmFinished()
	{
		CityObjectPhase p = GetCurBuildPhase();
		int t = p != null ? p.all_uncharm_time : 0;
		return uncharm_processing && GJCommon.current_timestamp - uncharm_start_time >= t;
	}

	public virtual int GetUncharmLeftTime()
	{
		CityObjectPhase p = GetCurBuildPhase();
		int t = p != null ? p.all_uncharm_time : 0;
		return Mathf.Max(0, t - (GJCommon.current_timestamp - uncharm_start_time));
	}

	/// <summary>
	/// Wakes the object: it works again and gives the phase's uncharm drop.
	/// </summary>
	public virtual void DoForcedUncharm()
	{
		is_charmed = false;
		uncharm_processing = false;
		pb_uncharm_processing = false;
		uncharm_start_time = -1;
		last_action_time = GJCommon.current_timestamp;
		SetBubble(string.Empty);
		CityObjectPhase p = GetCurBuildPhase();
		if (p != null && p.all_uncharm_drop_income != null)
			p.all_uncharm_drop_income.ProcessDrop(this);
		Sound.Play(Sound.SND_UNCHARM);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_UNCHARM, id);
		MainGame.player.RecalcPopulation();
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
		OnUncharmed();
	}

	protected virtual void OnUncharmed()
	{
	}

	//----------------------------------------------------------------------------------------------
	// Availability, areas, bonuses
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// An object can be used when no locked plot covers it.
	/// </summary>
	public virtual bool IsObjectAvailable()
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		if (map == null)
			return true;
		for (int i = 0; i < size_x; i++)
			for (int j = 0; j < size_y; j++)
				if (!map.CheckPointBought((int)x + i, (int)y + j))
					return false;
		return true;
	}

	/// <summary>
	/// True when this object's footprint comes within radius cells of the centre object's.
	/// </summary>
	public virtual bool IsObjectInArea(CityObject center, int radius)
	{
		float cx0 = center.x - radius;
		float cy0 = center.y - radius;
		float cx1 = center.x + center.size_x + radius;
		float cy1 = center.y + center.size_y + radius;
		return x < cx1 && x + size_x > cx0 && y < cy1 && y + size_y > cy0;
	}

	/// <summary>
	/// Recounts the bonus percent from the decorations around.
	/// </summary>
	public virtual void UpdateBonus(List<CODecoration> decors)
	{
		income_bonus = 0;
		foreach (CODecoration d in decors)
		{
			if (!d.is_charmed)
				income_bonus += d.bonus;
			if (!d.linked_object.Contains(this))
				d.linked_object.Add(this);
		}
	}

	public virtual int bonus_type
	{
		get { return data != null ? data.all_bonus_type : 0; }
	}

	/// <summary>
	/// A friend request was sent for this object's construction.
	/// </summary>
	public virtual bool IsLinkedRequest(string r_id)
	{
		return approved_friends.requests_id.Contains(r_id);
	}

	/// <summary>
	/// Forgets the friends this object was waiting for.
	/// </summary>
	public virtual void RemUsingFr()
	{
		has_linked_request = false;
		foreach (string fr in approved_friends.friends_id)
			MainGame.player.using_friends.Remove(fr);
	}

	/// <summary>
	/// Marks the list this object is saved in as changed.
	/// </summary>
	public virtual void SetObjectTypeCollectionDirty()
	{
		MainGame.player.SetDirty();
		PlayerMap map = MainGame.player.GetCurrentMap();
		if (map == null)
			return;
		if (co_type == T_HOUSE) map.cos_house.SetDirty();
		else if (co_type == T_POPHOUSE) map.cos_pophouse.SetDirty();
		else if (co_type == T_PRODUCT) map.cos_product.SetDirty();
		else if (co_type == T_FARM) map.cos_farm.SetDirty();
		else if (co_type == T_MARKET) map.cos_market.SetDirty();
		else if (co_type == T_DECOR) map.cos_decor.SetDirty();
		else if (co_type == T_DUMMY) map.cos_dummy.SetDirty();
		else if (co_type == T_JUNK) map.cos_junk.SetDirty();
		else if (co_type == T_ROAD) map.cos_road.SetDirty();
		else if (co_type == T_TERR_EXPANSION) map.cos_block.SetDirty();
		else if (co_type == T_UNTYPED) map.cos_untyped.SetDirty();
	}

	//----------------------------------------------------------------------------------------------
	// Pictures
	//----------------------------------------------------------------------------------------------

	public virtual void UpdatePhaseAnimation()
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p != null && !string.IsNullOrEmpty(p.animation_name))
			PlayAnimation(p.animation_name);
	}

	/// <summary>
	/// Shows the object under construction: the animation of its construction phase, or of the
	/// phase an upgrade is building towards.
	/// </summary>
	public virtual void SwitchToBuildingAnimation()
	{
		CityObjectPhase p = upgrading ? GetNextBuildPhase() : null;
		if (p == null)
			p = GetCurBuildPhase();
		if (p != null && !string.IsNullOrEmpty(p.animation_name))
			PlayAnimation(p.animation_name);
	}

	public virtual void DrawBuildChangeFX()
	{
		if (current_rt != null && spr.Count > 0)
			InstantiateParticleEffects(true, current_rt, fxs, new Vector3(spr[0].transform.position.x, spr[0].transform.position.y, GetParticlesZ()));
	}

	public virtual void PlayFinishBuildingEffect()
	{
		DrawBuildChangeFX();
		Sound.Play(Sound.SND_PLACE_BUILDING);
	}

	/// <summary>
	/// The name part of the orb sprites ("orb_" + it, "pb_" + it).
	/// </summary>
	public virtual string GetCurrentOrbID()
	{
		if (data != null && !string.IsNullOrEmpty(data.all_orb_icon))
			return data.all_orb_icon;
		return "coins";
	}

	/// <summary>
	/// Where drops of this object appear: over its picture.
	/// </summary>
	public virtual Vector2 GetDropPoint()
	{
		if (spr.Count > 0)
			return new Vector2(spr[0].transform.position.x, spr[0].transform.position.y);
		return GJIsoEngine.GetMe().GetIsoCoords(x, y);
	}

	public virtual void KillCharacter()
	{
	}

	/// <summary>
	/// The castle sprite of the player's castle level.
	/// </summary>
	public static string GetCastleSpriteName()
	{
		return "castle_" + (MainGame.player.cur_castle_lvl + 1);
	}

	public override string ToString()
	{
		return "[" + GetType().Name + " id=" + id + ", xy: " + _x + ", " + _y + ", step: " + build_step + "]";
	}
}
