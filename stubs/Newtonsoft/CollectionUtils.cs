// Stand-in for the one internal helper of Json.NET that the code calls (Newtonsoft.Json.Utilities.CollectionUtils.IndexOf),
// kept in the namespace of the vendored copy that the code imports; the real Newtonsoft.Json package does the rest.
using System;
using System.Collections.Generic;

namespace ZenleRix.Newtonsoft.Json.Utilities
{
	public static class CollectionUtils
	{
		public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
		{
			int index = 0;
			foreach (T item in collection)
			{
				if (predicate(item))
				{
					return index;
				}
				index++;
			}
			return -1;
		}
	}
}
