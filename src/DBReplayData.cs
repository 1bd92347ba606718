using System;

/// <summary>
/// One entry of the user's battle log as the backend lists it: the battle, who fought it, how it
/// ended, and where its uploaded replay lies (as stored by SaveReplay).
/// </summary>
[Serializable]
public class DBReplayData
{
	public string battleId;
	public string replayFileName;
	public int replaySizeInBytes;

	public string attackerId;
	public string attackerName;
	public string defenderId;
	public string defenderName;

	public float winProgress;
	public string endDate;
	public int initDataVersion;

	/// <summary>
	/// The end of the battle as UTC; null when unset.
	/// </summary>
	public DateTime? GetEndDate()
	{
		return endDate.ParseToUTCTime();
	}
}
