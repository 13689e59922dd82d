/*
 * Holds one player's state for a single quest or achievement, mainly per-objective lists whose
 * slot i belongs to description.objectives[i]. The definition (QuestDescription) is found lazily
 * through GetDescription, which picks the achievement or quest table by is_achievments, so that
 * flag must be set before the first lookup. Constructors give each list one slot per objective and
 * may fill them from a key/value table. ToEncode writes the same keys back, leaving out default
 * values, while ToGJCode and FromGJCode use a '^'-separated string with '$' between list items.
 * CheckQuest, OnQuestComplete and GiveReward turn objective progress into special rules, rewards
 * and map or castle changes through MainGame.player.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorteNia.Utilities;
using UnityEngine;

[Serializable]
public class Quest
{
    public int id;

    /// <summary>
    /// Per-objective counters, indexed like description.objectives; DoneDonate stores
    /// QuestObjective.IS_DONATED in a slot instead of a count.
    /// </summary>
    public List<int> progress;

    public List<bool> shown_complete;

    [NonSerialized] public static int QUEST_REMIND_INTERVAL = 25;

    public bool is_read;

    public bool is_new;

    public bool is_finished;

    /// <summary>
    /// Timestamp compared against GJCommon.current_timestamp by QuestLocalTimeLeft; ToEncode leaves
    /// it out while it is 0.
    /// </summary>
    public int start_time;

    public bool just_given;

    public bool is_achievments;

    /// <summary>
    /// ach_ready and is_send_to_gc below are parallel to progress, one int per objective, and are
    /// saved only when some entry is non-zero.
    /// </summary>
    public List<int> ach_ready;

    public List<int> is_send_to_gc;

    [SerializeField]
    private int _icon_main;

    [NonSerialized]
    private QuestDescription _description;

    /// <summary>
    /// Checked by each constructor before it creates the lists; it is not serialized state the
    /// other members read.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// True only when the expansion, castle and offer markers are all -1; it reads _description
    /// directly, so the description must already be resolved.
    /// </summary>
    public virtual bool is_normal
    {
        get
        {
            bool result = _description.unlock_exp_id == -1;
            if (result)
            {
                result = _description.upgrade_castle_lvl == -1;
            }
            if (result)
            {
                result = _description.one_time_offers == -1;
            }
            return result;
        }
    }

    /// <summary>
    /// A global timer reports the description's own remaining lifetime, a local timer reports the
    /// per-player remainder, and any other timer type gives 0.
    /// </summary>
    public virtual int time_left
    {
        get
        {
            return _description.timer_type != QuestDescription.TIMER_GLOBAL
                ? _description.timer_type != QuestDescription.TIMER_LOCAL
                    ? 0
                    : QuestLocalTimeLeft()
                : _description.QuestLifeTimeLeft();
        }
    }

    public virtual QuestDescription description => GetDescription();

    /// <summary>
    /// The opposite of is_normal: true as soon as any of the three markers is not -1; it goes
    /// through the lazy description property.
    /// </summary>
    public virtual bool is_manually_complete_quest {
        get
        {
            bool result = description.unlock_exp_id != -1;
            if (!result)
            {
                result = description.upgrade_castle_lvl != -1;
            }
            if (!result)
            {
                result = description.one_time_offers != -1;
            }
            return result;
        }
    }

    public virtual int icon_main => _icon_main;

    /// <summary>
    /// Builds a quest from a saved table: "n" equal to 0 means new, matching ToEncode, which writes
    /// n=1 only for quests already seen. is_achievments is set before GetDescription so the right
    /// table is searched. If no description is found, the error is logged and the lists stay empty.
    /// </summary>
    public Quest(Dictionary<string, object> table, bool isAchievment)
    {
        if (!initialized)
        {
            progress = new List<int>();
            shown_complete = new List<bool>();
            is_new = true;
            ach_ready = new List<int>();
            is_send_to_gc = new List<int>();
            initialized = true;
        }
        id = DictionaryExtensions.GetInt(table, "id");
        is_new = DictionaryExtensions.GetInt(table, "n") == 0;
        is_read = DictionaryExtensions.GetInt(table, "r") == 1;
        is_finished = DictionaryExtensions.GetInt(table, "fin") == 1;
        is_achievments = isAchievment;
        _description = GetDescription();
        if (_description == null)
        {
            Debug.LogError("new Quest(" + id + ") - id not found");
            return;
        }

        // One zeroed slot per objective in all four lists, so every list has the same length.
        foreach (QuestObjective questObjective in CollectionViews.GetArray(_description.objectives))
        {
            progress.Add(0);
            ach_ready.Add(0);
            is_send_to_gc.Add(0);
            shown_complete.Add(false);
        }

        // Saved entries fill slots from index 0; extra entries are logged and skipped, and missing
        // ones stay 0. Example: two objectives and "pr" = [5,3,7] gives progress [5,3] and one
        // error for the 7.
        int num = 0;
        if (table.ContainsKey("pr"))
        {
            num = 0;
            int objectiveProgress;
            foreach (object obj2 in DictionaryExtensions.GetArray(table, "pr"))
            {
                objectiveProgress = Convert.ToInt32(obj2);
                if (num == progress.Count)
                {
                    Debug.LogError("Progresses more than objectives " + id);
                    continue;
                }

                progress[num++] = objectiveProgress;
            }
        }

        if (table.ContainsKey("sc"))
        {
            num = 0;
            int value;
            foreach (object obj3 in DictionaryExtensions.GetArray(table, "sc"))
            {
                value = Convert.ToInt32(obj3);
                // The bound uses progress.Count, which equals the length of the list being filled
                // because all four were grown in the same loop.
                if (num == progress.Count)
                {
                    Debug.LogError("shown_complete more than objectives " + id);
                    continue;
                }

                shown_complete[num++] = value == 1;
            }
        }

        if (table.ContainsKey("ar"))
        {
            num = 0;
            int objectiveProgress2;
            foreach (object obj4 in DictionaryExtensions.GetArray(table, "ar"))
            {
                objectiveProgress2 = Convert.ToInt32(obj4);
                if (num == progress.Count)
                {
                    Debug.LogError("ach_ready more than objectives " + id);
                    continue;
                }

                ach_ready[num++] = objectiveProgress2;
            }
        }

        if (table.ContainsKey("gc"))
        {
            num = 0;
            int objectiveProgress3;
            foreach (object obj5 in DictionaryExtensions.GetArray(table, "gc"))
            {
                objectiveProgress3 = Convert.ToInt32(obj5);
                if (num == progress.Count)
                {
                    Debug.LogError("is_send_to_gc more than objectives " + id);
                    continue;
                }

                is_send_to_gc[num++] = objectiveProgress3;
            }
        }

        // If "st" is absent, the current start_time (0 after construction) is kept.
        start_time = DictionaryExtensions.GetInt(table, "st", start_time);
    }

    /// <summary>
    /// Always searches the quest table, never achievements; is_achievments stays false here.
    /// </summary>
    public Quest(int quest_id)
    {
        if (!initialized)
        {
            progress = new List<int>();
            shown_complete = new List<bool>();
            is_new = true;
            ach_ready = new List<int>();
            is_send_to_gc = new List<int>();
            initialized = true;
        }
        id = quest_id;
        _description = MainGame.game_data.GetQuest(quest_id);
        if (_description == null)
        {
            Debug.LogError("new Quest(" + id + ") - id not found");
        }
        else
        {
            foreach (QuestObjective questObjective in CollectionViews.GetArray(_description.objectives))
            {
                progress.Add(0);
                ach_ready.Add(0);
                is_send_to_gc.Add(0);
                shown_complete.Add(false);
            }
        }
    }

    /// <summary>
    /// Leaves every list empty, which FromGJCode needs because it appends rather than overwrites.
    /// </summary>
    public Quest()
    {
        if (initialized)
        {
            return;
        }

        progress = new List<int>();
        shown_complete = new List<bool>();
        is_new = true;
        ach_ready = new List<int>();
        is_send_to_gc = new List<int>();
        initialized = true;
    }

    /// <summary>
    /// Takes the achievement flag from the description itself, so no lookup is needed.
    /// </summary>
    public Quest(QuestDescription quest_desc)
    {
        if (!initialized)
        {
            progress = new List<int>();
            shown_complete = new List<bool>();
            is_new = true;
            ach_ready = new List<int>();
            is_send_to_gc = new List<int>();
            initialized = true;
        }
        id = quest_desc.id;
        _description = quest_desc;
        is_achievments = quest_desc.is_achievment;
        foreach (QuestObjective questObjective in CollectionViews.GetArray(_description.objectives))
        {
            progress.Add(0);
            ach_ready.Add(0);
            is_send_to_gc.Add(0);
            shown_complete.Add(false);
        }
    }

    /// <summary>
    /// Returns false when the description's quest_time_ok is false or a local timer has run out. In
    /// that case it also calls ProcessRemoveQuestExpired, so the check can change the player's
    /// quest list.
    /// </summary>
    public virtual bool IsQuestLifeTimeOk()
    {
        bool result;
        if (!_description.quest_time_ok || (_description.timer_type == QuestDescription.TIMER_LOCAL &&
                                           QuestLocalTimeLeft() <= 0))
        {
            MainGame.player.quests.ProcessRemoveQuestExpired(this);
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Remaining time is the description's lifetime minus the time elapsed since start_time, with a
    /// floor of 0. Example: lifetime 3600 and start 1000 give 3100 at now=1500, and 0 (not -400) at
    /// now=5000.
    /// </summary>
    private int QuestLocalTimeLeft()
    {
        int num = _description.QuestLifeTimeLeft() -
                  (GJCommon.current_timestamp - start_time);
        if (num < 0)
        {
            num = 0;
        }

        return num;
    }

    /// <summary>
    /// Finds the objective by IsEqual and checks the first match against its progress slot; returns
    /// false if nothing matches.
    /// </summary>
    public virtual bool IsQuestObjectiveDone(QuestObjective q_obj)
    {
        for (int i = 0; i < _description.objectives.Count; i++)
        {
            if (!_description.objectives[i].IsEqual(q_obj))
            {
                continue;
            }

            return _description.objectives[i].CheckObjective(progress[i]);
        }

        return false;
    }

    /// <summary>
    /// Returns (current, target) for a matching objective, using GetCurrentProgress for x. The loop
    /// has no break, so the last match is used, and a zero vector is returned when nothing matches.
    /// </summary>
    public virtual Vector2 GetQuestObjectiveProgress(QuestObjective q_obj)
    {
        Vector2 vector = Vector2.zero;
        for (int i = 0; i < _description.objectives.Count; i++)
        {
            if (!_description.objectives[i].IsEqual(q_obj))
            {
                continue;
            }

            vector = new Vector2(_description.objectives[i].GetCurrentProgress(progress[i]),
                    _description.objectives[i].count);
        }

        return vector;
    }

    /// <summary>
    /// Produces the table form read by the first constructor. Each list is added only if one entry
    /// differs from its default. progress, ach_ready and is_send_to_gc go in as the list objects
    /// themselves, while shown_complete is converted to 0/1 ints.
    /// </summary>
    public virtual Dictionary<string, object> ToEncode()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("id", id);
        if (!is_new)
        {
            dictionary.Add("n", 1);
        }

        if (is_read)
        {
            dictionary.Add("r", 1);
        }

        if (is_finished)
        {
            dictionary.Add("fin", 1);
        }

        bool flag = false;
        bool flag2 = false;
        bool flag3 = false;
        bool flag4 = false;
        // The other three lists are indexed by progress positions, so each must be at least as
        // long as progress.
        for (int i = 0; i < progress.Count; i++)
        {
            if (!flag)
            {
                flag = progress[i] != 0;
            }

            if (!flag2)
            {
                flag2 = shown_complete[i];
            }

            if (!flag3)
            {
                flag3 = ach_ready[i] != 0;
            }

            if (!flag4)
            {
                flag4 = is_send_to_gc[i] != 0;
            }
        }

        if (flag)
        {
            dictionary.Add("pr", progress);
        }

        if (flag2)
        {
            List<int> list = new List<int>();
            foreach (bool shown in shown_complete)
            {
                list.Add(!shown ? 0 : 1);
            }

            dictionary.Add("sc", list);
        }

        if (flag3)
        {
            dictionary.Add("ar", ach_ready);
        }

        if (flag4)
        {
            dictionary.Add("gc", is_send_to_gc);
        }

        if (start_time != 0)
        {
            dictionary.Add("st", start_time);
        }

        return dictionary;
    }

    /// <summary>
    /// Writes ten '^'-separated fields in this order: id, new, read, finished, progress,
    /// shown_complete, is_achievments, ach_ready, is_send_to_gc, start_time. Example: id 12, new,
    /// progress [3,0], shown [false,true], other lists zero and start 0 gives
    /// "12^1^0^0^3$0^0$1^0^0$0^0$0^0".
    /// </summary>
    public virtual void ToGJCode(StringBuilder sb)
    {
        sb.Append(id);
        sb.Append("^");
        sb.Append(!is_new ? "0" : "1");
        sb.Append("^");
        sb.Append(!is_read ? "0" : "1");
        sb.Append("^");
        sb.Append(!is_finished ? "0" : "1");
        sb.Append("^");
        // The flag suppresses '$' before the first item; an empty list writes an empty field.
        bool flag = true;
        foreach (int num in CollectionViews.GetArray(progress))
        {
            if (!flag)
            {
                sb.Append("$");
            }

            flag = false;
            sb.Append(num);
        }

        sb.Append("^");
        flag = true;
        foreach (bool shown in CollectionViews.GetArray(shown_complete))
        {
            if (!flag)
            {
                sb.Append("$");
            }

            flag = false;
            sb.Append(!shown ? "0" : "1");
        }

        sb.Append("^");
        sb.Append(!is_achievments ? "0" : "1");
        sb.Append("^");
        flag = true;
        foreach (int num2 in CollectionViews.GetArray(ach_ready))
        {
            if (!flag)
            {
                sb.Append("$");
            }

            flag = false;
            sb.Append(num2);
        }

        sb.Append("^");
        flag = true;
        foreach (int num3 in CollectionViews.GetArray(is_send_to_gc))
        {
            if (!flag)
            {
                sb.Append("$");
            }

            flag = false;
            sb.Append(num3);
        }

        sb.Append("^");
        sb.Append(start_time);
    }

    /// <summary>
    /// Parses the ToGJCode layout by appending to the lists, so they should start empty. Empty
    /// items are skipped, so an empty field yields an empty list. Shorter strings are accepted:
    /// without field 6, is_achievments is kept; with fewer than eight fields, ach_ready and
    /// is_send_to_gc get one 0 per progress entry; start_time is read only when all ten fields
    /// exist.
    /// </summary>
    public virtual void FromGJCode(string input)
    {
        // "^"[0] passes the separator as a char to Split.
        string[] array = input.Split("^"[0]);
        id = int.Parse(array[0]);
        is_new = array[1] == "1";
        is_read = array[2] == "1";
        is_finished = array[3] == "1";
        string[] array2 = array[4].Split("$"[0]);
        string[] array3 = array2;
        int num;
        for (int i = 0; i < array3.Length; i++)
        {
            string text = array3[i];
            if (text.Length > 0)
            {
                num = int.Parse(text);
                progress.Add(num);
            }
        }

        array2 = array[5].Split("$"[0]);
        string[] array4 = array2;
        for (int j = 0; j < array4.Length; j++)
        {
            string text2 = array4[j];
            if (text2.Length > 0)
            {
                shown_complete.Add(text2 == "1");
            }
        }

        if (array.Length >= 7)
        {
            is_achievments = array[6] == "1";
        }

        if (array.Length >= 8)
        {
            array2 = array[7].Split("$"[0]);
            string[] array5 = array2;
            for (int k = 0; k < array5.Length; k++)
            {
                string text3 = array5[k];
                if (text3.Length > 0)
                {
                    ach_ready.Add(int.Parse(text3));
                }
            }

            array2 = array[8].Split("$"[0]);
            string[] array6 = array2;
            for (int l = 0; l < array6.Length; l++)
            {
                string text4 = array6[l];
                if (text4.Length > 0)
                {
                    is_send_to_gc.Add(int.Parse(text4));
                }
            }
        }
        else
        {
            for (int m = 0; m < progress.Count; m++)
            {
                ach_ready.Add(0);
                is_send_to_gc.Add(0);
            }
        }

        if (array.Length > 9)
        {
            start_time = int.Parse(array[9]);
        }
    }

    /// <summary>
    /// Asks each objective of the description to run its CheckMe.
    /// </summary>
    public virtual void CheckStartObjectives()
    {
        foreach (QuestObjective questObjective in CollectionViews.GetArray(description.objectives))
        {
            questObjective.CheckMe();
        }
    }

    /// <summary>
    /// The result is cached only when non-null, so a missing id is looked up again on every call.
    /// </summary>
    public virtual QuestDescription GetDescription()
    {
        if (_description == null)
        {
            if (is_achievments)
            {
                _description = MainGame.game_data.GetAch(id);
            }
            else
            {
                _description = MainGame.game_data.GetQuest(id);
            }
        }

        return _description;
    }

    /// <summary>
    /// Auto quests pass at once without running special rules. Otherwise every objective must pass
    /// its check against its progress slot. Non-manual quests run ActSpecialRules here, and manual
    /// ones run them in OnQuestComplete instead.
    /// </summary>
    public virtual bool CheckQuest(Player player)
    {
        if (description.is_auto)
        {
            return true;
        }

        for (int i = 0; i < description.objectives.Count; i++)
        {
            if (!description.objectives[i].CheckObjective(progress[i]))
            {
                return false;
            }
        }

        if (!is_manually_complete_quest)
        {
            ActSpecialRules();
        }

        return true;
    }

    public virtual void OnQuestComplete()
    {
        if (is_manually_complete_quest)
        {
            ActSpecialRules();
        }
    }

    /// <summary>
    /// Hands each objective its own progress slot, by index.
    /// </summary>
    public virtual void ActSpecialRules()
    {
        for (int i = 0; i < description.objectives.Count; i++)
        {
            description.objectives[i].ActSpecialRules(progress[i]);
        }
    }

    public virtual bool IsObjectiveReady(int i)
    {
        return description.objectives[i].CheckObjective(progress[i]);
    }

    /// <summary>
    /// Marks one objective as donated, plays the donate sound, and refreshes the quest dialog only
    /// while one is open.
    /// </summary>
    public virtual void DoneDonate(int obj_n)
    {
        progress[obj_n] = QuestObjective.IS_DONATED;
        Sound.Play(Sound.SND_QUEST_DONATE);
        if (QuestDialog.me != null)
        {
            QuestDialog.me.FillDialogWithQuest();
        }
    }

    /// <summary>
    /// Nothing runs while MainGame.game_starting is set. Otherwise it fires the taken triggers,
    /// places the expansion orb, and queues the one-time offer window through WindowStacker when
    /// the quest has one.
    /// </summary>
    public virtual void OnQuestAdded(Player from)
    {
        if (!MainGame.game_starting)
        {
            from.triggers.CheckGameTrigger(GameTrigger.TR_QUEST_TAKEN, id);
            from.triggers.CheckGameTrigger(GameTrigger.TR_LANGUAGE_SPECICIFIC_QUEST_TAKEN);
            CheckForExpansionOrb();
            if (description.one_time_offers != -1)
            {
                WindowStacker.OpenWindow(new CallableAction(ShowOneOfferDialog));
            }
        }
    }

    public virtual void OnQuestAdded()
    {
        OnQuestAdded(MainGame.player);
    }

    public virtual void ShowOneOfferDialog()
    {
        OneTimeOfferDialog.OpenWindow(this);
    }

    /// <summary>
    /// Acts only when unlock_exp_id is positive: it finds that expansion on the current map and
    /// shows a still "new_territory_orb" bubble, with an "i_" prefix on retina phones. A current
    /// map that is not a PlayerMap throws; a missing expansion is only logged.
    /// </summary>
    public virtual void CheckForExpansionOrb()
    {
        if (description == null)
        {
            Debug.LogError("CheckForExpansionOrb error: quest id = " + id + " not found!");
        }
        else if (description.unlock_exp_id > 0)
        {
            PlayerMap playerMap = MainGame.player.GetCurrentMap() as PlayerMap;
            if (playerMap == null)
            {
                throw new Exception("OnQuestAdded error: player map is null!");
            }

            COExpansion expansionCo = playerMap.GetCenterExpansionCO(_description.unlock_exp_id);
            if (expansionCo == null)
            {
                Debug.LogError("CheckForExpansionOrb error: quest id = " + id + ", COExpansion is null");
                return;
            }

            expansionCo.SetBubble(
                (!GlobalPrefs.retina_phone ? string.Empty : "i_") + "new_territory_orb",
                -100f);
            expansionCo.bubble_spr.transform.localPosition = new Vector3(0f, -150f, -200f);
            expansionCo.bubble_weaving = false;
        }
    }

    /// <summary>
    /// Removes the unlocked expansion and reports it as a bought-expansion objective. It then
    /// starts any castle upgrade from one level below the target: upgrade_castle_lvl 4 sets
    /// cur_castle_lvl to 3 and calls StartCastleUpgrade(3, 4). Finally it adds the reward resources
    /// and refreshes the header.
    /// </summary>
    public virtual void GiveReward()
    {
        if (_description.unlock_exp_id > 0)
        {
            MainGame.player.GetCurrentMap().RemoveExpansion(_description.unlock_exp_id);
            MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_BUY_EXPANSION,
                _description.unlock_exp_id);
        }

        if (_description.upgrade_castle_lvl != -1)
        {
            MainGame.player.cur_castle_lvl = _description.upgrade_castle_lvl - 1;
            MainGame.me.StartCastleUpgrade(_description.upgrade_castle_lvl - 1,
                _description.upgrade_castle_lvl);
            CastleBook.SetCastleUpgradeQuestDone(false);
        }

        MainGame.player.AddRes(_description.reward, false);
        GameGUI.UpdateHeaderStats();
    }

    /// <summary>
    /// With several objectives it returns the index of the first one not ready (so 2 when the first
    /// two are done), or 3 when all are ready. A single-objective achievement gives -1 if it is not
    /// ready and 4 if it is.
    /// </summary>
    public virtual int GetAchStars()
    {
        for (int i = 0; i < description.objectives.Count; i++)
        {
            if (!IsObjectiveReady(i))
            {
                if (description.objectives.Count > 1)
                {
                    return i;
                }

                return -1;
            }
        }

        return description.objectives.Count > 1 ? 3 : 4;
    }

    /// <summary>
    /// Returns raw progress and target of the first objective not ready, or of the last objective
    /// once all are ready; unlike GetQuestObjectiveProgress it does not pass through
    /// GetCurrentProgress.
    /// </summary>
    public virtual Vector2 GetAchProgres()
    {
        for (int i = 0; i < description.objectives.Count; i++)
        {
            if (!IsObjectiveReady(i))
            {
                return new Vector2(progress[i],
                    description.objectives[i].count);
            }
        }

        return new Vector2(progress[description.objectives.Count - 1],
            description.objectives[description.objectives.Count - 1].count);
    }
}
