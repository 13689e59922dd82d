/*
 * Holds a pair of item id and count, with a text form of "id^count" used by ToGJCode and
 * FromGJCode. The matching GameItem is looked up on demand and cached.
 */
using UnityEngine;

[System.Serializable]
public class ItemsCount {
	
	[SerializeField]
	int _item_id;
	/// <summary>
	/// Not serialized, so after loading, GetItem fetches the item again by id.
	/// </summary>
	[System.NonSerialized]
	GameItem _item;

	[SerializeField]
	int _count;

	public ItemsCount () {
		
	}

	public ItemsCount (int item, int count){
		_item_id = item;
		_count = count;
	}

	public  int getItemId () {
		return _item_id;
	}
	
	public int getCount(){
		return _count;
	}
	
	public string icon_name
	{
		// Resolves the item through GetItem before reading its icon.
		get { return GetItem ().icon; }
	}
	
	public void ToGJCode (System.Text.StringBuilder sb){
		sb.Append (_item_id);
		sb.Append ("^");
		sb.Append (_count);
	}
	
	public int count {
		get {
			return _count;
		}
		set {
			_count = value;
		}
	}

	public bool FromGJCode (string input)
	{
		// Parts after the second are ignored, so "42^3^x" reads as id 42, count 3.
		string[] s = input.Split ("^"[0]);
		if (s.Length < 2) {
			Debug.LogError ("Error parsing ItemsCount: " + input + ", no count parameter");
			return false;
		}
		// If the count fails to parse, the id has already been replaced.
		try {
			_item_id = int.Parse (s [0]);
			_count = int.Parse (s [1]);
		} catch (System.Exception ex) {
			Debug.LogError (ex);
			Debug.LogError ("Error parsing ItemsCount: " + input);
			return false;
		}
		return true;
	}
	
	public GameItem GetItem ()
	{
		// Fetches again when the cached item is missing or has id 0; ids at or above
		// ID_CITY_OBJECT are built directly.
		if (_item == null || _item.id == 0) {
			// it may be city object
			if (_item_id >= GameItem.ID_CITY_OBJECT)
				_item = new GameItem (_item_id);
			else	
				_item = MainGame.game_data.GetItem (_item_id);
		}
		return _item;
	}
	
	public GameItem item
	{
		get { return GetItem (); }
	}
}
