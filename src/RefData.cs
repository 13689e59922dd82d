using System;

/// <summary>
/// A referral code type (GameData.ref_types, filled from the server): what the code's owner gets
/// for each use (owner_rew) and what its user gets (use_rew), with its texts.
/// </summary>
[Serializable]
public class RefData
{
	public string id = string.Empty;
	public GameRes owner_rew = new GameRes();
	public GameRes use_rew = new GameRes();
	public string txt_title = string.Empty;
	public string txt_description = string.Empty;

	/// <summary>
	/// A type with no rewards.
	/// </summary>
	public static RefData GetEmptyRefTypes()
	{
		return new RefData();
	}
}
