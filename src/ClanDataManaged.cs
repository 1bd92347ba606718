using UnityEngine;

/// <summary>
/// Another clan's data kept by ClanManager with the time it was fetched: it is fresh for
/// FreshTime seconds, after which the clan is fetched again.
/// </summary>
public class ClanDataManaged
{
	/// <summary>
	/// Seconds a fetched clan is used from the cache.
	/// </summary>
	public const float FreshTime = 60f;

	private readonly float fetchTime;

	public ClanDataManaged(ClanData clanData)
	{
		ClanData = clanData;
		fetchTime = Time.realtimeSinceStartup;
	}

	public ClanData ClanData { get; private set; }

	public bool IsFresh
	{
		get { return Time.realtimeSinceStartup - fetchTime < FreshTime; }
	}
}
