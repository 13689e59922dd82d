using System;
using System.IO;
using System.Text;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// The player's save on the device and in Google Play Games' saved games. The device save is the
/// text of Player.SAVE_KEY in PlayerPrefs, which Player.DeserializeAndLoad reads. The frequent
/// saves during play only set it; a sync save (on pause, exit, restore) also writes PlayerPrefs
/// to disk and a copy to the save file under the data folder, so the file tells a first launch
/// from one after a session has ended. The Play Games save (the cloud storage data as JSON) is
/// read once per sign-in by GpgsGetSave and is then in GpgsSavedGame.
/// </summary>
public class SaveManager
{
	public static string SAVE_FILE_NAME = "player_data.sav";
	public static string GPGS_SAVE_NAME = "player_data";

	private string file_path;

	/// <summary>
	/// Set once GpgsGetSave has an answer, also when there is no save or the read failed
	/// (GpgsSavedGame is then empty); the cloud storage check waits for it.
	/// </summary>
	public bool IsGpgsSavedGameLoaded { get; private set; }

	public string GpgsSavedGame { get; private set; }

	public SaveManager(string folder)
	{
		file_path = folder + SAVE_FILE_NAME;
		GpgsSavedGame = string.Empty;
	}

	public virtual bool IsSaveFileExists()
	{
		return File.Exists(file_path);
	}

	/// <summary>
	/// Makes data the player's save in PlayerPrefs, where the next start loads it from. sync also
	/// writes PlayerPrefs to disk and the save file.
	/// </summary>
	public virtual void SaveToFile(string data, bool sync)
	{
		PlayerPrefs.SetString(Player.SAVE_KEY, data);
		if (!sync)
			return;
		PlayerPrefs.Save();
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file_path));
			string tmp = file_path + ".tmp";
			File.WriteAllText(tmp, data, Encoding.UTF8);
			if (File.Exists(file_path))
				File.Delete(file_path);
			File.Move(tmp, file_path);
		}
		catch (Exception e)
		{
			Debug.LogError("SaveManager: save file not written: " + e.Message);
		}
	}

	/// <summary>
	/// Reads the Play Games save of the signed-in player into GpgsSavedGame.
	/// </summary>
	public virtual void GpgsGetSave()
	{
		IsGpgsSavedGameLoaded = false;
		ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
		if (client == null)
		{
			Debug.Log("[gpgs] SaveManager: saved games not available");
			OnGpgsSaveRead(string.Empty);
			return;
		}
		client.OpenWithAutomaticConflictResolution(GPGS_SAVE_NAME, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, delegate(SavedGameRequestStatus status, ISavedGameMetadata game)
		{
			if (status != SavedGameRequestStatus.Success)
			{
				Debug.LogWarning("[gpgs] SaveManager: open failed: " + status);
				OnGpgsSaveRead(string.Empty);
				return;
			}
			client.ReadBinaryData(game, delegate(SavedGameRequestStatus read_status, byte[] data)
			{
				if (read_status != SavedGameRequestStatus.Success || data == null)
				{
					Debug.LogWarning("[gpgs] SaveManager: read failed: " + read_status);
					OnGpgsSaveRead(string.Empty);
					return;
				}
				OnGpgsSaveRead(Encoding.UTF8.GetString(data));
			});
		});
	}

	private void OnGpgsSaveRead(string data)
	{
		GpgsSavedGame = data;
		IsGpgsSavedGameLoaded = true;
		Debug.Log("[gpgs] SaveManager: saved game loaded, " + data.Length + " chars");
	}

	/// <summary>
	/// Writes data as the Play Games save. done runs when the write has ended, also when it failed
	/// or the player is not signed in (which is logged).
	/// </summary>
	public virtual void GpgsSave(string data, Action done)
	{
		ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
		if (client == null)
		{
			Debug.Log("[gpgs] SaveManager: saved games not available, not saved");
			if (done != null)
				done();
			return;
		}
		client.OpenWithAutomaticConflictResolution(GPGS_SAVE_NAME, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, delegate(SavedGameRequestStatus status, ISavedGameMetadata game)
		{
			if (status != SavedGameRequestStatus.Success)
			{
				Debug.LogWarning("[gpgs] SaveManager: open for save failed: " + status);
				if (done != null)
					done();
				return;
			}
			SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
				.WithUpdatedDescription("Saved " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"))
				.Build();
			client.CommitUpdate(game, update, Encoding.UTF8.GetBytes(data), delegate(SavedGameRequestStatus commit_status, ISavedGameMetadata saved)
			{
				if (commit_status == SavedGameRequestStatus.Success)
				{
					// The last read save is now this one.
					if (IsGpgsSavedGameLoaded)
						GpgsSavedGame = data;
				}
				else
					Debug.LogWarning("[gpgs] SaveManager: save failed: " + commit_status);
				if (done != null)
					done();
			});
		});
	}
}
