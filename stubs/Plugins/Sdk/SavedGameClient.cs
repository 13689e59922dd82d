// Stand-in for Google Play Games' saved games (namespace GooglePlayGames.BasicApi.SavedGame):
// the player's cloud saves are files under Application.persistentDataPath/gpgs_saved_games, so
// they survive a restart. Saved games need a signed-in player and EnableSavedGames in the
// configuration.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success, AuthenticationError, BadInputError }

	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	public class SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public class Builder
		{
			string description;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedDescription = description };
			}
		}
	}

	internal class SavedGameMetadata : ISavedGameMetadata
	{
		public bool IsOpen { get; set; }
		public string Filename { get; set; }
	}

	internal class SavedGameClient : ISavedGameClient
	{
		static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "gpgs_saved_games"); }
		}

		/// <summary>Opens the save, made empty when it does not exist yet.</summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			Debug.Log("PlayGames: open saved game " + filename);
			if (!PlayGamesPlatform.Instance.IsAuthenticated())
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			if (string.IsNullOrEmpty(filename))
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			// The source and the resolution strategy are ignored here, and no conflict can ever
			// arise, whereas Play Games reads from the chosen source and settles conflicts with
			// the chosen strategy.
			callback(SavedGameRequestStatus.Success, new SavedGameMetadata
			{
				IsOpen = true,
				Filename = filename,
			});
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (metadata == null || !metadata.IsOpen)
			{
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string path = Path.Combine(Folder, metadata.Filename);
			byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
			Debug.Log("PlayGames: read saved game " + metadata.Filename + ", " + data.Length + " bytes");
			completedCallback(SavedGameRequestStatus.Success, data);
		}

		/// <summary>Writes the data; the metadata handed in is closed, the one handed back is not.</summary>
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (metadata == null || !metadata.IsOpen || updatedBinaryData == null)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			Directory.CreateDirectory(Folder);
			// The description in updateForMetadata is never stored, unlike Play Games, which
			// applies the metadata update along with the data.
			File.WriteAllBytes(Path.Combine(Folder, metadata.Filename), updatedBinaryData);
			((SavedGameMetadata)metadata).IsOpen = false;
			Debug.Log("PlayGames: committed saved game " + metadata.Filename + ", " + updatedBinaryData.Length + " bytes");
			callback(SavedGameRequestStatus.Success, new SavedGameMetadata
			{
				IsOpen = false,
				Filename = metadata.Filename,
			});
		}
	}
}
