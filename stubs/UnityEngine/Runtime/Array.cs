// Stands in for UnityScript.Lang.Array of the UnityScript runtime that ships with Unity:
// a list of untyped values with a `length`.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		readonly List<object> items = new List<object>();

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set => items[index] = value;
		}

		public void Add(object value) => items.Add(value);
	}
}
