using System;

/// <summary>
/// One possible extra of a UniversalDrop: count of an item, dropped with the given chance in
/// percent.
/// </summary>
[Serializable]
public class UniversalDropItem
{
	public int item_id;
	public int count = 1;
	public float chance = 100;

	public UniversalDropItem()
	{
	}

	public UniversalDropItem(int item_id, int count, float chance)
	{
		this.item_id = item_id;
		this.count = count;
		this.chance = chance;
	}
}
