using System.Collections;
using UnityEngine;

/// <summary>
/// Connection timings for analytics: the round trip to the backend (measured once after login),
/// the time to the first answer of the bundle server, and how long the geography check took.
/// </summary>
public class NetworkStats : PersistentSingleton<NetworkStats>
{
	/// <summary>
	/// Milliseconds; 0 until measured.
	/// </summary>
	public int DBPing { get; set; }

	/// <summary>
	/// Milliseconds; 0 until measured.
	/// </summary>
	public int BundlesPing { get; set; }

	/// <summary>
	/// Seconds.
	/// </summary>
	public float GeoIPRequestTime { get; set; }

	public int GeoIPRequestTimeMs
	{
		get { return (int)(GeoIPRequestTime * 1000f); }
	}

	private IEnumerator Start()
	{
		if (instance != this)
		{
			yield break;
		}

		while (PersistentSingleton<GeographyChecker>.instance == null || PersistentSingleton<GeographyChecker>.instance.Data == null)
		{
			yield return null;
		}

		GeoIPRequestTime = PersistentSingleton<GeographyChecker>.instance.Data.checkTime;

		while (PersistentSingleton<BackendServices>.instance == null || !PersistentSingleton<BackendServices>.instance.IsLoggedIn)
		{
			yield return new WaitForSeconds(1f);
		}

		PersistentSingleton<BackendServices>.instance.Ping(milliseconds => DBPing = milliseconds, null);
	}
}
