using System;
using System.Collections.Generic;

/// <summary>
/// Helpers for lists and other collections.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Appends every item of source, turned into the list's type by convert, in order.
	/// </summary>
	public static void AddAll<TTarget, TSource>(this List<TTarget> list, IEnumerable<TSource> source, Func<TSource, TTarget> convert)
	{
		foreach (TSource item in source)
		{
			list.Add(convert(item));
		}
	}

	/// <summary>
	/// The item at index, or defaultValue when there is no such item (per-level tables read past
	/// their end, or no table at all).
	/// </summary>
	public static T At<T>(this IList<T> list, int index, T defaultValue = default(T))
	{
		if (list == null || index < 0 || index >= list.Count)
		{
			return defaultValue;
		}

		return list[index];
	}

	public static bool IsEmptyOrNull<T>(this ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	/// <summary>
	/// The last item of a list or array; it must not be empty.
	/// </summary>
	public static T Last<T>(this IList<T> list)
	{
		if (list.Count == 0)
		{
			throw new InvalidOperationException("The list is empty.");
		}

		return list[list.Count - 1];
	}

	/// <summary>
	/// A copy of the list whose items are deep copies of the original ones.
	/// </summary>
	public static List<T> DeepClone<T>(this List<T> list)
	{
		return (List<T>)ObjectCopier.DeepCopy(list);
	}

	/// <summary>
	/// Removes the items that match (all of them, or only the first when removeAll is false) and
	/// tells how many were removed.
	/// </summary>
	public static int RemoveIf<T>(this List<T> list, Predicate<T> match, bool removeAll)
	{
		if (removeAll)
		{
			return list.RemoveAll(match);
		}

		int index = list.FindIndex(match);
		if (index < 0)
		{
			return 0;
		}

		list.RemoveAt(index);
		return 1;
	}

	/// <summary>
	/// An item picked at random; the list must not be empty.
	/// </summary>
	public static T Random<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// An entry picked at random; the dictionary must not be empty.
	/// </summary>
	public static KeyValuePair<TKey, TValue> Random<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
	{
		int index = UnityEngine.Random.Range(0, dictionary.Count);
		foreach (KeyValuePair<TKey, TValue> pair in dictionary)
		{
			if (index-- == 0)
			{
				return pair;
			}
		}

		throw new InvalidOperationException("The dictionary is empty.");
	}

	/// <summary>
	/// Sets the key only when condition holds; returns the dictionary, to be chained.
	/// </summary>
	public static Dictionary<TKey, TValue> SetIfCondition<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, bool condition)
	{
		if (condition)
		{
			dictionary[key] = value;
		}

		return dictionary;
	}

	/// <summary>
	/// Removes the entries whose value is null; returns the dictionary, to be chained.
	/// </summary>
	public static Dictionary<TKey, TValue> ClearNullValues<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) where TValue : class
	{
		List<TKey> nullKeys = new List<TKey>();
		foreach (KeyValuePair<TKey, TValue> pair in dictionary)
		{
			if (pair.Value == null)
			{
				nullKeys.Add(pair.Key);
			}
		}

		foreach (TKey key in nullKeys)
		{
			dictionary.Remove(key);
		}

		return dictionary;
	}
}
