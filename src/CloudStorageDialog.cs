/*
 * Asks the player to choose between local and remote cloud save data, showing each side's level,
 * derived from its XP, and its raw XP. The static visible flag is true from construction until
 * Close. part_2 decides what each button does: in part 2 both commit the account link through
 * RefFactory.LinkCommit, passing true for local and false for remote, with id, type and token
 * taken from CloudStorage.cur_processing_type. Otherwise local saves the local data through the
 * Gpgs save and the storage put, and remote saves the remote data and restarts.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class CloudStorageDialog : BigDialog
{
	CloudStorageData local;
	CloudStorageData remote;
	bool part_2;
	public static bool visible;
	public CloudStorageDialog(CloudStorageData local_data, CloudStorageData remote_data, bool is_part_2, string message)
	{
		visible = true;
		Debug.Log("CloudStorageDialog: is_part_2 = "+is_part_2+" Message: "+message);
		
		local = local_data;
		remote = remote_data;
		part_2 = is_part_2;
		DrawScene("storage_dialog");
		

		// The listeners need the scene that DrawScene has just built.
		scene.AddListener("button_local", new CallableAction(OnLocalPressed));
		scene.AddListener("button_remote", new CallableAction(OnRemotePressed));

		scene.GetElementByName("txt").SetText(message);
		scene.GetElementByName("remote_txt").SetText(GJL.L("TXT_REMOTE_TXT"));
		scene.GetElementByName("local_txt").SetText(GJL.L("TXT_LOCAL_TXT"));
		scene.GetElementByName("local_cri").SetText(GJL.L("CLOUD_LVL",MainGame.game_data.GetLevelFromXP(local_data.xp)));
		scene.GetElementByName("remote_cri").SetText(GJL.L("CLOUD_LVL",MainGame.game_data.GetLevelFromXP(remote_data.xp)));
		scene.GetElementByName("local_xp").SetText(local_data.xp+"");
		scene.GetElementByName("remote_xp").SetText(remote_data.xp+"");
		
	}
	public override void Close()
	{
		visible = false;
		base.Close();
	}
	void OnLocalPressed()
	{
		Debug.Log("Part2: "+part_2);
		Close();
		// Only the local choice lifts the deep-link pause and empties the stored "deep_link"
		// preference; the remote path leaves both as they are.
		MainGame.deep_link_pause = false;
		PlayerPrefs.SetString("deep_link","");
		if(part_2)
			RefFactory.LinkCommit(true,CloudStorage.GetID(CloudStorage.cur_processing_type),CloudStorage.cur_processing_type,CloudStorage.GetToken(CloudStorage.cur_processing_type));
		else
		{
			MainGame.me.saveManager.GpgsSave(local.ToJson(),delegate {});
			// AFTER_STORAGE_PUT_DO_PART_2 is handed to the storage put so that it continues with
			// part 2 afterwards.
			RefFactory.StoragePut(local,RefFactory.AFTER_STORAGE_PUT_DO_PART_2);	
		}
	}
	void OnRemotePressed()
	{
		Debug.Log("Part2: "+part_2);
		Close();
		if(part_2)
			RefFactory.LinkCommit(false,CloudStorage.GetID(CloudStorage.cur_processing_type),CloudStorage.cur_processing_type,CloudStorage.GetToken(CloudStorage.cur_processing_type));
		else
			CloudStorage.SaveAndRestart(remote);
		
	}
}
