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

	public static bool IsEmptyOrNull(this string text)
	{
		return string.IsNullOrEmpty(text);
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
	/// The part of the text from startIndex of at most length characters: the part is cut short at
	/// the end of the text instead of failing; null stays null.
	/// </summary>
	public static string TrySubstring(this string text, int startIndex, int length)
	{
		if (text == null)
		{
			return null;
		}

		if (startIndex >= text.Length)
		{
			return string.Empty;
		}

		return text.Substring(startIndex, Math.Min(length, text.Length - startIndex));
	}

	/// <summary>
	/// A colour written as hex, "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha is
	/// full when it is not given. Text that is not such a colour gives white.
	/// </summary>
	public static UnityEngine.Color FromHexToColor(this string hex)
	{
		string digits = hex == null ? string.Empty : hex.Trim().TrimStart('#');
		uint value;
		if ((digits.Length != 6 && digits.Length != 8) ||
			!uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return UnityEngine.Color.white;
		}

		if (digits.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}

		return new UnityEngine.Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
	}

	/// <summary>
	/// string.Format with the text as format: "{0} of {1}".SetArgs(1, 2) gives "1 of 2".
	/// </summary>
	public static string SetArgs(this string format, params object[] args)
	{
		return string.Format(format, args);
	}
}
