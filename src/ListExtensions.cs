using System;
using System.Collections.Generic;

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
}
