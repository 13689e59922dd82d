/*
 * Draws the "rate_us" dialog and sets up its elements from an optional GamePresets. A null preset,
 * or the plain or version rate preset, gives like and dislike buttons; the five-star preset shows
 * a reward item and a single rate button. Each handler stores the build version under the
 * "rate_us" PlayerPrefs key, closes the dialog and delays the rate-us quest objective. It then
 * opens the store URL or composes a feedback email, and the reward path first grants the preset's
 * bonus item. The static me points at the open dialog until CloseDone clears it and the preset.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[System.Serializable]
public class RateUs : BigDialog {
	[NonSerialized]
	public static RateUs me;

	public GamePresets rate_preset;

	public RateUs (GamePresets preset)
	{
		// The scene must be drawn before any element lookups below.
		base.DrawScene("rate_us");
		me = this;
		// Kept for OnRateAndReward, which reads the bonus item from it.
		rate_preset = preset;
		if (RuntimeServices.EqualityOperator(preset, null)) {
			SetDefoult();
		}
		else {
			SetByPreset(preset);
		}
	}

	private void SetDefoult ()
	{
		// The like/dislike layout hides the reward elements and the single rate button.
		SOLRADORElement scene = base.scene.GetElementByName("rew_back");
		SOLRADORElement scene2 = base.scene.GetElementByName("rew_item");
		SOLRADORElement scene3 = base.scene.GetElementByName("rew_txt");
		bool flag = false;
		bool visible = flag;
		scene3.visible = flag;
		bool visible2 = visible;
		bool visible3 = visible2;
		scene2.visible = visible2;
		scene.visible = visible3;
		SOLRADORElement scene4 = this.scene.GetElementByName("rate_btn");
		SOLRADORElement scene5 = this.scene.GetElementByName("rate_txt");
		bool flag2 = false;
		bool visible4 = flag2;
		scene5.visible = flag2;
		scene4.visible = visible4;
		this.scene.GetElementByName("header").SetText(GJL.L("RATE_HDR"));
		this.scene.GetElementByName("dislike_txt").SetText(GJL.L("RATE_DISLIKE_BTN"));
		this.scene.GetElementByName("like_txt").SetText(GJL.L("RATE_LIKE_BTN"));
		this.scene.GetElementByName("main_txt").SetText(GJL.L("RATE_MAIN_TXT"));
		this.scene.GetElementByName("second_txt").SetText(GJL.L("RATE_SECOND_TXT"));
		int num = 1;
		// Hides star1 through star5.
		for (; num < 6; num = num + 1) {
			this.scene.GetElementByName(RuntimeServices.op_Addition("star", (object)num)).visible = false;
		}
		this.scene.AddListener("like_btn", new SOLRADORScene.Listener(OnLike));
		this.scene.AddListener("dislike_btn", new SOLRADORScene.Listener(OnDislike));
	}

	private void SetByPreset (GamePresets preset)
	{
		int type = preset.type;
		// Any other preset type leaves the scene as drawn, with no texts set and no listeners
		// added.
		if (type == GamePresets.PRESET_TYPE_RATE) {
			SetDefoult();
		}
		else if (type == GamePresets.PRESET_TYPE_RATE_5STAR) {
			// The five-star layout hides the like/dislike buttons and labels and the second text,
			// and leaves rate_btn and rate_txt visible.
			SOLRADORElement scene = base.scene.GetElementByName("like_btn");
			SOLRADORElement scene2 = base.scene.GetElementByName("dislike_btn");
			SOLRADORElement scene3 = base.scene.GetElementByName("like_txt");
			SOLRADORElement scene4 = base.scene.GetElementByName("dislike_txt");
			bool flag = false;
			bool visible = flag;
			scene4.visible = flag;
			bool visible2 = visible;
			bool visible3 = visible2;
			scene3.visible = visible2;
			bool visible4 = visible3;
			bool visible5 = visible4;
			scene2.visible = visible4;
			scene.visible = visible5;
			base.scene.GetElementByName("second_txt").visible = false;
			base.scene.GetElementByName("main_txt").SetText(GJL.L("RATE_REW_MAIN_TXT"));
			base.scene.GetElementByName("rew_txt").SetText(GJL.L("RATE_REW_ITEM"));
			base.scene.GetElementByName("header").SetText(GJL.L("RATE_REW_HDR"));
			base.scene.AddListener("rate_btn", new SOLRADORScene.Listener(OnRateAndReward));
			// Needs preset.rate_item to be set.
			base.scene.GetElementByName("rew_item").SetSprite(preset.rate_item.icon);
			base.scene.GetElementByName("rate_txt").SetText(GJL.L("RATE_BTN"));
		}
		else if (type == GamePresets.PRESET_TYPE_RATE_VERSION) {
			// The version preset reuses the default layout and listeners, then replaces three
			// texts.
			SetDefoult();
			base.scene.GetElementByName("header").SetText(GJL.L("RATE_VERSION_HDR"));
			base.scene.GetElementByName("main_txt").SetText(GJL.L("RATE_MAIN_VERSION_TXT"));
			base.scene.GetElementByName("second_txt").SetText(GJL.L("RATE_SECOND_VERSION_TXT"));
		}
	}

	private void OnLike ()
	{
		// Adding an empty string turns the build version into the stored string.
		PlayerPrefs.SetString("rate_us", RuntimeServices.op_Addition((object)AssetsVer.BUILD_VERSION, string.Empty));
		base.Close();
		MainGame.player.quests.DelayQuestObjective(QuestObjective.ACT_RATE_US);
		Application.OpenURL(GamePreferences.GAME_STORE_URL);
	}

	private void OnDislike ()
	{
		PlayerPrefs.SetString("rate_us", RuntimeServices.op_Addition((object)AssetsVer.BUILD_VERSION, string.Empty));
		base.Close();
		MainGame.player.quests.DelayQuestObjective(QuestObjective.ACT_RATE_US);
		MainGame.player.ComposeEmail("Feedback");
	}

	private void OnRateAndReward ()
	{
		// The reward is granted before Close, because CloseDone clears rate_preset.
		GameRes obj = new GameRes(rate_preset.rate_bonus_item, 1);
		MainGame.player.AddRes(obj);
		PlayerPrefs.SetString("rate_us", RuntimeServices.op_Addition((object)AssetsVer.BUILD_VERSION, string.Empty));
		base.Close();
		MainGame.player.quests.DelayQuestObjective(QuestObjective.ACT_RATE_US);
		Application.OpenURL(GamePreferences.GAME_STORE_URL);
	}

	public static void ShowRateUs (object obj)
	{
		// An argument that is not a GamePresets becomes null and gets the default layout.
		new RateUs(obj as GamePresets);
	}

	public static void ShowRateUsNull ()
	{
		new RateUs(null);
	}

	protected override void CloseDone ()
	{
		base.CloseDone();
		me = null;
		rate_preset = null;
	}
}
