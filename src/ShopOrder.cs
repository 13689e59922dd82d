using System;
using System.Collections.Generic;

/// <summary>
/// Balance data (GameData.shop_order): the order the shop lists its buildings in, by id.
/// </summary>
[Serializable]
public class ShopOrder
{
	public List<int> ids = new List<int>();

	/// <summary>
	/// Place of the building in the shop; those not listed come after, in data order.
	/// </summary>
	public virtual int GetPosition(int co_id)
	{
		int i = ids.IndexOf(co_id);
		return i == -1 ? ids.Count : i;
	}
}
