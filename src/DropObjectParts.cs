using System;

/// <summary>
/// A drop of count of type (for DO_ITEM, count is the item id; the number of copies is set by
/// AddDrop). It collects itself AUTOPICKUP_TIME seconds after it falls.
/// </summary>
public partial class DropObject
{
	public DropObject(int type, int count) : base()
	{
		_count = count;
		_type = type;
		_count_item = 1;
		collected = false;
		// The sprite depends on _count for items, so the type is set once the count is known.
		drop_object_type = type;
		dropped_time = GJCommon.ticks_in_seconds;
		pickup_time = AUTOPICKUP_TIME;
		types.Add(GEOT.T_DO_COLLECTABLE);
	}
}
