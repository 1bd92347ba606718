namespace Core.Enums
{
	/// <summary>
	/// Stages of the tutorial. The user's stage is kept on the server as this number, so the
	/// values follow the order of the default flow (TutorialScriptDefault.BuildFlow): Start is 0
	/// and Finish is the last flow entry. UpgradeHero1 marks the end of the early tutorial's chest
	/// lessons (UserChestView forces a tutorial chest's open time up to it), so it shares
	/// BaseChestRewards' value. FreeChest and EditDeck_FinishWithEdit come after the flow; the code
	/// that compares against them (UserChestView, GameResources) treats them as later than every flow stage.
	/// </summary>
	public enum TutorialStageType
	{
		Start = 0,
		FirstBattle = 1,
		FirstVictoryScreen = 2,
		FirstChestOpening = 3,
		NicknameSetup = 4,
		GuardianPet = 5,
		GuardianPetExplain = 6,
		SetupSecondBattle = 7,
		SecondBattle = 8,
		SecondVictoryScreen = 9,
		SecondChestOpening = 10,
		FreeChestClaim = 11,
		BaseChestOpen = 12,
		BaseChestSpeedUp = 13,
		BaseChestRewards = 14,
		FirstLevelUp = 15,
		LevelUpExplain = 16,
		EvolveCard = 17,
		EvolveCardExplain = 18,
		AttackDeckEdit = 19,
		ExitDecksWindow = 20,
		SetupThirdBattle = 21,
		ThirdBattle = 22,
		ThirdVictoryScreen = 23,
		ThirdChestOpening = 24,
		GuardianHatch = 25,
		GuardianFeed = 26,
		GuardianFeedExplain = 27,
		ReceiveTowerCard = 28,
		PlaceTower = 29,
		HeroSelection = 30,
		SetupPVPBattle = 31,
		PVPVictoryScreen = 32,
		Achievements = 33,
		Finish = 34,
		UpgradeHero1 = BaseChestRewards,
		FreeChest = 36,
		EditDeck_FinishWithEdit = 37
	}
}
