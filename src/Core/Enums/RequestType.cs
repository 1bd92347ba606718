namespace Core.Enums
{
	/// <summary>
	/// The backend requests whose success BackendServices announces (onAnyRequestSuccess), so the
	/// server's resource changes can be paired with the request that caused them. The Fake values
	/// mark changes the client applies on its own, with no request.
	/// </summary>
	public enum RequestType
	{
		AddUser,
		AddUserStartHero,
		BuyGold,
		BuyShopItemChest,
		BuyShopItemOther,
		ClaimAchievementReward,
		ClaimAllAchievementRewards,
		DonateCardsClan,
		EndBattle,
		EvolveUserGameCard,
		FeedDragon,
		FinishSteamPurchase,
		GetRateUsReward,
		HappinessDragon,
		InviteRewardCollect,
		LevelUpDragon,
		LockUserForMatchmaking,
		OpenChest,
		OpenStarChest,
		RedeemTier,
		RemoveGrowable,
		RerollCards,
		SetFTUEDataFinished,
		TrainingDragon,
		TriggerReceiveReward,
		UseFreeTickets,
		UsePaidTickets,
		ValidateAppStorePurchase,
		ValidateGooglePlayPurchase,
		ValidateRewardedVideoAd,
		FakeForceOpenChest,
		FakePlayerExpOnly,
		FakeTicketChest
	}
}
