// Stand-in for the one internal helper of Json.NET that the code calls (Newtonsoft.Json.Utilities.CollectionUtils.IndexOf),
// declared in that namespace, as the package keeps its own internal; the real Newtonsoft.Json package does the rest.
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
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
