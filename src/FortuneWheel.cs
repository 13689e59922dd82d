/*
 * Runs a fortune wheel dialog with eight prize slots and a five-step crown prize line. The
 * constructor builds the scene from the player's wheel variant. The static Update then drives
 * DoUpdate, which turns the wheel through the GJInertia ring_pos, redraws slot positions and calls
 * OnSpinStopped once the inertia settles. A spin costs a free spin from unistorage or crystals,
 * and DoSpin first simulates it with EstimateWheel, shifting the start one slot when a crown is
 * predicted but the chance roll fails. Landing on a crown starts a flight animation that, when
 * finished, awards the next prize-line entry and advances fortune_wheel_in_row, wrapping after
 * five.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FortuneWheel : BigDialog
{
	/// <summary>
	/// Current open instance; the static Update forwards to it and Close clears it.
	/// </summary>
	[NonSerialized]
	public static FortuneWheel me;

	[NonSerialized]
	public static int RADIUS = 120;

	[NonSerialized]
	public static bool visible;

	private List<SOLRADORElement> ics_back;

	private List<SOLRADORElement> ics_icon;

	/// <summary>
	/// Wheel angle in degrees; slot i sits at ring_pos.pos + 45*i, and GetCurrentItem reads the
	/// winning slot from it.
	/// </summary>
	private GJInertia ring_pos;

	/// <summary>
	/// True from DoSpin until OnSpinStopped; blocks new spins, buying and closing meanwhile.
	/// </summary>
	private bool spin_started;

	private SOLRADORElement circle;

	private SOLRADORElement crown;

	/// <summary>
	/// True while the crown flies to the prize line; DoUpdate skips wheel movement during the
	/// flight.
	/// </summary>
	private bool flying;

	private Vector2 flying_src;

	private Vector2 flying_dest;

	/// <summary>
	/// Flight progress from 0 to 1, raised by 0.04 per DoUpdate, so a flight takes about 25
	/// updates.
	/// </summary>
	private float flying_s;

	/// <summary>
	/// Last slot seen under the pointer; a change plays the click sound, and since GetCurrentItem
	/// never returns -1 the first reading always clicks.
	/// </summary>
	private int cur_item;

	private FortuneWheelVariantData wheel;

	[NonSerialized]
	private static int RING_POS_STEP = 45;

	public FortuneWheel()
	{
		ics_back = new List<SOLRADORElement>();
		ics_icon = new List<SOLRADORElement>();
		ring_pos = new GJInertia(0.35f);
		flying_src = Vector2.zero;
		flying_dest = Vector2.zero;
		cur_item = -1;
		if (BankWindowNew.visible)
		{
			CloseImmidiate();
		}
		FortuneWheel.visible = true;
		FortuneWheel.me = this;
		this.DrawScene("fortune_wheel");
		ics_back.Clear();
		ics_icon.Clear();
		Debug.Log((object)(("variant: ") + (MainGame.player.fortune_wheel_variant)));
		// Variant data supplies items, eight slot ids where 0 means a crown, and chance, the crown
		// odds indexed by the current in-row count.
		this.wheel = MainGame.game_data.fortune_wheels[MainGame.player.fortune_wheel_variant];
		// Scene slots are named 1 to 8 but stored at index i-1; an item of 0 shows the crown
		// sprite instead of a resource icon.
		for (int i = 1; i <= 8; i = checked(i + 1))
		{
			ics_back.Add(scene.GetElementByName(("ic_") + i));
			ics_icon.Add(scene.GetElementByName(("i_") + i));
			if (wheel.items[checked(i - 1)] == 0)
			{
				scene.GetElementByName(("i_") + i).SetSprite("fortune_crown");
				continue;
			}
			GameRes gameRes = new GameRes(wheel.items[checked(i - 1)], 1);
			scene.GetElementByName(("i_") + i).SetSprite(((GameResDescription)gameRes.GetResourcesDescription()[0]).icon);
		}
		ring_pos.SetQuant((float)FortuneWheel.RING_POS_STEP);
		// Random start angle, a whole number from 0 to 359, since the int overload excludes its
		// upper bound.
		ring_pos.SetPosImmidiate((float)UnityEngine.Random.Range(0, 360));
		ring_pos.decay = 0.98f;
		scene.AddListener("icon", new CallableAction(OnSpinPressed));
		scene.AddListener("btn_left", new CallableAction(BuyTotalFreeSpin));
		scene.GetElementByName("txt_spin").SetText(GJL.L("FW_SPIN"));
		UpdateSpinPriceText();
		circle = scene.GetElementByName("circle");
		crown = scene.GetElementByName("crown");
		scene.GetElementByName("txt_left").SetText(GJL.L("FW_BUY_TOTAL_SPIN"));
		RedrawBottomPrizeLine();
		crown.visible = false;
	}

	private void RedrawBottomPrizeLine()
	{
		for (int i = 1; i <= 5; i = checked(i + 1))
		{
			GameRes gameRes = new GameRes(MainGame.game_data.fortune_prize_line[checked(i - 1)], 1);
			scene.GetElementByName(("i_price_") + i).SetSprite(((GameResDescription)gameRes.GetResourcesDescription()[0]).icon);
			scene.GetElementByName(("txt_price_") + i).SetText(GJL.L(((GameResDescription)gameRes.GetResourcesDescription()[0]).name));
			// Slot i counts as earned when i-1 is below the in-row count; e.g. with
			// fortune_wheel_in_row = 2, slots 1 and 2 get the full crown and opaque icon, slots 3
			// to 5 the dim crown and half alpha.
			bool num = (Convert.ToInt32(i - 1) < MainGame.player.fortune_wheel_in_row);
			scene.GetElementByName(("crown_") + i).SetSprite((!num) ? "fortune_crown_01" : "fortune_crown");
			scene.GetElementByName(("i_price_") + i).spr.color = new Color(1, 1, 1, (!num) ? 0.5f : 1);
		}
	}

	private static int GetTotalFreeSpinPrice()
	{
		// Price grows with each bought permanent spin: total_freespins defaults to 1, so the first
		// purchase costs prices[0]; past the list's end the last price repeats, e.g. count 7 with
		// three prices uses prices[2].
		int num = MainGame.player.unistorage.GetIntValueOrDefault("total_freespins", 1);
		int num2 = checked(num - 1);
		if (Convert.ToInt32(num2) >= MainGame.game_data.fortune_spin_prices.Count)
		{
			num2 = checked(MainGame.game_data.fortune_spin_prices.Count - 1);
		}
		return MainGame.game_data.fortune_spin_prices[num2];
	}

	private void BuyTotalFreeSpin()
	{
		if (!spin_started)
		{
			// Confirming runs the crystal payment; the close function reopens the wheel.
			new SimpleWindow(GJL.L("BUY_FW_TOTALSPIN_HDR"), GJL.L("BUY_FW_TOTALSPIN_TXT"), GJL.L("BUY_FW_TOTALSPIN_BTN"), new CallableAction(DoBuyTotalFreeSpinSpendRes), true, false, new CallableAction(GameGUI.ShowFortuneWheel));
			SimpleWindow.me.SetCri(GetTotalFreeSpinPrice(), GJL.L("BUY_FW_TOTALSPIN_B_HDR"));
		}
	}

	private static void DoBuyTotalFreeSpinSpendRes()
	{
		// The sixth GameRes argument is the crystal cost, and the stat label carries the count the
		// purchase will reach; DoBuyTotalFreeSpin is the callback run after payment.
		MainGame.player.SpendRes(new StatCriSpend("CrystalsSpent:Spin_Wheel_Forever", ("buytotalfreespin_") + (MainGame.player.unistorage.GetIntValueOrDefault("total_freespins", 1) + 1), 1), new GameRes(0, 0, 0, 0, 0, GetTotalFreeSpinPrice()), DoBuyTotalFreeSpin);
	}

	private static void DoBuyTotalFreeSpin()
	{
		// Raises both the permanent total, which sets the next purchase price, and the current
		// free spin count; both are stored as strings.
		int intValueOrDefault = MainGame.player.unistorage.GetIntValueOrDefault("total_freespins", 1);
		MainGame.player.unistorage.SetValue("total_freespins", intValueOrDefault + 1 + string.Empty);
		MainGame.player.unistorage.SetValue("free_spins", checked(MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 1) + 1) + string.Empty);
		// Closing the confirm window opens the wheel again (its close function).
		if (SimpleWindow.me != null)
			SimpleWindow.me.CloseImmidiate();
		else
			GameGUI.ShowFortuneWheel();
	}

	private void UpdateSpinPriceText()
	{
		// With free spins left the tape shows the free and total counts; otherwise it shows the
		// crystal price, with the line break doubled under the minimalistic HUD.
		if (MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 0) > 0)
		{
			scene.GetElementByName("txt_tape").SetText(GJL.L("FW_FREE_SPINS", MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 0), MainGame.player.unistorage.GetIntValueOrDefault("total_freespins", 1)));
		}
		else
		{
			string text = "\n";
			if (MainGame.prefs.minimalistic_hud)
			{
				text = text + text;
			}
			scene.GetElementByName("txt_tape").SetText(GJL.L("FW_SPIN_PRICE") + text + MainGame.game_data.fortune_price);
		}
		// The crystal icon appears only when no free spin is left.
		scene.GetElementByName("tape_cri").visible = (MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 0) == 0);
		this.UpdateFreeSpinTimer();
	}

	private void OnSpinPressed()
	{
		if (!spin_started && !flying)
		{
			// A free spin is used before crystals, and the lowered count is written before DoSpin
			// so the tape updates at once; a paid spin starts only through the SpendRes callback.
			int intValueOrDefault = MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 0);
			if (intValueOrDefault > 0)
			{
				MainGame.player.unistorage.SetValue("free_spins", checked(intValueOrDefault - 1) + string.Empty);
				this.UpdateSpinPriceText();
				DoSpin();
				GJStats.LogCustomEvent("Free_Wheel_Spin");
				return;
			}
			GameRes cri = new GameRes(0, 0, 0, 0, 0, MainGame.game_data.fortune_price);
			MainGame.player.SpendRes(new StatCriSpend("CrystalsSpent:Spin_Wheel", "fortunespin", 1), cri, DoSpin);
		}
	}

	private int EstimateWheel(float force)
	{
		// Runs the whole spin ahead: kicks, steps the inertia until Update reports it stopped,
		// reads the slot, then restores the angle. DoSpin kicks with the same force from the same
		// or a shifted angle, relying on this to predict the outcome.
		float pos = ring_pos.pos;
		ring_pos.Kick(force);
		while (ring_pos.Update())
		{
		}
		int currentItem = this.GetCurrentItem();
		spin_started = false;
		ring_pos.SetPosImmidiate(pos);
		return currentItem;
	}

	private void DoSpin()
	{
		// Force is a whole number from 8 to 19.
		float num = UnityEngine.Random.Range(8, 20);
		int num2 = this.EstimateWheel(num);
		if (wheel.items[num2] == 0)
		{
			// A predicted crown is kept only if a roll from 1 to 99 is within chance*100; e.g.
			// chance 0.3 keeps it for rolls up to 30, while higher rolls move the start one slot
			// (45 degrees) so the wheel stops on a neighbour.
			float num3 = UnityEngine.Random.Range(1, 100);
			Debug.LogWarning((object)(("Estimated CROWN! c = ") + num3 + (", chance = ") + wheel.chance[MainGame.player.fortune_wheel_in_row]));
			if (!(num3 <= (double)(wheel.chance[MainGame.player.fortune_wheel_in_row] * 100)))
			{
				ring_pos.SetPosImmidiate(ring_pos.pos + (float)FortuneWheel.RING_POS_STEP);
				Debug.Log((object)"Do magic");
			}
		}
		else
		{
			GameRes gameRes = new GameRes(wheel.items[num2], 1);
			Debug.LogWarning((object)(("Estimated: ") + ((GameResDescription)gameRes.GetResourcesDescription()[0]).name));
		}
		ring_pos.Kick(num);
		spin_started = true;
		// The permanent-spin button stays hidden until OnSpinStopped shows it again.
		scene.GetElementByName("btn_left").visible = false;
	}

	public virtual void CloseImmidiate()
	{
		Close();
		CloseDone();
	}

	public override void Close()
	{
		// Closing is ignored while the wheel turns or a crown flies, so a result is never dropped unpaid.
		if (!spin_started && !flying)
		{
			this.OnSpinStopped();
			FortuneWheel.visible = false;
			base.Close();
			FortuneWheel.me = null;
			GameScriptEngine.TextIDEvent("fortuneclose");
		}
	}

	private void RedrawWheel()
	{
		// Without a scene there are no elements to place, so the dialog closes instead.
		if (scene == null)
		{
			Close();
			return;
		}
		int num = 0;
		checked
		{
			while (num < 8)
			{
				// Slot num sits at pos + 45*num degrees on a circle of RADIUS; e.g. pos 0 and num
				// 2 give 90 degrees, an offset of 0 horizontally and 120 vertically.
				float num2 = (ring_pos.pos + 45 * num) / 180f * (float)Math.PI;
				ics_back[num].spacing_hor = Mathf.Cos(num2) * FortuneWheel.RADIUS;
				ics_back[num].spacing_vert = Mathf.Sin(num2) * FortuneWheel.RADIUS;
				num++;
			}
			scene.UpdatePosition();
		}
	}

	private int GetCurrentItem()
	{
		// Maps the angle to the slot under the pointer, with 0.4 biasing the truncation. E.g. pos
		// 90: 8 - 2 - 0.4 = 5.6, cast to 5, minus 1 gives slot 4. A negative pos keeps its sign
		// under %, which the wrap corrects: pos -90 gives 9, then 8, then 0.
		int num = (int)(7 - (ring_pos.pos % 360f / FortuneWheel.RING_POS_STEP + 0.4f) + 1);
		int num2 = checked(num - 1);
		if ((num = num2) < 0)
		{
			checked
			{
				num += 8;
			}
		}
		if (num >= 8)
		{
			num -= 8;
		}
		return num;
	}

	private void OnSpinStopped()
	{
		// Does nothing unless a spin was running, and clears the flag so each spin pays out once.
		if (spin_started)
		{
			Sound.StopWheelSound();
			Debug.Log((object)"OnSpinStopped");
			spin_started = false;
			scene.GetElementByName("btn_left").visible = true;
			int currentItem = this.GetCurrentItem();
			SOLRADORElement solraDorElement = ics_icon[currentItem];
			Particles.NewQuestIconPuff((solraDorElement.spr.transform.position.x + solraDorElement.width / 2) / GlobalPrefs.retina_factor, (solraDorElement.spr.transform.position.y - solraDorElement.height / 2) / GlobalPrefs.retina_factor);
			// A crown starts the flight toward crown_(in_row + 1), and its prize-line reward waits
			// for DoUpdate to end the flight; any other item is granted at once.
			if (wheel.items[currentItem] == 0)
			{
				flying = true;
				flying_s = 0f;
				flying_src = solraDorElement.spr.transform.position;
				flying_dest = scene.GetElementByName("crown_" + checked(MainGame.player.fortune_wheel_in_row + 1)).spr.transform.position;
				crown.visible = true;
				crown.spr.transform.position = flying_src;
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_CROWN, -1);
			}
			else
			{
				GameRes gameRes = new GameRes(wheel.items[currentItem], 1);
				gameRes.ProcessDropInvisible();
				gameRes.ShowPopUpText(new Vector2(solraDorElement.spr.transform.position.x + solraDorElement.spr.width / 2, solraDorElement.spr.transform.position.y), true, gameRes.IsAutoUseItem());
			}
			Sound.Play(Sound.SND_COLLECT_DROP_XP);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_SPIN, -1);
		}
	}

	private void UpdateFreeSpinTimer()
	{
		if (scene == null)
		{
			return;
		}
		if (MainGame.player.unistorage.GetIntValueOrDefault("free_spins", 0) > 0)
		{
			scene.GetElementByName("txt_timer").SetText(string.Empty);
		}
		else
		{
			// Counts down to local midnight with hours unpadded: at 14:05:30 it shows 9:54:29.
			int num = checked(23 - DateTime.Now.Hour);
			int num2 = checked(59 - DateTime.Now.Minute);
			int num3 = checked(59 - DateTime.Now.Second);
			scene.GetElementByName("txt_timer").SetText(num + ":" + ((num2 >= 10) ? string.Empty : "0") + num2 + ":" + ((num3 >= 10) ? string.Empty : "0") + num3);
		}
	}

	private void DoUpdate()
	{
		if (scene == null)
		{
			FortuneWheel.me = null;
			FortuneWheel.visible = false;
		}
		else
		{
			this.UpdateFreeSpinTimer();
			// While the crown flies the wheel does not move; x and y are eased separately from
			// source to destination.
			if (flying)
			{
				flying_s = flying_s + 0.04f;
				float easedParameter = GJTween.GetEasedParameter(2, 1.11f, flying_src.x, flying_dest.x, flying_s);
				Vector3 position = crown.spr.transform.position;
				position.x = easedParameter;
				crown.spr.transform.position = position;
				float easedParameter2 = GJTween.GetEasedParameter(2, 1.11f, flying_src.y, flying_dest.y, flying_s);
				Vector3 position2 = crown.spr.transform.position;
				position2.y = easedParameter2;
				crown.spr.transform.position = position2;
				if (flying_s < 1f)
				{
					return;
				}
				// On arrival the slot is lit, fortune_prize_line[in_row] is granted, then in_row
				// advances; after the fifth crown it wraps to 0 and the whole line is redrawn
				// dimmed.
				scene.GetElementByName("crown_" + (MainGame.player.fortune_wheel_in_row + 1)).SetSprite("fortune_crown");
				SOLRADORElement elementByName = scene.GetElementByName("i_price_" + (MainGame.player.fortune_wheel_in_row + 1));
				elementByName.spr.color = new Color(1f, 1f, 1f, 1f);
				Particles.NewQuestIconPuff((elementByName.spr.transform.position.x + elementByName.width / 2) / GlobalPrefs.retina_factor, (elementByName.spr.transform.position.y - elementByName.height / 2) / GlobalPrefs.retina_factor);
				Sound.Play(Sound.SND_COLLECT_DROP_XP);
				GameRes gameRes = new GameRes(MainGame.game_data.fortune_prize_line[MainGame.player.fortune_wheel_in_row], 1);
				gameRes.ProcessDropInvisible();
				gameRes.ShowPopUpText(new Vector2(elementByName.spr.transform.position.x + elementByName.spr.width / 2, elementByName.spr.transform.position.y), true, gameRes.IsAutoUseItem());
				MainGame.player.fortune_wheel_in_row = checked(MainGame.player.fortune_wheel_in_row + 1);
				if (MainGame.player.fortune_wheel_in_row >= 5)
				{
					MainGame.player.fortune_wheel_in_row = 0;
					this.RedrawBottomPrizeLine();
				}
				crown.visible = false;
				flying = false;
				return;
			}
			// Update returns true while the wheel still moves; once it returns false with
			// spin_started set, the spin is finished and paid out.
			if (ring_pos.Update())
			{
				this.RedrawWheel();
				if (cur_item != this.GetCurrentItem())
				{
					cur_item = this.GetCurrentItem();
					Sound.PlayWheelClick();
				}
				return;
			}
			if (spin_started)
			{
				this.OnSpinStopped();
			}
		}
	}

	/// <summary>
	/// Forwards to the open instance, or just clears visible when none is open.
	/// </summary>
	public static void Update()
	{
		if (me == null)
		{
			FortuneWheel.visible = false;
		}
		else
		{
			me.DoUpdate();
		}
	}

	public static void BlinkUpdate()
	{
	}

	protected override void ShowDone()
	{
		base.ShowDone();
		// The script event fires only after the dialog has finished showing.
		GameScriptEngine.TextIDEvent("fortunewindow");
	}
}
