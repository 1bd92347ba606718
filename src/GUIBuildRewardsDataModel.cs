using System.Collections.Generic;

/// <summary>
/// What the rewards window lists: a header and subtitle, and one entry per reward line, each with
/// the currencies it pays (type and amount).
/// </summary>
public class GUIBuildRewardsDataModel : GUIDataModel
{
	public class RewardEntry
	{
		public readonly Dictionary<ScoreRewardType, int> rewards = new Dictionary<ScoreRewardType, int>();
	}

	public readonly List<RewardEntry> rewardsData = new List<RewardEntry>();

	public string header;

	public string subtitle;

	public bool hasPlayerLieen;

	public GUIBuildRewardsDataModel(string header, string subtitle, bool hasPlayerLieen)
	{
		this.header = header;
		this.subtitle = subtitle;
		this.hasPlayerLieen = hasPlayerLieen;
	}
}
