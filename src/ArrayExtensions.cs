using System;

/// <summary>
/// Helpers for arrays.
/// </summary>
public static class ArrayExtensions
{
	/// <summary>
	/// A new array holding length items of array from index on (the items themselves are not
	/// copied, so reference items are shared with the source).
	/// </summary>
	public static T[] CloneRange<T>(this T[] array, int index, int length)
	{
		T[] range = new T[length];
		Array.Copy(array, index, range, 0, length);
		return range;
	}
}
