/*
 * Pairs a friends_count value with a GameRes reward.
 */
using UnityEngine;
using System;

[Serializable]
public class FriendsReward
{
	public int friends_count; 
	public GameRes reward;
}
