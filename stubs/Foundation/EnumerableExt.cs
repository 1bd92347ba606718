// Stand-in for the Foundation library for Unity's collection helpers (namespace Foundation): EnumerableExt.Next and
// Back step through a sequence from an item, wrapping around at either end.
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public static class EnumerableExt
	{
		/// <summary>The item after current, the first after the last; the first when current is not in the sequence.</summary>
		public static T Next<T>(this IEnumerable<T> source, T current)
		{
			var items = source.ToList();
			if (items.Count == 0)
			{
				return default(T);
			}
			int index = items.FindIndex(item => EqualityComparer<T>.Default.Equals(item, current));
			return items[(index + 1) % items.Count];
		}

		/// <summary>The item before current, the last before the first; the last when current is not in the sequence.</summary>
		public static T Back<T>(this IEnumerable<T> source, T current)
		{
			var items = source.ToList();
			if (items.Count == 0)
			{
				return default(T);
			}
			int index = items.FindIndex(item => EqualityComparer<T>.Default.Equals(item, current));
			return index <= 0 ? items[items.Count - 1] : items[index - 1];
		}
	}
}
