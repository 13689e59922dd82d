using System;

/// <summary>
/// Balance data (VersionRewardData): the gift for updating to build version ver.
/// </summary>
[Serializable]
public class OneVersionRewData
{
	public float ver;
	public GameRes rew = new GameRes();
	public string txt = string.Empty;
}
