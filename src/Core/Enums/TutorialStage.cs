namespace Core.Enums
{
	/// <summary>
	/// Points of the tutorial that code outside the tutorial checks the user's stage against
	/// (User.TutorialStage, a TutorialStageType). Each is the TutorialStageType stage it stands for,
	/// so comparing the two numbers tells whether the user has got that far:
	/// FIGHTING_START and FirstBoss_Defense - the first battle;
	/// CampaignAvailable - the campaign opens for the second battle;
	/// FTUE_PARTY_REWARDS - the free chest is given;
	/// FirstBaseUpgrade - the first level up, before which the menu badges stay as they are;
	/// CollectLegendary and FakeBaseIncomeStop - the end of the tutorial, from which the first-time
	/// hints and the chest notifications may come.
	/// </summary>
	public enum TutorialStage
	{
		FIGHTING_START = (int)TutorialStageType.FirstBattle,
		FirstBoss_Defense = (int)TutorialStageType.FirstBattle,
		CampaignAvailable = (int)TutorialStageType.SetupSecondBattle,
		FTUE_PARTY_REWARDS = (int)TutorialStageType.FreeChestClaim,
		FirstBaseUpgrade = (int)TutorialStageType.FirstLevelUp,
		CollectLegendary = (int)TutorialStageType.Finish,
		FakeBaseIncomeStop = (int)TutorialStageType.Finish
	}
}
