/*
 * Holds an ordered list of strings that may repeat and converts it to and from one string joined
 * by '|'. FromGJCode replaces the list from such a string, AddFromGJCode appends to it, and
 * ToGJCode joins it back.
 */
using UnityEngine;
using System;

using System.Text;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ArrayStorage
{
	List<String> _data;
	
	public ArrayStorage()
	{
		_data = new List<String>();
		_data = new List<String>();
	}
	
	/// <summary>
	/// Returns the live list, so changes made through it change the storage itself.
	/// </summary>
	public virtual List<String> items {
		get {
			return _data;
		}
	}
	
	public virtual void Clear()
	{
		_data.Clear();
	}
	
	public virtual int GetCount()
	{
		return _data.Count;
	}
	
	public virtual bool Contains(string item)
	{
		return _data.Contains(item);
	}
	
	public virtual void Add(string item)
	{
		_data.Add(item);
	}
	
	public virtual bool AddIfUnique(string item)
	{
		if (!_data.Contains(item))
		{
			_data.Add(item);
			return true;
		} else
		{
			return false;
		}
	}
	
	public virtual void Remove(string item)
	{
		_data.Remove(item);
	}
	
	public virtual void FromGJCode(string s)
	{
		_FromGJCode(s, true);
	}

	public virtual void AddFromGJCode(string s)
	{
		_FromGJCode(s, false);
	}
	
	/// <summary>
	/// Empty pieces are skipped, so "a||b|" yields a and b. An item that is empty or contains '|'
	/// does not survive a ToGJCode round trip unchanged.
	/// </summary>
	private void _FromGJCode(string s, bool do_clean)
	{
		string[] ss = s.Split("|"[0]);
		
		if (do_clean)
			_data.Clear();
		
		for (int i=0; i < ss.Length; ++i)
		{
			if (ss[i] == string.Empty)
				continue;
			_data.Add(ss[i]);
		}
	}
	
	public virtual string ToGJCode()
	{
		StringBuilder ret = new StringBuilder();
		
		for (int i=0; i < _data.Count; ++i)
		{
			if (i > 0)
				ret.Append("|");
			ret.Append(_data[i]);
		}
		
		return ret.ToString();
	}
	
	/// <summary>
	/// A null list leaves the contents untouched. Otherwise the contents are replaced rather than
	/// appended to, and each element is cast to string, so a non-string element throws
	/// InvalidCastException.
	/// </summary>
	public virtual void AddRange(ArrayList list)
	{
		if (list != null)
		{
			_data.Clear();
			foreach(string s2 in list)
				_data.Add(s2);
		}
	}
}
