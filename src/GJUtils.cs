/*
 * Reports the managed heap's allocated bytes through GC.GetTotalMemory, without forcing a
 * collection.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;
using System;

public class GJUtils
{
	public GJUtils() {
		
	}
	
	public static long GetFreeMemory() {
		return System.GC.GetTotalMemory(false);
	}
}
