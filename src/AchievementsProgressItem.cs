/*
 * Holds one achievement's progress and round-trips it through a colon-separated text record: id,
 * state, percent, then uploaded written as 1 or 0.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementsProgressItem {
	public int id = 0;
	public int state = 0;
	public float percent = 0;
	public bool uploaded = false;
	
	public string ToGJCode() {
		return id+":"+state+":"+percent+":"+(uploaded ? "1" : "0");
	}
	
	public void FromGJCode(string s) {
		if(s == string.Empty) return;
		
		string[] split = s.Split(':');
		if(split.Length < 3) {
			Debug.LogError("AchievementsProgressItem.FromGJCode error: " + s);
			return;
		}
		id = int.Parse(split[0]);
		state = int.Parse(split[1]);
		percent = float.Parse(split[2]);
		// A three-field record still parses, with uploaded left false.
		uploaded = (split.Length > 3 && split[3] == "1");
	}
}
