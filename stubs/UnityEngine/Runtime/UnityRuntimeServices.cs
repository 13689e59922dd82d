// Stands in for UnityScript.Lang.UnityRuntimeServices of the UnityScript runtime that ships with Unity:
// the enumerator of a for-in loop, and writing the loop variable back into the list it walks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		// for (x in value): a list is walked by index so that Update can write x back; null walks nothing.
		public static IEnumerator GetEnumerator(object value)
		{
			switch (value)
			{
				case null: return System.Array.Empty<object>().GetEnumerator();
				case IList list: return new ListUpdateableEnumerator(list);
				case IEnumerable enumerable: return enumerable.GetEnumerator();
				case IEnumerator enumerator: return enumerator;
				default: throw new ArgumentException("cannot iterate over " + value.GetType(), nameof(value));
			}
		}

		// The loop variable was assigned: store it at the current position of a list; other collections keep theirs.
		public static void Update(IEnumerator enumerator, object newValue)
		{
			if (enumerator is ListUpdateableEnumerator listEnumerator)
				listEnumerator.Update(newValue);
		}

		sealed class ListUpdateableEnumerator : IEnumerator
		{
			readonly IList list;
			int index = -1;

			public ListUpdateableEnumerator(IList list) { this.list = list; }

			public object Current => list[index];

			public bool MoveNext() => ++index < list.Count;

			public void Reset() { index = -1; }

			public void Update(object newValue)
			{
				if (index < 0 || index >= list.Count || list.IsReadOnly || Equals(list[index], newValue)) return;
				Type elementType = ElementType(list.GetType());
				if (newValue == null ? !elementType.IsValueType || Nullable.GetUnderlyingType(elementType) != null : elementType.IsInstanceOfType(newValue))
					list[index] = newValue;
			}

			static Type ElementType(Type listType)
			{
				if (listType.IsArray) return listType.GetElementType();
				foreach (Type face in listType.GetInterfaces())
					if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IList<>))
						return face.GetGenericArguments()[0];
				return typeof(object);
			}
		}
	}
}
