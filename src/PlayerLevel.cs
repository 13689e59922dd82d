using System;

/// <summary>
/// Balance data (GameData.levels): a level ends at xp experience, and reaching the next one pays
/// levelup_income (LevelUpDialog).
/// </summary>
[Serializable]
public class PlayerLevel
{
	public int xp;
	public GameRes levelup_income = new GameRes();
}
