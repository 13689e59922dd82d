using System;
using System.Collections.Generic;

/// <summary>
/// The player's payer group, which offers, presets and leaderboards are aimed at (their
/// pay_groups). It is kept in the player's unistorage ("payment_flag") and only rises.
/// </summary>
public static class PaymentFlag
{
	public static int P_NONE = 0;
	public static int P_SMALL = 1;
	public static int P_MIDDLE = 2;
	public static int P_BIG = 3;

	public static List<int> ALL_FLAGS = new List<int>() { P_NONE, P_SMALL, P_MIDDLE, P_BIG };

	public static int GetCurentFlag()
	{
		if (MainGame.player == null)
			return P_NONE;
		return MainGame.player.unistorage.GetIntValueOrDefault("payment_flag", P_NONE);
	}

	public static void SetFlag(int flag)
	{
		if (flag <= GetCurentFlag())
			return;
		MainGame.player.unistorage.SetValue("payment_flag", flag.ToString());
		MainGame.player.SetDirty();
		StatEngine.SendPaymentFlag();
	}
}
