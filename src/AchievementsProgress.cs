using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The progress of each achievement as reported to the platform's achievements
/// (Player.achievment_progress): one AchievementsProgressItem per achievement, with whether it
/// has been uploaded.
/// </summary>
[Serializable]
public class AchievementsProgress
{
	public List<AchievementsProgressItem> items = new List<AchievementsProgressItem>();

	public virtual AchievementsProgressItem GetItem(int id)
	{
		foreach (AchievementsProgressItem i in items)
			if (i.id == id)
				return i;
		return null;
	}

	/// <summary>
	/// Records a new state of an achievement; it is to be uploaded again.
	/// </summary>
	public virtual void SetAchievementProgress(int id, int state, float percent)
	{
		AchievementsProgressItem i = GetItem(id);
		if (i == null)
		{
			i = new AchievementsProgressItem();
			i.id = id;
			items.Add(i);
		}
		i.state = state;
		i.percent = percent;
		i.uploaded = false;
		MainGame.player.SetDirty();
	}

	/// <summary>
	/// Items joined by ','; each is AchievementsProgressItem's "id:state:percent:uploaded".
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb)
	{
		for (int n = 0; n < items.Count; n++)
		{
			if (n > 0) sb.Append(',');
			sb.Append(items[n].ToGJCode());
		}
	}

	public virtual void FromGJCode(string s)
	{
		items.Clear();
		foreach (string part in s.Split(','))
		{
			if (part.Length == 0)
				continue;
			AchievementsProgressItem i = new AchievementsProgressItem();
			i.FromGJCode(part);
			items.Add(i);
		}
	}
}
