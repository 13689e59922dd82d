// Stand-in for the Play expansion-file (OBB) downloader plugin: expansion files are looked for in
// Application.persistentDataPath/obb. Nothing is downloaded: the game's data ships whole here.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	/// <summary>The main expansion file in expansionFilePath, or null when there is none.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "main.*.obb");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return Find(expansionFilePath, "patch.*.obb");
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: nothing to download");
	}

	static string Find(string folder, string pattern)
	{
		if (!Directory.Exists(folder))
			return null;
		string[] files = Directory.GetFiles(folder, pattern);
		return files.Length == 0 ? null : files[0];
	}
}
