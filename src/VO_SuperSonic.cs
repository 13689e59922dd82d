/*
 * Wires a video ad service into VideoOfferSystem: Show stores the callback in cf, then plays an ad
 * with an empty zone.
 */
using UnityEngine;

using Any.RepSys;
using System;

[System.Serializable]
public class VO_SuperSonic :  VideoOfferSystem
{
	static string appKey = "YOUR_SUPERSONIC_APP_KEY";

	public override void Init()
	{
		VideoAds.Init(appKey);
	}

	public override bool IsAvailable()
	{
		return VideoAds.IsReady(appKey);
	}

	public override void Show(Boo.Lang.ICallable callback)
	{
		cf = callback;
		VideoAds.Show(appKey, string.Empty, OnVideoFinished);
	}
}
