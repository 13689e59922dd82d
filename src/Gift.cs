/// <summary>
/// Serializable records: a gift reference, and one gift's item and reward.
/// </summary>
[System.Serializable]
public class Gift
{
	public string ingame_id;
	public int gift_id;
}

[System.Serializable]
public class GiftData
{
	public int id;
	public string name;
	public int item_id;
	public int item_count;
	public GameRes rew;
}
