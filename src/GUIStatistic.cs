using System;
using System.Globalization;

/// <summary>
/// One statistic of a card as the card windows show it: whether the card has it at all, and its
/// value, read as the type the window needs (a number, or text).
/// </summary>
public class GUIStatistic
{
	/// <summary>
	/// False when the card has no such statistic.
	/// </summary>
	public bool available;

	private readonly object value;

	/// <summary>
	/// A statistic the card does not have.
	/// </summary>
	public GUIStatistic()
	{
		available = false;
	}

	public GUIStatistic(object value)
	{
		this.value = value;
		available = true;
	}

	/// <summary>
	/// The value as T: as is when it already is one, as text for string, otherwise converted
	/// (a float statistic read as int is truncated). Without a value: default(T).
	/// </summary>
	public T GetValue<T>()
	{
		if (value == null)
		{
			return default(T);
		}
		if (value is T)
		{
			return (T)value;
		}
		if (typeof(T) == typeof(string))
		{
			return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (typeof(T) == typeof(int) && (value is float || value is double))
		{
			return (T)(object)(int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}
		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}
}
