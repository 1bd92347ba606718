using System;
using System.Globalization;

/// <summary>
/// Dates as the backend writes them: UTC text in an exact format.
/// </summary>
public static class DateTimeConverter
{
	public const string DefaultFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

	/// <summary>
	/// Reads UTC text in the given format; empty or unreadable text gives DateTime.MinValue.
	/// </summary>
	public static DateTime ToDate(string text, string format)
	{
		DateTime date;
		if (!string.IsNullOrEmpty(text) &&
			DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
		{
			return date;
		}

		return DateTime.MinValue;
	}

	/// <summary>
	/// Writes the date as UTC text in the backend's format.
	/// </summary>
	public static string ToString(DateTime date)
	{
		return date.ToUniversalTime().ToString(DefaultFormat, CultureInfo.InvariantCulture);
	}
}
