using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Common clock, formatting and device helpers of the GJ framework. The tick and timestamp fields
/// are read many times a frame and refreshed once a frame by UpdateTicks.
/// </summary>
public static class GJCommon
{
	public delegate void Function();

	public static float ticks_in_seconds;
	public static int current_timestamp;
	public static long current_timestamp_milliseconds;

	public static bool PVR_SUPPORTED = false;
	public static bool USE_ETC_TEXTURES = false;
	public static string DEFAULT_SHADER_NAME = "ex2D/Alpha Blended";

	public static void UpdateTicks()
	{
		ticks_in_seconds = GetTicksInSeconds();
		current_timestamp_milliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		current_timestamp = (int)(current_timestamp_milliseconds / 1000);
	}

	public static float GetTicksInSeconds()
	{
		return Time.realtimeSinceStartup;
	}

	public static int GetNowTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static string GetDeviceUniqueID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static byte[] StringToByteArray(string str)
	{
		return Encoding.UTF8.GetBytes(str);
	}

	/// <summary>
	/// Groups the thousands with spaces: 1234567 becomes "1 234 567".
	/// </summary>
	public static string FormatInt(int n)
	{
		return n.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture).Replace(',', ' ');
	}

	/// <summary>
	/// The two largest units that apply, each followed by its label: "1d. 2hr", "5min 3sec".
	/// </summary>
	public static string FormatTime(int secs, string days_str, string hours_str, string mins_str, string secs_str)
	{
		if (secs < 0)
			secs = 0;
		int d = secs / 86400;
		int h = secs % 86400 / 3600;
		int m = secs % 3600 / 60;
		int s = secs % 60;
		if (d > 0)
			return d + days_str + " " + h + hours_str;
		if (h > 0)
			return h + hours_str + " " + m + mins_str;
		if (m > 0)
			return m + mins_str + " " + s + secs_str;
		return s + secs_str;
	}

	/// <summary>
	/// Covers a width x height area (size.x, size.y) with squares whose sides are taken from
	/// sizes, largest first: cell by cell, row by row, each free cell starts the largest square
	/// that fits in the area without overlapping. Cells no square fits stay uncovered. The
	/// squares are given relative to the area's corner.
	/// </summary>
	public static List<Rect> FillRectWithSquares(List<int> sizes, Vector2 size)
	{
		List<Rect> result = new List<Rect>();
		int w = (int)size.x;
		int h = (int)size.y;
		if (w <= 0 || h <= 0)
			return result;
		List<int> sorted = new List<int>(sizes);
		sorted.Sort();
		sorted.Reverse();
		bool[,] used = new bool[w, h];
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				if (used[x, y])
					continue;
				foreach (int s in sorted)
				{
					if (s <= 0 || x + s > w || y + s > h || !IsFree(used, x, y, s))
						continue;
					for (int j = y; j < y + s; j++)
						for (int i = x; i < x + s; i++)
							used[i, j] = true;
					result.Add(new Rect(x, y, s, s));
					break;
				}
			}
		}
		return result;
	}

	private static bool IsFree(bool[,] used, int x, int y, int s)
	{
		for (int j = y; j < y + s; j++)
			for (int i = x; i < x + s; i++)
				if (used[i, j])
					return false;
		return true;
	}
}
