namespace Core.Enums
{
	/// <summary>
	/// Tabs of the ranking menu, in tab order (the value is the tab index).
	/// </summary>
	public enum RankingMenuTabType
	{
		Players,
		League,
		Clans
	}
}
