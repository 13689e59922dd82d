/*
 * Static gift settings: a 86400-second period, 30 per day, a ready flag.
 */
using UnityEngine;
using System;

[Serializable]
public class GiftSystem
{
	[NonSerialized]
	public static int GIFT_PERIOD = 86400;
	
	[NonSerialized]
	public static int GIFT_PER_DAY = 30;
	[NonSerialized]
	public static bool ready_for_gift = false;
}
