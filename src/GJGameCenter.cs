/*
 * Keeps a static GJCommon.Function field that is null by default; ReportAchievement has an empty
 * body.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GJGameCenter
{
	public GJGameCenter() {
	}

	public static GJCommon.Function additional_gc_initer = null;
	
	public static void ReportAchievement(string id, int percent) {
	}
}
