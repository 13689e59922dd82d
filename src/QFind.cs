/*
 * Turns a quest objective and its hints into on-screen guidance: it scrolls to a matching city
 * object and points an arrow at it, or opens the shop, inventory, a dialog or a URL. OnHelp works
 * in stages. First, minievent hints search pop houses for a ready minievent. Next, if nothing was
 * found, it takes the first hint whose type it can act on. Finally, when there are no hints, it
 * falls back to the objective's action type. The private predicates are handed to FindObjectOfType
 * as filters, and CheckForCOsWithMinievent reads the minievent id that OnHelp stores in a static
 * field.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class QFind
{
	/// <summary>
	/// Keeps its value between calls to OnHelp; within this class it is written by OnHelp and read
	/// by CheckForCOsWithMinievent.
	/// </summary>
	[NonSerialized]
	private static int searching_minievent_id;

	/// <summary>
	/// qo and hints may each be null; target_id is indexed at [0] in several branches without a
	/// count check, so those objective types need at least one id.
	/// </summary>
	public static void OnHelp(QuestObjective qo, System.Collections.Generic.List<QuestObjectiveHint> hints, System.Collections.Generic.List<int> target_id)
	{
		CityObject cityObject = null;
		System.Collections.Generic.List<int> plantIds = new System.Collections.Generic.List<int>();
		PlayerMap currentMap = MainGame.player.GetCurrentMap();
		// Clears arrows left from earlier help so that only the guidance chosen by this call stays
		// visible.
		GameGUI.HideAllTutorialArrows();
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("hints.Count = ", RuntimeServices.EqualityOperator(hints, null) ? 0 : hints.Count));
		// The minievent stage starts only when the first hint is a minievent hint; any other hint
		// type in the list logs an error and returns at once, skipping all later stages and the
		// final scroll.
		if (!RuntimeServices.EqualityOperator(hints, null) && hints.Count > 0 && hints[0].hint_type == QuestObjectiveHint.HINT_TYPE_CO_MINIEVENT)
		{
			System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(target_id));
			while (enumerator.MoveNext())
			{
				int minieventId = RuntimeServices.UnboxInt32(enumerator.Current);
				// The static field carries the current minievent id into CheckForCOsWithMinievent,
				// which is passed as a callable and takes no extra argument; it must be set before
				// each FindObjectOfType call.
				searching_minievent_id = minieventId;
				UnityRuntimeServices.Update(enumerator, minieventId);
				bool found = false;
				System.Collections.IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(hints));
				while (enumerator2.MoveNext())
				{
					QuestObjectiveHint hint = (QuestObjectiveHint)RuntimeServices.Coerce(enumerator2.Current, typeof(QuestObjectiveHint));
					if (hint.hint_type != QuestObjectiveHint.HINT_TYPE_CO_MINIEVENT)
					{
						UnityEngine.Debug.LogError("You can't mix minievent CO hints with other types!");
						return;
					}
					// The callable reads searching_minievent_id, so an object matches only if it
					// is a pop house of type hint_on_co whose ready minievent has the id being
					// tried.
					cityObject = currentMap.FindObjectOfType(CityObject.T_POPHOUSE, hint.hint_on_co, new CallableFunc(a => CheckForCOsWithMinievent((CityObject)a[0])));
					UnityRuntimeServices.Update(enumerator2, hint);
					if (!RuntimeServices.EqualityOperator(cityObject, null))
					{
						found = true;
						break;
					}
				}
				// The first match ends the search over all target ids, and cityObject keeps that
				// match for the final scroll.
				if (found)
				{
					break;
				}
			}
		}
		// Also runs when minievent hints found nothing, so those hints are tried again below
		// without the minievent check; for example, a pop house with no ready minievent can still
		// be found by its type.
		if (RuntimeServices.EqualityOperator(cityObject, null) && !RuntimeServices.EqualityOperator(hints, null))
		{
			System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(hints));
			while (enumerator.MoveNext())
			{
				QuestObjectiveHint hint = (QuestObjectiveHint)RuntimeServices.Coerce(enumerator.Current, typeof(QuestObjectiveHint));
				// true stops the loop at this hint, false moves on to the next one; unknown hint
				// types leave it true and so end the loop.
				bool handled = true;
				int hint_type = hint.hint_type;
				UnityRuntimeServices.Update(enumerator, hint);
				// A plain object hint always counts as handled: if the object is not on the map,
				// the shop is opened with an arrow on that object type.
				if (hint_type == QuestObjectiveHint.HINT_TYPE_CO)
				{
					cityObject = currentMap.FindObjectOfType(CityObject.T_ANY_TYPE, hint.hint_on_co);
					UnityRuntimeServices.Update(enumerator, hint);
					if (RuntimeServices.EqualityOperator(cityObject, null))
					{
						GameGUI.ShowTutorialArrowShop(hint.hint_on_co);
						UnityRuntimeServices.Update(enumerator, hint);
						GameGUI.ShowShop();
					}
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_CO_MINIEVENT || hint_type == QuestObjectiveHint.HINT_TYPE_CO_MAPONLY)
				{
					cityObject = currentMap.FindObjectOfType(CityObject.T_ANY_TYPE, hint.hint_on_co);
					UnityRuntimeServices.Update(enumerator, hint);
					if (RuntimeServices.EqualityOperator(cityObject, null))
					{
						handled = false;
					}
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_CO_SHOP)
				{
					GameGUI.ShowTutorialArrowShop(hint.hint_on_co);
					UnityRuntimeServices.Update(enumerator, hint);
					GameGUI.ShowShop();
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_ITEM)
				{
					// With none of the item held, the hint is skipped so that a later hint can
					// guide the player.
					if (MainGame.player.resources.GetItemsCount(hint.hint_id) == 0)
					{
						handled = false;
					}
					else
					{
						GameGUI.ShowInventory(hint.hint_id);
						UnityRuntimeServices.Update(enumerator, hint);
					}
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_RUN_SCRIPT)
				{
					// The script runs and the engine is stepped once, but the loop goes on, so a
					// later hint can still add guidance.
					GameScriptEngine.ExecuteScriptByID(hint.hint_id);
					UnityRuntimeServices.Update(enumerator, hint);
					GameScriptEngine.Update();
					handled = false;
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_OFFER)
				{
					// When a sub id is given, the hint applies only while the current special
					// offer's id, turned into a string, equals it; with no current offer it is
					// skipped.
					if (hint.hint_sub_tid != string.Empty)
					{
						SpecialOffer currentSpecialOffer = MainGame.game_data.GetCurrentSpecialOffer();
						if (RuntimeServices.EqualityOperator(currentSpecialOffer, null) || RuntimeServices.op_Addition(currentSpecialOffer.id, string.Empty) != hint.hint_sub_tid)
						{
							handled = false;
						}
					}
					if (handled)
					{
						GameGUI.ShowTutorialArrowGUI("soffer");
						SpecialOfferDialog.default_soffer_id = hint.hint_tid;
						UnityRuntimeServices.Update(enumerator, hint);
					}
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_ACHIEVEMENT)
				{
					Achievements.qfind_arrow_at_ach = hint.hint_id;
					UnityRuntimeServices.Update(enumerator, hint);
					new Achievements(hint.hint_id);
					UnityRuntimeServices.Update(enumerator, hint);
				}
				else if (hint_type == QuestObjectiveHint.HINT_TYPE_URL)
				{
					// The objective is delayed before the URL opens, so the visit counts through
					// the quest system rather than at once.
					MainGame.player.quests.DelayQuestObjective(QuestObjective.ACT_GO_URL);
					UnityEngine.Application.OpenURL(hint.hint_tid);
					UnityRuntimeServices.Update(enumerator, hint);
				}
				if (handled)
				{
					break;
				}
			}
		}
		// The fallback stage runs only when hints is null or empty, so the hint stages above never
		// ran and cityObject is still null here.
		if ((RuntimeServices.EqualityOperator(hints, null) || hints.Count == 0) && !RuntimeServices.EqualityOperator(qo, null))
		{
			int type = qo.type;
			if (type == QuestObjective.ACT_USE_ITEM)
			{
				// This branch checks the count; the branches that index target_id[0] directly do
				// not.
				if (target_id.Count > 0)
				{
					GameGUI.ShowInventory(target_id[0]);
				}
			}
			else if (type == QuestObjective.ACT_REMOVE_JUNK)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_JUNK, target_id, new CallableFunc(a => CheckForOnlyUnlockedCOs((CityObject)a[0])));
			}
			else if (type == QuestObjective.ACT_SUPPLY_BUSINESS)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_PRODUCT, target_id);
			}
			else if (type == QuestObjective.ACT_BUY_EXPANSION)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_TERR_EXPANSION);
			}
			else if (type == QuestObjective.ACT_COLLECT_HOUSE_RENT)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_HOUSE, target_id);
			}
			else if (type == QuestObjective.ACT_COLLECT_BUSINESS)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_PRODUCT, target_id);
			}
			else if (type == QuestObjective.ACT_MOVE || type == QuestObjective.ACT_ROTATE)
			{
				GameGUI.edit_and_rotate_coid = target_id[0];
				GameGUI.ShowTutorialArrowGUI("edit_and_rotate");
			}
			else if (type == QuestObjective.ACT_UNCHARM)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_ANY_TYPE, target_id, new CallableFunc(a => CheckForOnlyCharmedCOs((CityObject)a[0])));
			}
			else if (type == QuestObjective.ACT_FINISH_BUILD)
			{
				cityObject = currentMap.FindObjectOfType(CityObject.T_ANY_TYPE, target_id, new CallableFunc(a => CheckForOnlyNotFinishedCOs((CityObject)a[0])));
				if (RuntimeServices.EqualityOperator(cityObject, null))
				{
					GameGUI.ShowTutorialArrowShop(target_id[0]);
					GameGUI.ShowShop();
				}
			}
			else if (type == QuestObjective.ACT_PLANT)
			{
				// plantIds starts empty and gets this one fixed id, so the farm search ignores
				// target_id.
				plantIds.Add(814);
				cityObject = currentMap.FindObjectOfType(CityObject.T_FARM, plantIds);
			}
			else if (type == QuestObjective.ACT_HAVE_POPULATION)
			{
				GameGUI.ShowTutorialArrowShop(-1);
			}
			else if (type == QuestObjective.ACT_PURCHASE)
			{
				new BankWindowNew();
			}
			else if (type == QuestObjective.ACT_HAVE_BUILDING || type == QuestObjective.ACT_PLACE_BUILDING || type == QuestObjective.ACT_HAVE_BUILDINGTYPE)
			{
				GameGUI.ShowTutorialArrowShop(target_id[0]);
				GameGUI.ShowShop();
			}
			else if (type == QuestObjective.ACT_HAVE_ITEM || type == QuestObjective.ACT_SPEND_ITEM)
			{
				GameItem item = MainGame.game_data.GetItem(target_id[0]);
				if (!RuntimeServices.EqualityOperator(item, null))
				{
					item.ShowHintCO();
				}
			}
			else if (type == QuestObjective.ACT_GET_SPONSORPAY_CRY)
			{
				GameGUI.ShowNotEnoughResDialog();
			}
			else if (type == QuestObjective.ACT_COLLECT_TAX)
			{
				GameGUI.ShowTutorialArrowGUI("castle_tax");
				// The object id here is fixed and does not come from target_id.
				cityObject = currentMap.FindObjectOfType(CityObject.T_ANY_TYPE, 15);
			}
			else if (type == QuestObjective.ACT_FINISH_COLLECTION)
			{
				CollectionsDialog.qfind_arrow_at_collection = target_id[0];
				new CollectionsDialog(target_id[0]);
			}
			else if (type == QuestObjective.ACT_FINISH_QUEST)
			{
				MainGame.game_data.GetQuest(target_id[0]);
			}
			else if (type == QuestObjective.ACT_TAKEPART_LEADER || type == QuestObjective.ACT_TAKEPLACE_LEADER)
			{
				if (GameGUI.leaderboard_icon_visible)
				{
					new LeaderboardDialog();
				}
			}
			else if (type == QuestObjective.ACT_MAKEORDER_LEADER)
			{
				if (GameGUI.leaderboard_icon_visible)
				{
					new LeaderboardDialog().OpenOrdersTab();
				}
			}
			else if (type == QuestObjective.ACT_SPIN || type == QuestObjective.ACT_CROWN)
			{
				GameGUI.ShowFortuneWheel();
			}
		}
		// Whichever stage found an object, the map is scrolled to it before its arrow is shown.
		if (!RuntimeServices.EqualityOperator(cityObject, null))
		{
			cityObject.ScrollMapToMe();
			cityObject.ShowTutorialArrow();
		}
		// These extra arrows do not depend on the stages above and are added even when hints were
		// handled.
		if (!RuntimeServices.EqualityOperator(qo, null) && qo.type == QuestObjective.ACT_FINISH_QUEST && qo.icon_tid == "castle")
		{
			GameGUI.ShowTutorialArrowGUI("castle_up");
			// Stored so that CastleBook can show an arrow on this button once it opens.
			CastleBook.show_tutorial_arrow_after_open = "castle_up_button";
		}
		if (!RuntimeServices.EqualityOperator(qo, null) && qo.type == QuestObjective.ACT_HAVE_STORAGE)
		{
			GameGUI.ShowTutorialArrowGUI("storage_up");
			CastleBook.show_tutorial_arrow_after_open = "storage_up_button";
		}
	}

	/// <summary>
	/// Filter for the uncharm objective: keeps only objects that are currently charmed.
	/// </summary>
	private static bool CheckForOnlyCharmedCOs(CityObject co)
	{
		return co.is_charmed;
	}

	/// <summary>
	/// Filter for junk removal: keeps only objects that IsObjectAvailable reports as available.
	/// </summary>
	private static bool CheckForOnlyUnlockedCOs(CityObject co)
	{
		return co.IsObjectAvailable();
	}

	/// <summary>
	/// Used with a T_POPHOUSE search; each candidate is cast to COPopHouse and its members are read
	/// directly.
	/// </summary>
	private static bool CheckForCOsWithMinievent(CityObject co)
	{
		bool ready = (co as COPopHouse).mini_event_ready;
		if (ready)
		{
			// Checked only for ready pop houses; the id is compared against the one OnHelp set
			// before the search.
			ready = (co as COPopHouse).cur_minievent.id == searching_minievent_id;
		}
		return ready;
	}

	/// <summary>
	/// Filter for the finish-build objective: keeps objects whose build is not yet ready.
	/// </summary>
	private static bool CheckForOnlyNotFinishedCOs(CityObject co)
	{
		return !co.is_build_ready;
	}

	/// <summary>
	/// Keeps objects whose build is ready, the opposite of CheckForOnlyNotFinishedCOs.
	/// </summary>
	public static bool CheckForOnlyFinishedCOs(CityObject co)
	{
		return co.is_build_ready;
	}

	public QFind()
	{
	}
}
