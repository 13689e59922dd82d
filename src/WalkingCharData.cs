/*
 * Serializable walking-character record whose constructor starts target_co as an empty list rather
 * than null.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class WalkingCharData 
{
	public int  id;
	public List<int>  target_co;
	public float  speed;
	public WalkingCharData()
	{
		target_co = new List<int>();
	}
}
