/*
 * Maps the four diagonal facing codes 0–3 to three things: a sprite-name prefix, a one-step offset
 * in isometric grid coordinates, and a screen-space offset with a 2:1 width-to-height ratio. All
 * the helpers are static and share the DIR_ constants. A code that matches none of them gives an
 * empty prefix or a zero vector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GJIsoMovingChar
{
	[System.NonSerialized]
	public static int DIR_UL = 0;
	[System.NonSerialized]
	public static int DIR_UR = 1;
	[System.NonSerialized]
	public static int DIR_DR = 2;
	[System.NonSerialized]
	public static int DIR_DL = 3;

	public static string GetDirectionPrefix(int direction)
	{
		string n = string.Empty;
		if (direction == DIR_DL) n = "dl";
		else if (direction == DIR_DR) n = "dr";
		else if (direction == DIR_UL) n = "ul";
		else if (direction == DIR_UR) n = "ur";
		return n;
	}

	public static Vector2 GetIsometricDirVector(int direction)
	{
		Vector2 v = Vector2.zero;
		// Wraps a single step out of range: 5 becomes 1 (DIR_UR, giving (-1,0)) and -1 becomes 3.
		// A code still out of range after one wrap, such as 9, falls through to a zero vector.
		if (direction > 3) direction-=4;
		else if (direction < 0) direction+=4;
		if (direction == DIR_DL) v = new Vector2(1,0);
		else if (direction == DIR_DR) v = new Vector2(0,1);
		else if (direction == DIR_UL) v = new Vector2(0,-1);
		else if (direction == DIR_UR) v = new Vector2(-1,0);
		return v;
	}

	public static Vector2 GetScreenDirVector(int direction)
	{
		Vector2 v = Vector2.zero;
		// Unlike the grid version, this does no wrapping, so any code outside 0–3 gives a zero
		// vector.
		if (direction == DIR_DL) v = new Vector2(-2,-1);
		else if (direction == DIR_DR) v = new Vector2(2,-1);
		else if (direction == DIR_UL) v = new Vector2(-2,1);
		else if (direction == DIR_UR) v = new Vector2(2,1);
		return v;
	}
}
