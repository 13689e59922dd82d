/*
 * Keeps a list of quest presets, turns it to and from a semicolon-separated string, and reconciles
 * it with incoming game presets. AddFromPresets adds presets it has not seen and re-dates known
 * ones whose dates moved far enough, passing each through OnQuestPresetChange. That handler either
 * restarts the matching player quest and redraws the quest bar, or drops the preset from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class NoBalanceQuests {
	
	public List<PresetsQuest>quests;
	
	private List<PresetsQuest>quests_to_start;
	
	public NoBalanceQuests() {
		quests = new List<PresetsQuest>();
		quests_to_start = new List<PresetsQuest>();
	}
	
	/// <summary>
	/// Builds the string by concatenation, adding ';' only once res is non-empty, so an empty list
	/// yields an empty string.
	/// </summary>
	public virtual string ToGJCode() {
        string res = string.Empty;
        foreach (PresetsQuest q in CollectionViews.GetArray<PresetsQuest>(quests))
        {
            if (res != string.Empty)
            {
                res += ";";
            }
            res += q.ToGJCode();
        }
        return res;
    }
    /// <summary>
    /// Appends into the caller's builder instead of returning a string; the first flag keeps ';'
    /// out before the first item.
    /// </summary>
    public virtual void ToGJCode(StringBuilder sb)
    {
        bool first = true;
        foreach (PresetsQuest q in CollectionViews.GetArray<PresetsQuest>(quests))
        {
            if (!first)
            {
                sb.Append(";");
            }
            q.ToGJCode(sb);
            first = false;
        }
    }
	
	/// <summary>
	/// Existing entries are cleared first; empty segments are skipped, so "a;;b" or a trailing ';'
	/// still yields two presets, and empty input yields an empty list.
	/// </summary>
	public virtual void FromGJCode (string input) {
		quests.Clear();
        string[] items = input.Split(';');
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].Length == 0)
            {
                continue;
            }
            PresetsQuest nbq_new = new PresetsQuest();
            nbq_new.FromGJCode(items[i]);
            quests.Add(nbq_new);
        }

    }
	
	/// <summary>
	/// Linear search returning the first preset with this id, or null when none matches.
	/// </summary>
	public virtual PresetsQuest GetNBQuest (int id) {
		foreach (var p in CollectionViews.GetArray<PresetsQuest>(quests))
        {
            if (p.quest_id == id)
            {
                return p;
            }
        }
        return null;
    }
	
	/// <summary>
	/// Nothing happens when the game data has no quest with this id.
	/// </summary>
	public virtual void OnQuestPresetChange (PresetsQuest nb_q) {
		var game_quest = MainGame.game_data.GetQuest(nb_q.quest_id);
        if (game_quest != null)
        {
            if (!MainGame.player.quests.IsQuestActive(nb_q.quest_id) && game_quest.is_ready_to_start) {


                // Expired and done records are cleared so the quest can be added again.
                MainGame.player.quests.quest_expired.Remove(nb_q.quest_id);
                MainGame.player.quests.quest_done.Remove(nb_q.quest_id);
                if (!MainGame.player.quests.IsQuestActive(nb_q.quest_id))
			{ Debug.LogWarning("Add Preset Quest");
                    MainGame.player.quests.AddQuestByID(nb_q.quest_id);
                }
                QuestBar.Redraw();

            }
            else {
                // Callers iterate a copy from CollectionViews.GetArray, so removing here while AddFromPresets
                // loops over presets does not disturb that loop.
                quests.Remove(nb_q);
            }
        }
    }
	
	public virtual void AddFromPresets (List<GamePresets>p_list) {
		Debug.Log("AddFromPresets");
		quests_to_start.Clear();
        foreach (var p in CollectionViews.GetArray<GamePresets>(p_list))
        {
            if (!p.IsTargetLocaleOk())
            {
                continue;
            }
            PresetsQuest nb_q = GetNBQuest(p.quest_id);
            if (nb_q == null)
            {
                Debug.Log("Preset " + p.quest_id + " is new");
                // A new preset is stored before the handler runs, which may remove it at once if
                // its quest cannot start.
                nb_q = new PresetsQuest(p);
                quests.Add(nb_q);
                OnQuestPresetChange(nb_q);
                continue;

            }
            // Dates are compared in tens. For a stored start of 1000 and an incoming start of 1500
            // with equal ends, the sum is 50 and nothing changes; an incoming start of 3000 gives
            // 200, which exceeds 100 and triggers the update.
            int chkSumm = (int)(Mathf.Abs(Mathf.Ceil(nb_q.start_date / 10) - Mathf.Ceil(p.start_date / 10)) + Mathf.Abs(Mathf.Ceil(nb_q.end_date / 10) - Mathf.Ceil(p.end_date / 10)));
            Debug.Log("Check Summ = " + chkSumm);
            if (chkSumm > 100)
            {
                nb_q.start_date = (int)p.start_date;
                nb_q.end_date = (int)p.end_date;
                OnQuestPresetChange(nb_q);
            }
        }
    }
	

}
