using UnityEngine;

using Any.RepSys;
using System;

/// <summary>
/// Placeholder key; replace with the real Supersonic app key before the provider can initialize.
/// </summary>
[System.Serializable]
public class VO_SuperSonic :  VideoOfferSystem
{
	static string appKey = "YOUR_SUPERSONIC_APP_KEY";
}
