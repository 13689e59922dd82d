using UnityEngine;

using Any.RepSys;
using System;

/// <summary>
/// Placeholder ID; replace with the real Unity Ads game ID before shipping.
/// </summary>
[System.Serializable]
public class VO_UnityAds :  VideoOfferSystem
{
	static string APP_ID = "YOUR_UNITY_ADS_APP_ID";
	static string ZONE = "rewardedVideoZone";
}
