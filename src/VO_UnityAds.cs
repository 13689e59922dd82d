/*
 * Same pattern keyed by APP_ID, except Show plays the ZONE placement.
 */
using UnityEngine;

using Any.RepSys;
using System;

[System.Serializable]
public class VO_UnityAds :  VideoOfferSystem
{
	static string APP_ID = "YOUR_UNITY_ADS_APP_ID";
	static string ZONE = "rewardedVideoZone";

	public override void Init()
	{
		VideoAds.Init(APP_ID);
	}

	public override bool IsAvailable()
	{
		return VideoAds.IsReady(APP_ID);
	}

	public override void Show(Boo.Lang.ICallable callback)
	{
		// cf must be set before the ad starts, because OnVideoFinished reads it and then clears
		// it.
		cf = callback;
		VideoAds.Show(APP_ID, ZONE, OnVideoFinished);
	}
}
