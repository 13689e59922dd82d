using System;

/// <summary>
/// Set on MainGame in the scene: whether the build ships as an app plus a Play expansion file,
/// which MainGame then fetches when it is missing.
/// </summary>
[Serializable]
public class BinarySplitConfig
{
	public bool spit_binary;
}
