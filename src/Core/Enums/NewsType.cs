namespace Core.Enums
{
	/// <summary>
	/// Kind of a news entry; NewsManager and the news popup branch on it.
	/// </summary>
	public enum NewsType
	{
		Event,
		BattleLog,
		Promotion,
		DailyReward,
		DailyMission,
		FriendsReward,
		TierSpending
	}
}
