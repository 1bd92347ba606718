namespace Core.Enums
{
	/// <summary>
	/// The keys of a response's script data that carry a change of the user made by the server
	/// (matched by name, case ignored, in GlobalResponse). Each has its handler there.
	/// </summary>
	public enum GlobalResponseType
	{
		UserExp,
		UserLevel,
		UserGold,
		UserGems,
		UserCardExpChange,
		UserCardRarityChange,
		UserCardRemove,
		UserCardLevel,
		DefendSettingsCardRemove,
		CampaignScore,
		PvpBattleScore,
		UserAddChest,
		UserAddChestGoblin,
		UserChestsShield,
		UserPvpShield,
		HeroInventoryChange,
		OnUserTrophiesChange,
		UserDragonLevelUp,
		UserDragonAdd,
		UserDailyRewardsTickets,
		States,
		TierSpendingRoundUpdates,
		TierSpendingRemoves,
		TierSpendingCreates,
		TierSpendingExpAdds,
		TriggeredReward
	}
}
