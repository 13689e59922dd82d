/*
 * Runs the castle book dialog: storage amounts and upgrades, kingdom stats, population and tax
 * progress, and the entry to the castle upgrade. The constructor draws the scene, builds six
 * clipping rectangles that act as progress bars, and calls UpdateStats, which fills the texts and
 * registers UpdateTaxInfo as the autoupdate of the tax timer so the population and tax bars keep
 * refreshing while the book is open. The static me, the remembered tutorial arrow and
 * castle_upgrade_available are shared with static members such as Update and
 * OpenCastleUpgradeQuest, which need no instance. CloseDone frees the clipping objects and clears
 * me.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class CastleBook : BigDialog
{
	/// <summary>
	/// Coin effect prefabs for small, medium and large tax collections; loaded in the constructor
	/// when unassigned and dropped in CloseDone.
	/// </summary>
	public GameObject tax_fx_prefab_s;
	public GameObject tax_fx_prefab_m;
	public GameObject tax_fx_prefab_l;
	/// <summary>
	/// The single live coin effect; KillCoins destroys it before a new one is spawned.
	/// </summary>
	public GameObject tax_fx;
	[System.NonSerialized]
	public static string show_tutorial_arrow_after_open = string.Empty;
	[System.NonSerialized]
	public static CastleBook me;
	/// <summary>
	/// Parallel lists indexed 0 to 5 for bars 1 to 6: the clipping components and the GameObjects
	/// that own them.
	/// </summary>
	private List<GameObject> prbar_cliprect_go = new List<GameObject>();
	private List<exClipping> prbar_cliprect = new List<exClipping>();
	/// <summary>
	/// Unclipped bar width, taken from the last bar set up in the constructor; SetProgressBar
	/// scales every bar from it.
	/// </summary>
	private int orig_prbar_width;
	[System.NonSerialized]
	private static bool castle_upgrade_available = false;

	public CastleBook()
	{
		// Set before anything else and cleared again in CloseDone.
		me = this;
		if (tax_fx_prefab_s == null)
		{
			tax_fx_prefab_s = GJCommons.LoadResource("CoinsSmall") as GameObject;
		}
		if (tax_fx_prefab_m == null)
		{
			tax_fx_prefab_m = GJCommons.LoadResource("CoinsMidle") as GameObject;
		}
		if (tax_fx_prefab_l == null)
		{
			tax_fx_prefab_l = GJCommons.LoadResource("CoinsLarge") as GameObject;
		}
		DrawScene("castle_book");
		scene.AddListener("expansion", new CallableAction(UpgradeStorage));
		scene.AddListener("improve", new CallableAction(UpgradeCastle));
		scene.GetElementByName("txt_header_L").SetText(GJL.L("CBOOK_STORAGE"));
		scene.GetElementByName("txt_header_R").SetText(GJL.L("CBOOK_KINGDOM"));
		scene.GetElementByName("txt_ic_1").SetText(GJL.L("RES_WOOD"));
		scene.GetElementByName("txt_ic_2").SetText(GJL.L("RES_AMBER"));
		scene.GetElementByName("txt_ic_3").SetText(GJL.L("RES_ORE"));
		scene.GetElementByName("txt_ic_4").SetText(GJL.L("RES_FOOD"));
		scene.GetElementByName("txt_expansion").SetText(GJL.L("CBOOK_STORAGE_UP"));
		scene.GetElementByName("txt_improve").SetText(GJL.L("CBOOK_CASTLE_UP"));
		scene.GetElementByName("txt_L_1").SetText(GJL.L("CBOOK_CASTLE_LVL"));
		scene.GetElementByName("txt_L_2").SetText(GJL.L("CBOOK_BUILDINGS_N"));
		scene.GetElementByName("txt_L_3").SetText(GJL.L("CBOOK_TERR_OPENED"));
		scene.GetElementByName("txt_L_4").SetText(GJL.L("CBOOK_FOOD_SPENT"));
		scene.GetElementByName("txt_L_5").SetText(GJL.L("CBOOK_DECORATIONS"));
		scene.GetElementByName("txt_pr_bar_L_1").SetText(GJL.L("CBOOK_POPULATION"));
		scene.GetElementByName("txt_pr_bar_L_2").SetText(GJL.L("CBOOK_CASH"));
		scene.GetElementByName("txt_take_away").SetText(GJL.L("CBOOK_TAKE_GOLD"));
		scene.GetElementByName("txt_shild").SetText(GJL.L("CBOOK_SHILD_TXT"));
		// The improve button and its label are shown only when a castle upgrade quest exists.
		bool hasUpgradeQuest = GetCastleUpgradeQuest() != null;
		scene.GetElementByName("txt_improve").visible = hasUpgradeQuest;
		scene.GetElementByName("improve").visible = hasUpgradeQuest;
		DrawStorageUpdate();
		// Bars 1 to 4 show wood, amber, ore and food against storage capacity, bar 5 population
		// and bar 6 tax. Each clip is as wide as its bar, full screen tall and centred vertically
		// on the screen, so changing its width only trims the bar horizontally.
		for (int i = 1; i <= 6; i++)
		{
			GameObject clipObject = new GameObject("Clipping object");
			exClipping clipping = clipObject.AddComponent<exClipping>();
			clipping.anchor = exPlane.Anchor.TopLeft;
			exSprite barSprite = scene.GetElementByName(RuntimeServices.op_Addition(RuntimeServices.op_Addition("probar_", i), "_L")).spr;
			clipping.width = barSprite.width;
			orig_prbar_width = (int)barSprite.width;
			clipping.height = GlobalPrefs.screen_height;
			clipObject.transform.position = barSprite.transform.position;
			Vector3 position = clipObject.transform.position;
			position.y = GlobalPrefs.screen_height / 2;
			clipObject.transform.position = position;
			clipping.AddPlane(barSprite);
			prbar_cliprect.Add(clipping);
			prbar_cliprect_go.Add(clipObject);
		}
		// Runs before UpdateStats so the chest level text reads the level after this check.
		MainGame.player.TryNewChestLvl();
		UpdateStats();
		Sound.Play(Sound.SND_OPEN_CASTLE_BOOK);
		CityObject castle = (MainGame.player.GetCurrentMap() as PlayerMap).FindObjectOfType(CityObject.T_ANY_TYPE, CityObject.CASTLE_CO_ID);
		if (castle != null)
		{
			castle.HideTutorialArrow();
		}
		show_tutorial_arrow_after_open = string.Empty;
		// The tutorial arrow id holds one value, so at most one branch matches; the map arrow is
		// hidden and the matching button inside the book is remembered so ShowDone can point at
		// it.
		if (GameGUI.tutorial_arrow_tid == "castle_tax")
		{
			GameGUI.HideTutorialArrowGUI("castle_tax");
			show_tutorial_arrow_after_open = "tax_button";
		}
		if (GameGUI.tutorial_arrow_tid == "castle_up")
		{
			GameGUI.HideTutorialArrowGUI("castle_up");
			show_tutorial_arrow_after_open = "castle_up_button";
		}
		if (GameGUI.tutorial_arrow_tid == "storage_up")
		{
			GameGUI.HideTutorialArrowGUI("storage_up");
			show_tutorial_arrow_after_open = "storage_up_button";
		}
		GameGUI.HideTutorialArrowGUI("social_window_fb_login");
		GameGUI.HideTutorialArrowGUI("social_window_ref_use");
		GJStats.LogCustomEvent("CastleButton:Click");
	}

	public static void SetCastleUpgradeQuestDone(bool v)
	{
		castle_upgrade_available = v;
	}

	/// <summary>
	/// Can run more than once, again after a storage upgrade, so it removes the tax timer
	/// autoupdate before adding it, keeping a single UpdateTaxInfo registration.
	/// </summary>
	private void UpdateStats()
	{
		GameRes curStorageCapacity = MainGame.player.GetCurStorageCapacity();
		scene.GetElementByName("txt_level").SetText(GJL.L("CBOOK_POPULATION_LVL", MainGame.player.cur_chest_lvl));
		// Shown one higher than stored, so a stored 0 reads as 1.
		scene.GetElementByName("txt_L_1_2").SetText(RuntimeServices.op_Addition(MainGame.player.cur_castle_lvl + 1, string.Empty));
		scene.GetElementByName("txt_L_2_2").SetText(RuntimeServices.op_Addition(MainGame.player.GetNumberOfBuildings(), string.Empty));
		scene.GetElementByName("txt_L_3_2").SetText(RuntimeServices.op_Addition(MainGame.player.total_exp_bought, string.Empty));
		scene.GetElementByName("txt_L_4_2").SetText(RuntimeServices.op_Addition(MainGame.player.total_food_spent, string.Empty));
		scene.GetElementByName("txt_L_5_2").SetText(RuntimeServices.op_Addition(((MainGame.player.GetCurrentMap() as PlayerMap).map_decor as ICollection).Count, string.Empty));
		scene.GetElementByName("txt_pr_bar_1").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.wood, " / "), curStorageCapacity.wood));
		scene.GetElementByName("txt_pr_bar_2").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.amber, " / "), curStorageCapacity.amber));
		scene.GetElementByName("txt_pr_bar_3").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.ore, " / "), curStorageCapacity.ore));
		scene.GetElementByName("txt_pr_bar_4").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.food, " / "), curStorageCapacity.food));
		// Each bar gets a fraction, not a percent: 150 wood of 600 capacity gives 0.25, a quarter
		// of the bar width.
		SetProgressBar(1, MainGame.player.wood * 1f / curStorageCapacity.wood);
		SetProgressBar(2, MainGame.player.amber * 1f / curStorageCapacity.amber);
		SetProgressBar(3, MainGame.player.ore * 1f / curStorageCapacity.ore);
		SetProgressBar(4, MainGame.player.food * 1f / curStorageCapacity.food);
		scene.GetElementByName("txt_pr_bar_L").SetText(TaxInfo.GetPopText(MainGame.player, MainGame.game_data));
		scene.GetElementByName("txt_pr_bar_L2").SetText("?");
		scene.AddListener("take_away", new CallableAction(OnTaxCollect));
		SOLRADOREngine.RemoveAutoupdate(scene.GetElementByName("txt_time_2b"));
		SOLRADOREngine.AddAutoupdate(scene.GetElementByName("txt_time_2b"), new CallableFunc(a => UpdateTaxInfo()));
		// The collect button blinks once the tax fill reaches 1 or more.
		scene.GetElementByName("take_away").blinking = !(GetTaxFillPart() < 1f);
		scene.GetElementByName("improve").blinking = CastleBook.castle_upgrade_available;
	}

	/// <summary>
	/// Autoupdate callback for the tax timer, so it runs repeatedly while the book is open. It
	/// refreshes bars 5 and 6 and the tax text, and its return value becomes the timer text: empty
	/// when tax is ready, otherwise the countdown from AutoUpdateTaxCollectTime.
	/// </summary>
	public virtual string UpdateTaxInfo()
	{
		SetProgressBar(5, MainGame.player.population * 1f / MainGame.player.castle_next_chest.need_pop);
		SetProgressBar(6, GetTaxFillPart());
		scene.GetElementByName("txt_pr_bar_L2").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.tax_value, " / "), MainGame.player.castle_chest.income.coins));
		if (MainGame.player.is_tax_ready)
		{
			// When ready, the timer is hidden and, if the bonus income holds any resource, the
			// first one's icon is shown with its caption.
			List<GameResDescription> resourcesDescription = MainGame.player.castle_chest.dop_income.GetResourcesDescription();
			scene.GetElementByName("txt_time_2b").visible = false;
			if (resourcesDescription.Count > 0)
			{
				scene.GetElementByName("bonus_icon").visible = true;
				scene.GetElementByName("bonus_icon").SetSprite(resourcesDescription[0].icon);
				scene.GetElementByName("txt_time_2").visible = true;
				scene.GetElementByName("txt_time_2").SetText(GJL.L("CBOOK_TIME_IS_GOLD"));
			}
			else
			{
				scene.GetElementByName("bonus_icon").visible = false;
				scene.GetElementByName("txt_time_2").visible = false;
			}
			return string.Empty;
		}
		scene.GetElementByName("bonus_icon").visible = false;
		scene.GetElementByName("txt_time_2").visible = false;
		scene.GetElementByName("txt_time_2b").visible = true;
		return MainGame.player.AutoUpdateTaxCollectTime();
	}

	/// <summary>
	/// Static so Update can read it with no dialog open; 30 tax of 120 income gives 0.25, and any
	/// value of 1 or more counts as full.
	/// </summary>
	public static float GetTaxFillPart()
	{
		return MainGame.player.tax_value * 1f / MainGame.player.castle_chest.income.coins;
	}

	public virtual void UpdateTaxIncome()
	{
	}

	/// <summary>
	/// Closes the book straight through CloseDone, skipping the close animation, then opens the
	/// storage upgrade dialog; ignored while a close is pending.
	/// </summary>
	private void UpgradeStorage()
	{
		if (!BigDialog.waiting_for_close)
		{
			GameGUI.HideTutorialArrowGUI("castle_up_button");
			GameGUI.HideTutorialArrowGUI("storage_up_button");
			CloseDone();
			new StorageUp();
		}
	}

	/// <summary>
	/// Raises the stored storage level by one, redraws the storage panel and stats, and reports the
	/// new level to the quest objectives.
	/// </summary>
	private void OnUpgradeStorage()
	{
		if (!BigDialog.waiting_for_close)
		{
			StorageLevel storageLevel = MainGame.player.GentNextStorageLvl();
			MainGame.player.cur_storage_lvl = MainGame.player.cur_storage_lvl + 1;
			DrawStorageUpdate();
			UpdateStats();
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_STORAGE, MainGame.player.cur_storage_lvl);
		}
	}

	private void DrawStorageUpdateInfo()
	{
		// A null next level means storage is at its maximum, and the else branch hides both the
		// upgrade button and the lock parts.
		StorageLevel storageLevel = MainGame.player.GentNextStorageLvl();
		scene.GetElementByName("stor_txt_time").visible = false;
		scene.GetElementByName("stor_i_time").visible = false;
		if (storageLevel != null)
		{
			// The price icons are drawn into the stor_ slots that DrawStorageUpdate hid
			// beforehand.
			int num = storageLevel.price.DrawNeedOnSmallIconDialog(scene, "stor_", false);
			// When locked, the upgrade button is swapped for the lock text of the case that
			// failed, and the take_away listener is cleared.
			if (!storageLevel.@lock.IsLocked(MainGame.player))
			{
				scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_HEADER"));
				ShowStorUpButton(true);
			}
			else
			{
				scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_HEADER"));
				ShowStorUpButton(false);
				scene.GetElementByName("lock_txt").SetText(storageLevel.@lock.last_lock_case.lock_text);
				scene.GetElementByName("lock_obj").SetText(storageLevel.@lock.last_lock_case.lock_obj_text);
				scene.AddListener("take_away", null);
			}
		}
		else
		{
			ShowStorUpButton(false);
			scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_LVL_MAX"));
			scene.GetElementByName("lock_txt").visible = false;
			scene.GetElementByName("lock_obj").visible = false;
			scene.GetElementByName("stamp").visible = false;
			scene.GetElementByName("lock_storage").visible = false;
		}
	}

	public virtual void DrawStorageUpdate()
	{
		// Hides all four price icon and text slots before DrawStorageUpdateInfo draws the price.
		for (int num = 1; num <= 4; num++)
		{
			SOLRADORElement elementByName = scene.GetElementByName(RuntimeServices.op_Addition("stor_i_", num));
			SOLRADORElement elementByName2 = scene.GetElementByName(RuntimeServices.op_Addition("stor_txt_", num));
			elementByName.visible = false;
			elementByName2.visible = false;
		}
		DrawStorageUpdateInfo();
	}

	/// <summary>
	/// Switches between the upgrade button and the lock panel; when locked, tapping the lock moves
	/// the tutorial arrow to the castle upgrade button, and the hidden expansion element is shifted
	/// by 170.
	/// </summary>
	private void ShowStorUpButton(bool visible)
	{
		scene.GetElementByName("txt_expansion").visible = visible;
		scene.GetElementByName("expansion").visible = visible;
		scene.GetElementByName("lock_txt").visible = !visible;
		scene.GetElementByName("lock_obj").visible = !visible;
		scene.GetElementByName("stamp").visible = !visible;
		scene.GetElementByName("lock_storage").visible = !visible;
		if (!visible)
		{
			scene.AddListener("lock_storage", new CallableAction(ArrowToCastleUp));
		}
		if (!visible)
		{
			scene.GetElementByName("expansion").user_dx = 170;
		}
		else
		{
			scene.GetElementByName("expansion").user_dx = 0;
		}
	}

	private void ArrowToCastleUp()
	{
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		GameGUI.ShowTutorialArrowGUI("castle_up_button");
	}

	/// <summary>
	/// KillCoins runs after base.Close; the tax button arrow is hidden only from player level 2 up.
	/// </summary>
	public override void Close()
	{
		base.Close();
		KillCoins();
		GameGUI.HideTutorialArrowGUI("close");
		GameGUI.HideTutorialArrowGUI("castle_up_button");
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		if (MainGame.player.level >= 2)
		{
			GameGUI.HideTutorialArrowGUI("tax_button");
		}
	}

	protected virtual void KillCoins()
	{
		if (tax_fx != null)
		{
			Object.Destroy(tax_fx);
		}
	}

	/// <summary>
	/// Returns the first quest whose description has an upgrade_castle_lvl other than -1, skipping
	/// quests with no description, or null if none matches.
	/// </summary>
	public static Quest GetCastleUpgradeQuest()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(MainGame.player.quests.quests));
		while (enumerator.MoveNext())
		{
			Quest quest = enumerator.Current as Quest;
			if (quest.description == null)
			{
				continue;
			}
			if (quest.description.upgrade_castle_lvl != -1)
			{
				return quest;
			}
		}
		return null;
	}

	private void UpgradeCastle()
	{
		if (!BigDialog.waiting_for_close)
		{
			OpenCastleUpgradeQuest();
		}
	}

	/// <summary>
	/// Expects me to be set when a quest is found, since it closes the open book before queuing the
	/// upgrade dialog through WindowStacker. The two arrows are hidden whatever the result.
	/// </summary>
	public static void OpenCastleUpgradeQuest()
	{
		Quest fo = GetCastleUpgradeQuest();
		GameGUI.HideTutorialArrowGUI("castle_up_button");
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		if (fo != null)
		{
			me.Close();
			WindowStacker.OpenWindow(new CallableAction(() => new UpgradeCastleDialog(fo)));
		}
	}

	/// <summary>
	/// Fill is measured before CollectTax, so the effect size matches what is being collected: up
	/// to 0.05 no coins, above that up to 0.4 small, up to 0.7 medium, above 0.7 large; 0.5 picks
	/// medium. Blinking stops and the castle bubble is cleared even when the fill is tiny.
	/// </summary>
	public virtual void OnTaxCollect()
	{
		Sound.Play(Sound.SND_COLLECT_TAXES);
		float taxFillPart = GetTaxFillPart();
		scene.GetElementByName("take_away").SetBlinkingOff();
		if (!(taxFillPart <= 0.05f))
		{
			KillCoins();
			GameObject tax_fx_prefab = null;
			if (taxFillPart <= 0.7f)
			{
				tax_fx_prefab = ((!(taxFillPart <= 0.4f)) ? tax_fx_prefab_m : tax_fx_prefab_s);
			}
			else
			{
				tax_fx_prefab = tax_fx_prefab_l;
			}
			SOLRADORElement elementByName = scene.GetElementByName("take_away");
			if (tax_fx_prefab == null)
			{
				Debug.LogError(RuntimeServices.op_Addition("tax_fx_prefab is null for tax_part = ", taxFillPart));
			}
			else
			{
				// Placed half the element's width right and half its height down from the sprite
				// position, divided by retina_factor, at depth -13.
				tax_fx = (GameObject)Object.Instantiate(tax_fx_prefab, new Vector3((elementByName.spr.transform.position.x + elementByName.width / 2) / GlobalPrefs.retina_factor, (elementByName.spr.transform.position.y - elementByName.height / 2) / GlobalPrefs.retina_factor, -13f), Quaternion.Euler(Vector3.zero));
			}
		}
		MainGame.player.CollectTax();
		CityObject castle = (MainGame.player.GetCurrentMap() as PlayerMap).castle;
		if (castle != null)
		{
			castle.SetBubble(string.Empty);
		}
		GameScriptEngine.TaxCollected();
		GameGUI.HideTutorialArrowGUI("tax_button");
		if (MainGame.player.tutorial_active)
		{
			GJStats.LogTimedEvent("Tutorial:Collect_Castle");
		}
	}

	/// <summary>
	/// Static refresh that works with no dialog open and does nothing unless the current map is a
	/// PlayerMap. It shows the castle_orb bubble on the castle when tax is full and makes the
	/// castle button blink when tax is full or an upgrade is available.
	/// </summary>
	public static void Update()
	{
		PlayerMap playerMap = MainGame.player.GetCurrentMap() as PlayerMap;
		if (playerMap == null)
		{
			return;
		}
		CityObject castle = playerMap.castle;
		bool flag = !(GetTaxFillPart() < 1f);
		if (castle != null)
		{
			castle.SetBubble((!flag) ? string.Empty : "castle_orb");
			if (castle.spr.Count > 0 && castle.spr[0] != null)
			{
				castle.spr[0].FixCastleOffset();
			}
		}
		GameGUI.castle_button.blinking = (flag || CastleBook.castle_upgrade_available);
	}

	/// <summary>
	/// Releases what the constructor made: prefab references, me, and each clipping component with
	/// its GameObject, after which both lists are nulled. Also resets waiting_for_close.
	/// </summary>
	protected override void CloseDone()
	{
		base.CloseDone();
		tax_fx_prefab_s = null;
		tax_fx_prefab_m = null;
		tax_fx_prefab_l = null;
		GameScriptEngine.CastleClosed();
		CastleBook.me = null;
		for (int i = 0; i < prbar_cliprect.Count; i++)
		{
			prbar_cliprect[i].Clear();
			Object.Destroy(prbar_cliprect_go[i]);
		}
		prbar_cliprect = null;
		prbar_cliprect_go = null;
		BigDialog.waiting_for_close = false;
	}

	/// <summary>
	/// Shows the in-book arrow remembered by the constructor, then empties it so it appears only
	/// once.
	/// </summary>
	protected override void ShowDone()
	{
		base.ShowDone();
		GameScriptEngine.CastleOpened();
		Debug.Log("CastleOpened");
		if (show_tutorial_arrow_after_open != string.Empty)
		{
			GameGUI.ShowTutorialArrowGUI(show_tutorial_arrow_after_open);
			show_tutorial_arrow_after_open = string.Empty;
		}
	}

	/// <summary>
	/// n is the 1-based bar number and percent is a fraction: with a bar 200 wide, 0.3 gives a clip
	/// 60 wide.
	/// </summary>
	private void SetProgressBar(int n, float percent)
	{
		prbar_cliprect[n - 1].width = (float)orig_prbar_width * percent;
	}
}
