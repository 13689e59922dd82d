/*
 * Describes a set of item ids traded in for a reward. Exchange builds a cost of one unit per
 * listed id and asks the player to spend it, passing TradeCollection as the callback. That
 * callback reports progress on both the any-collection and this-collection quest objectives, then
 * adds the reward even past capacity.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemsCollection {
	
	public List<int> items = new List<int>();
	
	public GameRes reward = new GameRes();
	public string icon;
	public string rew_name;
	public string name;
	public int id;
	
	[System.NonSerialized]
	public bool all_ingr_available = true;

	public virtual void  Exchange (){
		var needn = new GameRes();
		foreach (int id in items.ToArray()) {
			needn.AddItem(new ItemsCount(id, 1));
		}

		MainGame.player.SpendRes(null, needn, TradeCollection);
	}

	public virtual GameRes ToGameRes(){
		var grInstance = new GameRes();
		foreach (int id in items.ToArray()) {
			grInstance.AddItem(new ItemsCount(id, 1));
		}
		return grInstance;
	}
	
	void  TradeCollection (){
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_ANY_COLLECTION, -1);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_COLLECTION, this.id);
		MainGame.player.AddResOverCap(this.reward);
	}
}
