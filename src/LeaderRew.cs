using System;

/// <summary>
/// Balance data (GameData.leader_rew): a leaderboard prize, its resources and how it is shown.
/// </summary>
[Serializable]
public class LeaderRew
{
	public int id;
	public GameRes rew = new GameRes();
	public string rew_icon = string.Empty;
	public string rew_txt = string.Empty;
}
