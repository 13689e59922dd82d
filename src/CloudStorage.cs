/*
 * Reconciles the local player save with a cloud copy and links platform identities (device,
 * Facebook, Game Center) to the player's storage. Link types wait in stack, and ProcessStack
 * handles them one at a time by starting a RefFactory link check. OnLinkChecked and the
 * storage-get handlers OnMyStorageGet and OnMyStorageGet2 then commit the link, push the local
 * save, fetch the full record or open a CloudStorageDialog. SelectCloudSave sets the shared static
 * storage_data and isGGStorage, which those handlers and SavePlayerData read, so it has to run
 * first. End clears in_progress and pulls the next queued type, and it sets finished once the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using NorteNia.Utilities;
using Commons;

[Serializable]
public class CloudStorage
{
	/// <summary>
	/// Link type for the device identifier. It keeps the default 0, so it indexes "device_id" in
	/// TYPES_STR, and TYPE_FB 1 and TYPE_GC 2 index the next two entries.
	/// </summary>
	[NonSerialized]
	public static int TYPE_ID;

	/// <summary>
	/// Works as a first-in, first-out queue: ProcessStack always takes index 0.
	/// </summary>
	[NonSerialized]
	public static List<int> stack = new List<int>();

	[NonSerialized]
	public static int TYPE_FB = 1;

	[NonSerialized]
	public static int TYPE_GC = 2;

	[NonSerialized]
	public static string[] TYPES_STR = new string[]
	{
		"device_id",
		"facebook",
		"apple"
	};

	/// <summary>
	/// True while one link type is being handled; ProcessStack starts no other until End clears it.
	/// </summary>
	[NonSerialized]
	public static bool in_progress;

	/// <summary>
	/// The cloud save chosen by SelectCloudSave, either gg_storage_data or gpgs_storage_data, or
	/// null when the chosen source has no save.
	/// </summary>
	[NonSerialized]
	public static CloudStorageData storage_data;

	[NonSerialized]
	public static CloudStorageData gg_storage_data;

	[NonSerialized]
	public static CloudStorageData gpgs_storage_data;

	/// <summary>
	/// True when storage_data came from the parsed payload rather than from saveManager's GPGS
	/// saved game; SavePlayerData branches on it.
	/// </summary>
	[NonSerialized]
	public static bool isGGStorage;

	/// <summary>
	/// GetID returns this for TYPE_GC; it is cleared on Game Center sign-in and set to "no" on
	/// failure.
	/// </summary>
	[NonSerialized]
	public static string apple_id = string.Empty;

	/// <summary>
	/// Set by ProcessStack; OnMyStorageGet2 uses it to get the id and token passed to LinkCommit.
	/// </summary>
	[NonSerialized]
	public static int cur_processing_type;

	[NonSerialized]
	public static string temp_sid;

	/// <summary>
	/// Set by End when the queue drains; nothing here resets it to false.
	/// </summary>
	[NonSerialized]
	public static bool finished;

	public CloudStorage()
	{
	}

	/// <summary>
	/// Checks run in order. With no cloud save, the local save goes to GPGS and RefFactory. With
	/// matching storage and savedata ids, it goes on to DoPart2. With equal xp, the cloud copy is
	/// overwritten. Otherwise the full record is requested once. When full data is already awaited,
	/// the dialog opens only if cloud xp is at least local xp. If cloud xp is lower, no branch
	/// runs.
	/// </summary>
	public static void OnMyStorageGet(Dictionary<string, object> payload)
	{
		CloudStorageData localData;
		// Must come first, since every check below reads storage_data and isGGStorage.
		CloudStorage.SelectCloudSave(payload);
		localData = CloudStorage.GetMyLocalStorageData();
		object right = null;
		if (RuntimeServices.EqualityOperator(CloudStorage.storage_data, right))
		{
			UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet: null");
			MainGame.me.saveManager.GpgsSave(localData.ToJson(), delegate
			{
			});
			RefFactory.StoragePut(localData, RefFactory.AFTER_STORAGE_PUT_DO_PART_2);
		}
		else if (CloudStorage.storage_data.id == CloudStorage.GetLocalStorageID() && CloudStorage.storage_data.savedata_id == CloudStorage.GetLocalSaveDataID())
		{
			UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet: id == id");
			CloudStorage.DoPart2();
		}
		else if (CloudStorage.storage_data.xp == localData.xp)
		{
			UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet: xp == xp");
			MainGame.me.saveManager.GpgsSave(localData.ToJson(), delegate
			{
			});
			RefFactory.StoragePut(localData, RefFactory.AFTER_STORAGE_PUT_DO_PART_2);
		}
		else if (!RefFactory.is_waiting_full_storage_data)
		{
			UnityEngine.Debug.Log("[CloudStorage] Requesting full storage get data for state 1");
			RefFactory.StorageGet(true);
		}
		else if (CloudStorage.storage_data.xp >= localData.xp)
		{
			UnityEngine.Debug.Log("[CloudStorage] [gpgs] OnMyStorageGet: open CloudStorageDialog");
			if (CloudStorage.isGGStorage)
			{
				// Only the dialog's text key depends on which source won the selection.
				WindowStacker.OpenWindow(new CallableAction(() => new CloudStorageDialog(localData, CloudStorage.storage_data, false, GJL.L("GG_SAVE_TXT"))));
			}
			else
			{
				WindowStacker.OpenWindow(new CallableAction(() => new CloudStorageDialog(localData, CloudStorage.storage_data, false, GJL.L("GOOGLE_SAVE_TXT"))));
			}
		}
	}

	public static void OnGameCentrAuth()
	{
		CloudStorage.apple_id = string.Empty;
	}

	public static void OnGameCentrAuthFaild(string err)
	{
		UnityEngine.Debug.LogError(RuntimeServices.op_Addition("[CloudStorage] OnGameCenterAuthFailed: ", err));
		CloudStorage.apple_id = "no";
	}

	public static CloudStorageData GetMyLocalStorageData()
	{
		// Encodes the current player; the overload below fills the rest.
		return CloudStorage.GetMyLocalStorageData(MainGame.player.Encode());
	}

	/// <summary>
	/// Snapshot built from encoded data: xp and cri from the live player, storage and savedata ids
	/// from PlayerPrefs.
	/// </summary>
	public static CloudStorageData GetMyLocalStorageData(string data)
	{
		CloudStorageData cloudStorageData = new CloudStorageData();
		cloudStorageData.data = data;
		cloudStorageData.xp = MainGame.player.xp;
		cloudStorageData.cri = MainGame.player.cri;
		cloudStorageData.id = CloudStorage.GetLocalStorageID();
		cloudStorageData.savedata_id = CloudStorage.GetLocalSaveDataID();
		return cloudStorageData;
	}

	/// <summary>
	/// Linking flow for cur_processing_type. Every outcome ends by committing the link, calling
	/// End, fetching full data or opening the dialog with true: a linked save older than the local
	/// one leaves the local game, and the link is committed to it.
	/// </summary>
	public static void OnMyStorageGet2(Dictionary<string, object> payload)
	{
		CloudStorageData localData;
		CloudStorage.SelectCloudSave(payload);
		object right = null;
		if (RuntimeServices.EqualityOperator(CloudStorage.storage_data, right))
		{
			UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet2: null");
			CloudStorage.End();
		}
		else if (CloudStorage.storage_data.id == CloudStorage.GetLocalStorageID() && CloudStorage.storage_data.savedata_id == CloudStorage.GetLocalSaveDataID())
		{
			UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet2: id == id");
			// When ids match, the link is committed only if the chosen save came from the payload;
			// in both cases End follows.
			if (CloudStorage.isGGStorage)
			{
				RefFactory.LinkCommit(true, CloudStorage.GetID(CloudStorage.cur_processing_type), CloudStorage.cur_processing_type, CloudStorage.GetToken(CloudStorage.cur_processing_type));
			}
			CloudStorage.End();
		}
		else
		{
			localData = CloudStorage.GetMyLocalStorageData();
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[CloudStorage] storage_data.level = ", CloudStorage.storage_data.level), ", storage_data.xp = "), CloudStorage.storage_data.xp), ", GetMyLocalStorageData().level = "), localData.level), ", GetMyLocalStorageData().xp = "), localData.xp));
			if (CloudStorage.storage_data.xp == localData.xp)
			{
				UnityEngine.Debug.Log("[CloudStorage] OnMyStorageGet2: level == level");
				RefFactory.LinkCommit(true, CloudStorage.GetID(CloudStorage.cur_processing_type), CloudStorage.cur_processing_type, CloudStorage.GetToken(CloudStorage.cur_processing_type));
			}
			else if (!RefFactory.is_waiting_full_storage_data)
			{
				UnityEngine.Debug.Log("[CloudStorage] Requesting full storage get data for state 2");
				// Reuses RefFactory.last_storage_get_id for the full-data request.
				RefFactory.StorageGet2(RefFactory.last_storage_get_id, true);
			}
			else if (CloudStorage.storage_data.xp >= localData.xp)
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] OnMyStorageGet2: open CloudStorageDialog");
				if (CloudStorage.isGGStorage)
				{
					WindowStacker.OpenWindow(new CallableAction(() => new CloudStorageDialog(localData, CloudStorage.storage_data, true, GJL.L("GG_SAVE_TXT"))));
				}
				else
				{
					WindowStacker.OpenWindow(new CallableAction(() => new CloudStorageDialog(localData, CloudStorage.storage_data, true, GJL.L("GOOGLE_SAVE_TXT"))));
				}
			}
			else
			{
				RefFactory.LinkCommit(true, CloudStorage.GetID(CloudStorage.cur_processing_type), CloudStorage.cur_processing_type, CloudStorage.GetToken(CloudStorage.cur_processing_type));
			}
		}
	}

	/// <summary>
	/// The payload save is the default. The GPGS save replaces it only when GPGS is authenticated,
	/// PlayerPrefs gpgs_enabled is 1, a non-empty saved game is loaded, and the payload save is
	/// null or its xp is not above the GPGS xp. For example, payload xp 500 against GPGS xp 500
	/// picks GPGS, because ties go to it. Payload 600 against 500 keeps the payload.
	/// </summary>
	private static void SelectCloudSave(Dictionary<string, object> payload)
	{
		CloudStorage.gg_storage_data = CloudStorageData.ParseStorageGet(payload);
		CloudStorage.storage_data = CloudStorage.gg_storage_data;
		CloudStorage.isGGStorage = true;
		object obj = CloudStorage.gg_storage_data;
		object right = null;
		if (!RuntimeServices.EqualityOperator(obj, right))
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition("[CloudStorage] [gpgs] GG saved game level: ", CloudStorage.gg_storage_data.level));
		}
		else
		{
			UnityEngine.Debug.Log("[CloudStorage] [gpgs] GG saved game is empty");
		}
		// The PlayerPrefs flag is read only after authentication succeeds; both must hold.
		bool flag = GpgsHelper.IsAuthenticated;
		if (flag)
		{
			flag = (PlayerPrefs.GetInt("gpgs_enabled") == 1);
		}
		if (flag)
		{
			bool flag2 = MainGame.me.saveManager.IsGpgsSavedGameLoaded && MainGame.me.saveManager.GpgsSavedGame != string.Empty;
			if (flag2)
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] GPGS save loaded");
				CloudStorage.gpgs_storage_data = CloudStorageData.ParseStorageGet(MainGame.me.saveManager.GpgsSavedGame);
				UnityEngine.Debug.Log(RuntimeServices.op_Addition("[CloudStorage] [gpgs] GPGS saved game level: ", CloudStorage.gpgs_storage_data.level));
				object obj2 = CloudStorage.gg_storage_data;
				object right2 = null;
				if (RuntimeServices.EqualityOperator(obj2, right2))
				{
					UnityEngine.Debug.Log("[CloudStorage] gg_storage_data is null");
					CloudStorage.storage_data = CloudStorage.gpgs_storage_data;
					CloudStorage.isGGStorage = false;
				}
				else if (CloudStorage.gg_storage_data.xp <= CloudStorage.gpgs_storage_data.xp)
				{
					UnityEngine.Debug.Log("[CloudStorage] gg_storage_data.level <= gpgs_storage_data.level");
					CloudStorage.storage_data = CloudStorage.gpgs_storage_data;
					CloudStorage.isGGStorage = false;
				}
				else
				{
					UnityEngine.Debug.Log("[CloudStorage] else");
					CloudStorage.storage_data = CloudStorage.gg_storage_data;
					CloudStorage.isGGStorage = true;
				}
			}
			else
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] GPGS save not loaded");
				CloudStorage.storage_data = CloudStorage.gg_storage_data;
				CloudStorage.isGGStorage = true;
			}
		}
		else
		{
			if (PlayerPrefs.GetInt("gpgs_enabled") == 1)
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] Take GG save: gpgs is not authenticated");
			}
			else
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] Take GG save: gpgs is disabled");
			}
			CloudStorage.storage_data = CloudStorage.gg_storage_data;
			CloudStorage.isGGStorage = true;
		}
	}

	/// <summary>
	/// Same selection as the dictionary overload, but the payload save is parsed from a string. An
	/// empty string gives a null payload save.
	/// </summary>
	private static void SelectCloudSave(string ggCloudSaveString)
	{
		UnityEngine.Debug.Log("[CloudStorage] [gpgs] Selecting cloud save ... ");
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("[CloudStorage] SelectCloudSave: ", ggCloudSaveString));
		CloudStorage.gg_storage_data = CloudStorageData.ParseStorageGet(ggCloudSaveString);
		CloudStorage.storage_data = CloudStorage.gg_storage_data;
		CloudStorage.isGGStorage = true;
		object obj = CloudStorage.gg_storage_data;
		object right = null;
		if (!RuntimeServices.EqualityOperator(obj, right))
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition("[CloudStorage] [gpgs] GG saved game level: ", CloudStorage.gg_storage_data.level));
		}
		else
		{
			UnityEngine.Debug.Log("[CloudStorage] [gpgs] GG saved game is empty");
		}
		bool flag = GpgsHelper.IsAuthenticated;
		if (flag)
		{
			flag = (PlayerPrefs.GetInt("gpgs_enabled") == 1);
		}
		if (flag)
		{
			bool flag2 = MainGame.me.saveManager.IsGpgsSavedGameLoaded && MainGame.me.saveManager.GpgsSavedGame != string.Empty;
			if (flag2)
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] GPGS save loaded");
				CloudStorage.gpgs_storage_data = CloudStorageData.ParseStorageGet(MainGame.me.saveManager.GpgsSavedGame);
				UnityEngine.Debug.Log(RuntimeServices.op_Addition("[CloudStorage] [gpgs] GPGS saved game level: ", CloudStorage.gpgs_storage_data.level));
				object obj2 = CloudStorage.gg_storage_data;
				object right2 = null;
				if (RuntimeServices.EqualityOperator(obj2, right2))
				{
					UnityEngine.Debug.Log("[CloudStorage] gg_storage_data is null");
					CloudStorage.storage_data = CloudStorage.gpgs_storage_data;
					CloudStorage.isGGStorage = false;
				}
				else if (CloudStorage.gg_storage_data.xp <= CloudStorage.gpgs_storage_data.xp)
				{
					UnityEngine.Debug.Log("[CloudStorage] gg_storage_data.level <= gpgs_storage_data.level");
					CloudStorage.storage_data = CloudStorage.gpgs_storage_data;
					CloudStorage.isGGStorage = false;
				}
				else
				{
					UnityEngine.Debug.Log("[CloudStorage] else");
					CloudStorage.storage_data = CloudStorage.gg_storage_data;
					CloudStorage.isGGStorage = true;
				}
			}
			else
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] GPGS save not loaded");
				CloudStorage.storage_data = CloudStorage.gg_storage_data;
				CloudStorage.isGGStorage = true;
			}
		}
		else
		{
			if (PlayerPrefs.GetInt("gpgs_enabled") == 1)
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] Take GG save: gpgs is not authenticated");
			}
			else
			{
				UnityEngine.Debug.Log("[CloudStorage] [gpgs] Take GG save: gpgs is disabled");
			}
			CloudStorage.storage_data = CloudStorage.gg_storage_data;
			CloudStorage.isGGStorage = true;
		}
	}

	/// <summary>
	/// A missing key yields an empty string, so a fresh install matches only cloud records whose
	/// ids are also empty.
	/// </summary>
	public static string GetLocalStorageID()
	{
		if (!PlayerPrefs.HasKey("storage_id"))
		{
			return string.Empty;
		}
		return PlayerPrefs.GetString("storage_id");
	}

	public static string GetLocalSaveDataID()
	{
		if (!PlayerPrefs.HasKey("savedata_id"))
		{
			return string.Empty;
		}
		return PlayerPrefs.GetString("savedata_id");
	}

	/// <summary>
	/// Empty ids are ignored, so a stored id is never replaced by an empty one.
	/// </summary>
	public static void SaveStorageID(string id)
	{
		if (id == string.Empty)
		{
			return;
		}
		PlayerPrefs.SetString("storage_id", id);
	}

	public static void SaveSaveDataID(string id)
	{
		if (id == string.Empty)
		{
			return;
		}
		PlayerPrefs.SetString("savedata_id", id);
	}

	/// <summary>
	/// Queues the device-id type. End then clears in_progress and, if RefFactory is in OK state,
	/// starts it at once.
	/// </summary>
	public static void DoPart2()
	{
		CloudStorage.stack.Add(CloudStorage.TYPE_ID);
		CloudStorage.End();
	}

	/// <summary>
	/// The guard leaves queued types in place, so a later ProcessStack or End call can start them
	/// once RefFactory reaches OK.
	/// </summary>
	public static void ProcessStack()
	{
		if (CloudStorage.in_progress || CloudStorage.stack.Count == 0 || RefFactory.cur_state != RefFactory.OK)
		{
			return;
		}
		CloudStorage.in_progress = true;
		CloudStorage.cur_processing_type = CloudStorage.stack[0];
		CloudStorage.stack.RemoveAt(0);
		// in_progress stays true until some handler reaches End.
		RefFactory.LinkCheck(CloudStorage.cur_processing_type);
	}

	private static string MyEscape(string s)
	{
		return s;
	}

	private static string MyUnEscape(string s)
	{
		return s;
	}

	/// <summary>
	/// The local file is always written, with sync passed through. The remote target depends on
	/// isGGStorage, so SelectCloudSave must have run earlier.
	/// </summary>
	public static void SavePlayerData(CloudStorageData data, bool sync)
	{
		MainGame.me.saveManager.SaveToFile(data.data, sync);
		if (CloudStorage.isGGStorage)
		{
			MainGame.me.saveManager.GpgsSave(data.ToJson(), delegate
			{
			});
		}
		else
		{
			RefFactory.StoragePut(data, RefFactory.AFTER_STORAGE_PUT_DO_NOTHING);
		}
	}

	public static void RestartApp()
	{
		// Nothing here relaunches the app; it only disposes threads and quits.
		ThreadUtility.Dispose();
		UnityEngine.Application.Quit();
	}

	public static void End()
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("End, stack: ", CloudStorage.stack.Count));
		CloudStorage.in_progress = false;
		// finished is set before ProcessStack, which returns at once on an empty queue.
		if (CloudStorage.stack.Count == 0)
		{
			CloudStorage.finished = true;
		}
		CloudStorage.ProcessStack();
	}

	public static void SaveAndRestart(CloudStorageData data)
	{
		// Player saving is disabled before the chosen data is written. Its ids are stored so later
		// id comparisons against that record match, unless they are empty.
		Player.player_save_disabled = true;
		CloudStorage.SavePlayerData(data, true);
		CloudStorage.SaveStorageID(data.id);
		CloudStorage.SaveSaveDataID(data.savedata_id);
		// Both callables given to the window are RestartCallable instances.
		new SimpleWindow(GJL.L("HDR_NEED_RESTART"), GJL.L("TXT_NEED_RESTART"), GJL.L("BTN_NEED_RESTART"), new RestartCallable(), false, false, new RestartCallable());
	}

	public static string GetToken(int type)
	{
		// Only Facebook has a token; every other type gets an empty string.
		if (type != CloudStorage.TYPE_FB)
		{
			return string.Empty;
		}
		return GJSocial.fb_acces_token;
	}

	/// <summary>
	/// TYPE_ID and any unknown type, for example 5, return the device id; TYPE_GC returns apple_id.
	/// </summary>
	public static string GetID(int type)
	{
		if (type == CloudStorage.TYPE_ID)
		{
			return GJCommon.GetDeviceUniqueID();
		}
		if (type == CloudStorage.TYPE_GC)
		{
			return CloudStorage.apple_id;
		}
		if (type != CloudStorage.TYPE_FB)
		{
			return GJCommon.GetDeviceUniqueID();
		}
		return GJSocial.fb_id;
	}

	/// <summary>
	/// The same owner means the link already exists, so End is called. No owner means the link is
	/// committed for type. Another owner means that owner's storage is fetched with StorageGet2.
	/// </summary>
	public static void OnLinkChecked(int type, string owner_id)
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("Link check my==owner? : ", owner_id == MainGame.player.unique_id));
		if (owner_id == MainGame.player.unique_id)
		{
			CloudStorage.End();
		}
		else if (string.IsNullOrEmpty(owner_id))
		{
			RefFactory.LinkCommit(true, CloudStorage.GetID(type), type, CloudStorage.GetToken(type));
		}
		else
		{
			RefFactory.StorageGet2(owner_id);
		}
	}

	/// <summary>
	/// Adapts RestartApp to Boo's ICallable; it ignores its arguments and returns null.
	/// </summary>
	private class RestartCallable : Boo.Lang.ICallable
	{
		public object Call(object[] args)
		{
			CloudStorage.RestartApp();
			return null;
		}
	}
}
