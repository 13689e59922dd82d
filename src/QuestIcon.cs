/*
 * Holds the sprites for one quest icon and keeps its timer display in step with the quest.
 * UpdateTimerGfx hides the timer when the quest has no timer type and otherwise shows the
 * formatted time left, and DestroyTag hides any attached tag.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[System.Serializable]
public class QuestIcon {
	public GameObject go;
	public exSprite spr;

	public GameObject back_go;
	public exSprite back_spr;

	public GameObject timer_go;
	public exSprite timer_spr;
	public GJTextField timer_txt;

	/// <summary>
	/// Caches whether the timer renderers are on, so they are only switched when the state changes.
	/// It starts true, so the first update of an untimed quest hides them.
	/// </summary>
	private bool timer_visible = true;

	public QuestIconTag tag;

	public Quest quest;

	public bool is_on_screen;

	public virtual void UpdateTimerGfx ()
	{
		// Icons without timer objects skip all timer handling.
		if ((timer_go == null) || (RuntimeServices.EqualityOperator(timer_txt, null))) {
			return;
		}
		if (quest.description.timer_type == QuestDescription.TIMER_NONE) {
			if (timer_visible) {
				timer_visible = timer_go.GetComponent<Renderer>().enabled = timer_txt.go.GetComponent<Renderer>().enabled = false;
			}
			return;
		}
		if (!timer_visible) {
			timer_visible = timer_go.GetComponent<Renderer>().enabled = timer_txt.go.GetComponent<Renderer>().enabled = true;
		}
		timer_txt.text = GameGUI.FormatTime(quest.time_left);
	}

	public virtual void DestroyTag ()
	{
		if (!RuntimeServices.EqualityOperator(tag, null)) {
			tag.Hide();
		}
	}
}
