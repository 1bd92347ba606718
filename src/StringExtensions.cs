using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Helpers for text: empty checks, backend dates and formatting.
/// </summary>
public static class StringExtensions
{
	public static bool IsNullOrEmpty(this string text)
	{
		return string.IsNullOrEmpty(text);
	}

	public static bool IsNotNullOrEmpty(this string text)
	{
		return !string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Also for collections: true when there is no collection or it has no items.
	/// </summary>
	public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	/// <summary>
	/// Reads a date as UTC. Text without a zone is taken as UTC. With a format the text must match
	/// it exactly. Empty or unreadable text gives defaultValue.
	/// </summary>
	public static DateTime? ParseToUTCTime(this string text, DateTime? defaultValue = null, string format = null)
	{
		if (string.IsNullOrEmpty(text))
		{
			return defaultValue;
		}

		const DateTimeStyles styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
		DateTime date;
		bool parsed = format == null
			? DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out date)
			: DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, styles, out date);

		if (!parsed)
		{
			return defaultValue;
		}

		return date;
	}

	/// <summary>
	/// string.Format with the text as format: "{0} of {1}".SetArgs(1, 2) gives "1 of 2".
	/// </summary>
	public static string SetArgs(this string format, params object[] args)
	{
		return string.Format(format, args);
	}
}
