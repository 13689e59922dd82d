/*
 * Declares a static LogInEditor method that takes a string and performs no action.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GJDebug
{
	public static void LogInEditor (string s) {
	}

}
