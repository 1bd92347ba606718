using System.Globalization;

/// <summary>
/// Helpers for showing resource sizes.
/// </summary>
public static class ResourceUtils
{
	/// <summary>
	/// A size given in kilobytes as text with the largest fitting unit: 512 gives "512 KB", 1536
	/// gives "1.5 MB", 3145728 gives "3 GB". At most one decimal is shown.
	/// </summary>
	public static string FormatSizeString(int sizeInKB)
	{
		if (sizeInKB < 1024)
		{
			return sizeInKB.ToString(CultureInfo.InvariantCulture) + " KB";
		}

		float sizeInMB = sizeInKB / 1024f;
		if (sizeInMB < 1024f)
		{
			return sizeInMB.ToString("0.#", CultureInfo.InvariantCulture) + " MB";
		}

		float sizeInGB = sizeInMB / 1024f;
		return sizeInGB.ToString("0.#", CultureInfo.InvariantCulture) + " GB";
	}
}
