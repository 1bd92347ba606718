/*
 * Shows the player's campaign star total and, while the campaign is not finished, the rewards of
 * the current campaign stage as a list of reward cards. Prepare decides whether the campaign is
 * finished, picks that stage's data and rebuilds the cards. UpdateView then writes the star label,
 * shows or hides the rewards panel and refreshes each card, so Prepare has to run before it. The
 * play callback sets the exit type and, once the campaign view has pre-shown, switches to the
 * campaign menu.
 */
using UnityEngine;
using TMPro;

public class GUIBuildBattleMenuCampaignInfo : GUIViewModel
{
	public TextMeshProUGUI campaignStarsAmountLabel;


	public UIPro.ProListHelper missionRewardsPLH;
	public Transform missionRewardsPanel;

	/// <summary>
	/// Created on the first Prepare that finds the campaign unfinished and reused afterwards; it
	/// stays null while the campaign is finished, which is why UpdateView checks isCampaignFinished
	/// before iterating it.
	/// </summary>
	UIPro.ProList<GUIBuildCampaignMissionRewardCard> missionRewardsList;

	bool isCampaignFinished;
	Core.InitData.CampaignInitData lastAvailableCampaignMissionInitData;

	public GUIBuildBattleMenuCampaignInfo() { }
	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);

		// The campaign counts as finished once the stage reaches the last settings index: with 10
		// entries, stage 9 or higher is finished, and no reward cards are built.
		isCampaignFinished = User.LocalUser.CampaignStage >= PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings.Count - 1;
		if (!isCampaignFinished)
		{
			lastAvailableCampaignMissionInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings[User.LocalUser.CampaignStage];
		}
		else
		{
			// A stage index past the end would be out of range, so the finished case reads the
			// last entry instead.
			lastAvailableCampaignMissionInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings[PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings.Count - 1];
		}
		
		if (!isCampaignFinished)
		{
			// Old cards are recycled before new ones are added, so calling Prepare again does not
			// stack duplicate cards.
			if (missionRewardsList != null)
			{
				missionRewardsList.RecycleAll();
			}

			if (missionRewardsList == null)
			{
				missionRewardsList = new UIPro.ProList<GUIBuildCampaignMissionRewardCard>(missionRewardsPLH);
			}


			// Rewards of zero or less get no card. Cards are added in a fixed order: gold, gems,
			// experience, then item cards.
			if (lastAvailableCampaignMissionInitData.goldToEarn > 0)
			{
				var card = missionRewardsList.AddNew();
				card.Init(this);
				card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.GoldGameCard, (int)lastAvailableCampaignMissionInitData.goldToEarn, false, true));
			}

			if (lastAvailableCampaignMissionInitData.gemsToEarn > 0)
			{
				var card = missionRewardsList.AddNew();
				card.Init(this);
				card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.GemsGameCard, (int)lastAvailableCampaignMissionInitData.gemsToEarn, false, true));
			}

			if (lastAvailableCampaignMissionInitData.expToEarn > 0)
			{
				var card = missionRewardsList.AddNew();
				card.Init(this);
				card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.ExpGameCard, (int)lastAvailableCampaignMissionInitData.expToEarn, false, true));
			}

			// cardsToEarn and cardsToEarnCounts are read as parallel lists by the same index, so
			// the counts list needs at least as many entries.
			for (int i = 0; i < lastAvailableCampaignMissionInitData.cardsToEarn.Count; i++)
			{
				if (lastAvailableCampaignMissionInitData.cardsToEarnCounts[i] <= 0)
					continue;
				
				var card = missionRewardsList.AddNew();
				card.Init(this);
				var gameCard = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(lastAvailableCampaignMissionInitData.cardsToEarn[i]);
				
				card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(gameCard, lastAvailableCampaignMissionInitData.cardsToEarnCounts[i], false, false));
			}
		}
	}

	public override void UpdateView()
	{
		base.UpdateView();
		// The maximum is three stars per campaign entry; 31 stars with 20 entries reads "31/60".
		campaignStarsAmountLabel.text = User.LocalUser.CampaignStars + "/" + (3 * PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings.Count);

		missionRewardsPanel.gameObject.SetActive(!isCampaignFinished);
		if (!isCampaignFinished)
		{
			foreach (var card in missionRewardsList)
			{
				card.UpdateView();
			}
		}
	}

	public void OnPlayCampaignClick()
	{
		GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.Campaign;
		Singleton<GUIBuild>.instance.Campaign.PreShow(() =>
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CampaignMenu);
		});
	}
}
