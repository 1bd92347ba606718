using System.Text;

/// <summary>
/// Durations for display: days, hours, minutes and seconds, largest first, e.g. "1d 4h".
/// </summary>
public static class TimeFormatter
{
	private static readonly int[] unitSeconds = { 86400, 3600, 60, 1 };
	private static readonly string[] unitNames = { "d", "h", "m", "s" };

	/// <summary>
	/// Shows at most intervalCount units, starting with the largest unit that is not zero;
	/// smaller units are cut off, not rounded. Zero or negative time shows "0s". Example: 93784 s
	/// with 2 units gives "1d 2h", with 99 units "1d 2h 3m 4s".
	/// </summary>
	public static string GetPrettyTimeFormat(float seconds, int intervalCount = 1)
	{
		long total = seconds > 0f ? (long)seconds : 0;
		if (total == 0 || intervalCount <= 0)
		{
			return "0s";
		}

		StringBuilder text = new StringBuilder();
		int shown = 0;
		long rest = total;

		for (int i = 0; i < unitSeconds.Length && shown < intervalCount; i++)
		{
			long value = rest / unitSeconds[i];
			rest -= value * unitSeconds[i];

			// Leading zero units are skipped; after the first shown unit, zero units count too.
			if (value == 0 && shown == 0)
			{
				continue;
			}

			if (value == 0)
			{
				shown++;
				continue;
			}

			if (text.Length > 0)
			{
				text.Append(' ');
			}

			text.Append(value).Append(unitNames[i]);
			shown++;
		}

		return text.ToString();
	}
}
