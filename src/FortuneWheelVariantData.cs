/*
 * Holds a level range from lvl_min to lvl_max, plus lists of items and chances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class FortuneWheelVariantData
{
	public int lvl_min;
	public int lvl_max;
	public List<int> items;
	public List<float> chance; //which chance to get item

	public FortuneWheelVariantData ()
	{
		items = new List<int>();
		chance = new List<float>();
	}
}
