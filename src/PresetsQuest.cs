/*
 * Holds a quest id with start and end values and converts them to and from comma-separated
 * "id,start,end" text, which FromGJCode reads back from either ToGJCode.
 */
using UnityEngine;
using System;

[Serializable]
public class PresetsQuest
{
	public int quest_id;
	
	public int start_date;
	
	public int end_date;

	public PresetsQuest()
	{
	}

	public PresetsQuest(GamePresets pres) 
	{
		this.quest_id = pres.quest_id;
		// Dates are cast to int here.
		this.start_date = ((int) pres.start_date);
		this.end_date = ((int) pres.end_date);
	}

	public virtual string ToGJCode()
	{
		string text = (string) string.Empty;
		text = text + (this.quest_id + "," + this.start_date + "," + this.end_date);
		return text;
	}

	public virtual void ToGJCode(System.Text.StringBuilder sb)
	{
		sb.Append(this.quest_id);
		sb.Append(",");
		sb.Append(this.start_date);
		sb.Append(",");
		sb.Append(this.end_date);
	}

	public virtual void FromGJCode(string input)
	{
		string[] array = (string[]) input.Split((char[]) new char[] {(char) ","[0]});
		// Any other part count, such as "7,100", leaves all three fields unchanged; "7,100,200"
		// sets 7, 100 and 200.
		if (((Array) array).Length == 3) {
			// int.Parse throws on a non-numeric part.
			this.quest_id = int.Parse(array[0]);
			this.start_date = int.Parse(array[1]);
			this.end_date = int.Parse(array[2]);
		}
	}
}
