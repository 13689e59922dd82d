using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest window (scene "quest"): the quest's name, text and icon, one row ("quest_obj") per
/// objective with its progress and a "find" button (QFind.OnHelp), the reward, and a bottom button
/// that hands the quest in when it is completed by hand (expansion, castle upgrade). An unfinished
/// objective with a price has a "btn_buy" that pays the price in its stead. With the quest wheel
/// on, "btn_prev"/"btn_next" step through the quests of the quest bar.
/// </summary>
[Serializable]
public class QuestDialog : BigDialog
{
	[NonSerialized] public static QuestDialog me;
	[NonSerialized] public static bool dlg_visible;

	[NonSerialized] public static int ITEMS_X = 30;
	[NonSerialized] public static int ITEMS_Y = 160;
	[NonSerialized] public static int ITEM_HEIGHT = 70;

	[NonSerialized] private static SOLRADORScene item_prefab;

	public Quest quest;
	protected bool use_quest_wheel = true;
	protected List<SOLRADORScene> items = new List<SOLRADORScene>();
	private SOLRADORElement back;
	private int qfind_row = -1;

	public QuestDialog(QuestIcon icon) : this(icon.quest)
	{
	}

	public QuestDialog(Quest q)
	{
		if (me != null)
			me.CloseImmidiate();
		me = this;
		quest = q;
		OnConstructed();

		DrawScene("quest", false);
		if (scene == null)
			return;
		back = scene.GetElementByName("back");
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("quest_obj");

		scene.AddListener("bottom_btn", new CallableAction(OnBottomButtonPressed));
		scene.AddListener("btn_prev", new CallableAction(OnPrevQuest));
		scene.AddListener("btn_next", new CallableAction(OnNextQuest));

		quest.is_read = true;
		quest.is_new = false;

		FillQuestWithCur();
		Refresh();
		StartAppearAnimation();
		dlg_visible = true;
	}

	public static void SetQuestIconSpr(exSprite spr, string icon_name)
	{
		SOLRADOREngine.atlas_dict.SetSprite(spr, icon_name);
	}

	/// <summary>
	/// Draws the current quest: texts, reward and one row per objective.
	/// </summary>
	public virtual void FillDialogWithQuest()
	{
		if (scene == null || quest == null || quest.description == null)
			return;
		QuestDescription d = quest.description;

		scene.GetElementByName("txt_header").SetText(GJL.L(d.name));
		scene.GetElementByName("txt_desc").SetText(GJL.L(d.main_text));
		if (d.icon_tid != null && d.icon_tid != string.Empty)
			scene.GetElementByName("icon").SetSprite(d.icon_tid);

		int left = quest.time_left;
		scene.GetElementByName("txt_timer").visible = left > 0;
		if (left > 0)
			scene.GetElementByName("txt_timer").SetText(GameGUI.FormatTime(left));

		if (d.reward != null)
			d.reward.DrawOnDialog(scene, false, true);

		bool wheel = use_quest_wheel && QuestBar.icons.Count > 1;
		scene.GetElementByName("btn_prev").visible = wheel;
		scene.GetElementByName("btn_next").visible = wheel;

		foreach (SOLRADORScene s in items)
		{
			scene.UnlinkScene(s);
			SOLRADOREngine.RemoveScene(s);
		}
		items.Clear();

		for (int i = 0; i < d.objectives.Count; i++)
		{
			SOLRADORScene s = item_prefab.Clone();
			items.Add(s);
			scene.LinkScene(s);
			SOLRADOREngine.DrawScene(s, back.x + ITEMS_X + GetItemsXOffset(), back.y + ITEMS_Y + i * ITEM_HEIGHT, 0.5f);
			s.UpdatePosition();
			s.CopyIndexCacheToPrefabScene(item_prefab);
			FillItem(s, i);
		}
	}

	private void FillItem(SOLRADORScene s, int n)
	{
		QuestObjective qo = quest.description.objectives[n];
		bool done = quest.IsObjectiveReady(n);
		Vector2 pr = quest.GetQuestObjectiveProgress(qo);

		s.temp_id = n;
		s.GetElementByName("txt").SetText(GJL.L(qo.text));
		s.GetElementByName("txt_progress").SetText((done ? pr.y : Mathf.Min(pr.x, pr.y)) + "/" + pr.y);
		if (qo.icon_tid != null && qo.icon_tid != string.Empty)
			s.GetElementByName("icon").SetSprite(qo.icon_tid);
		// A 64 px item or a 96 px building is drawn at the icon's size, as a 48 px resource, within its row, its count beside it.
		SOLRADORElement icon = s.GetElementByName("icon");
		icon.spr.scale = Vector2.one * ((float)icon.width / icon.spr.width);
		s.GetElementByName("done").visible = done;
		s.GetElementByName("info").visible = !done;
		s.AddListener("info", new CallableAction(delegate { OnFindPressed(n); }));
		bool priced = !done && qo.price != null && !qo.price.IsResEmpty();
		s.GetElementByName("btn_buy").visible = priced;
		s.GetElementByName("txt_price").visible = priced;
		if (priced)
			s.GetElementByName("txt_price").SetText(GJL.CHAR_CRI + " " + qo.price.cri);
		s.AddListener("btn_buy", new CallableAction(delegate { OnBuyPressed(n); }));
	}

	/// <summary>
	/// An unfinished objective bought for its price: it counts as done (Quest.DoneDonate), and the
	/// quest is handed in when that was its last objective.
	/// </summary>
	private void OnBuyPressed(int n)
	{
		if (!dialog_shown)
			return;
		Quest q = quest;
		MainGame.player.SpendRes(new StatCriSpend("quest_" + q.id + "_" + n, 1), q.description.objectives[n].price, new CallableAction(delegate
		{
			q.DoneDonate(n);
			MainGame.player.SetDirty();
			if (q.is_manually_complete_quest)
				Refresh();
			else
				TryToCompleteQuest();
		}));
	}

	private void OnFindPressed(int n)
	{
		if (!dialog_shown)
			return;
		QuestObjective qo = quest.description.objectives[n];
		if (qfind_row == n)
		{
			qfind_row = -1;
			GameGUI.HideAllTutorialArrows();
		}
		DoClose();
		QFind.OnHelp(qo, qo.hints, qo.target_id);
	}

	/// <summary>
	/// The row scene of objective n (the tutorial arrow points at its "info" button).
	/// </summary>
	public virtual SOLRADORScene GetItem(int n)
	{
		if (n < 0 || n >= items.Count)
			return null;
		return items[n];
	}

	/// <summary>
	/// The tutorial waits for the "find" button of row n.
	/// </summary>
	public virtual void SetQFindMode(int n)
	{
		qfind_row = n;
	}

	protected virtual void Refresh()
	{
		// Quests handed in by hand show the button once their objectives are met; the others
		// complete by themselves.
		ShowBottomButton(quest.is_manually_complete_quest && quest.CheckQuest(MainGame.player));
	}

	protected virtual void ShowBottomButton(bool show)
	{
		if (scene == null)
			return;
		scene.GetElementByName("bottom_btn").visible = show;
		scene.GetElementByName("bottom_btn_txt").visible = show;
		if (show)
			scene.GetElementByName("bottom_btn_txt").SetText(GJL.L("QUEST_COMPLETE_BTN"));
	}

	protected virtual void ShowBottomButton(bool show, string txt)
	{
		ShowBottomButton(show);
		if (scene != null && show)
			scene.GetElementByName("bottom_btn_txt").SetText(txt);
	}

	protected virtual void OnBottomButtonPressed()
	{
		TryToCompleteQuest();
	}

	/// <summary>
	/// Hands the quest in when its objectives are met: what they ask is spent and the reward paid
	/// (PlayerQuests.ProcessRemoveQuestAndComplete). Otherwise the rows are redrawn.
	/// </summary>
	protected virtual void TryToCompleteQuest()
	{
		if (!dialog_shown || quest == null)
			return;
		if (quest.CheckQuest(MainGame.player))
		{
			Quest q = quest;
			DoClose();
			MainGame.player.quests.ProcessRemoveQuestAndComplete(q);
		}
		else
		{
			FillDialogWithQuest();
			Refresh();
		}
	}

	protected virtual void FillQuestWithCur()
	{
		FillDialogWithQuest();
	}

	protected virtual float GetItemsXOffset()
	{
		return 0;
	}

	protected virtual void OnConstructed()
	{
	}

	private void OnPrevQuest()
	{
		SwitchQuest(-1);
	}

	private void OnNextQuest()
	{
		SwitchQuest(1);
	}

	private void SwitchQuest(int dir)
	{
		if (!dialog_shown || QuestBar.icons.Count == 0)
			return;
		int n = 0;
		for (int i = 0; i < QuestBar.icons.Count; i++)
		{
			if (QuestBar.icons[i].quest == quest)
				n = i;
		}
		n = (n + dir + QuestBar.icons.Count) % QuestBar.icons.Count;
		quest = QuestBar.icons[n].quest;
		quest.is_read = true;
		quest.is_new = false;
		FillQuestWithCur();
		Refresh();
	}

	public virtual void OnMouseDown()
	{
	}

	public virtual void DoClose()
	{
		Close();
	}

	public override void Close()
	{
		base.Close();
		dlg_visible = false;
	}

	/// <summary>
	/// Removes the window at once, without the closing animation.
	/// </summary>
	private void CloseImmidiate()
	{
		dialog_shown = true;
		closing_window = false;
		CloseDone();
	}

	protected override void CloseDone()
	{
		if (quest != null && quest.description != null && quest.description.reward != null && scene != null)
			quest.description.reward.RestoreDrawOnDialog(scene);
		base.CloseDone();
		items.Clear();
		dlg_visible = false;
		if (me == this)
			me = null;
	}
}
