using System;

/// <summary>
/// Balance data (GameData.leader_order): an order of a leaderboard's group_id; handing it in
/// (LeaderboardDialog) adds rew_tokens to the player's score. rew is what the order's tile shows.
/// </summary>
[Serializable]
public class LeaderOrder
{
	public int id;
	public int group_id;
	public GameRes rew = new GameRes();
	public int rew_tokens;
}
