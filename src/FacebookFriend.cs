using System;

/// <summary>
/// One Facebook friend as the social dialogs show it: the Facebook id, name and picture, the id of
/// the friend's player on the game's server (ingame_id, empty while unknown), and, for a friend who
/// sent a gift, the gift and the server income that carried it.
/// </summary>
[Serializable]
public class FacebookFriend
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string pic_url = string.Empty;
	public string ingame_id = string.Empty;

	public int gift_id;
	public int gift_count;

	[NonSerialized]
	public PlayerIncomeInfo linked_income;

	public override string ToString()
	{
		return name + " (" + id + ", " + ingame_id + ")";
	}
}
