/*
 * Drives a campaign mission window. Initialize stores the mission data and fills building panels
 * from the cached defend settings. It then looks up the campaign score for the mission's stage and
 * rebuilds the reward cards in a fixed order: gold, gems, experience, cards already earned, then
 * cards still to earn. OnAttackClick sets static campaign flags, hands the mission data to
 * GUIBuild.ExitScene and exits. Show and Hide toggle a second back button in opposite directions.
 */
using System;
using System.Collections.Generic;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Settings;
using Core.Enums;
using Core.InitData;

using ZenleRix;

// -----------------------------------------------------------------

public class GUIBuildCampaignMissionWindow : GUIViewModel
{
	public GameObject otherBackButton;
	public Transform statsContainer;
	public ProListHelper missionRewardsPLH;
	
	/// <summary>
	/// Each setter stores the value and then passes the new value to NotifyProperty under the
	/// property's own name.
	/// </summary>
	public int CardsNumber { get { return cardsNumber; } set { cardsNumber = value; NotifyProperty("CardsNumber", CardsNumber); } }
	public int Gold { get { return gold; } set { gold = value; NotifyProperty("Gold", Gold); } }
	public int Exp { get { return exp; } set { exp = value; NotifyProperty("Exp", Exp); } }
	public string BuildingsText { get { return buildingsText; } set { buildingsText = value; NotifyProperty("BuildingsText", BuildingsText); } }
	public bool IsRewardClaimed { get { return isRewardClaimed; } set { isRewardClaimed = value; NotifyProperty("IsRewardClaimed", IsRewardClaimed); } }
	public bool IsAvailable { get { return isAvailable; } set { isAvailable = value; NotifyProperty("IsAvailable", IsAvailable); } }

	/// <summary>
	/// Created on the first Initialize and reused afterwards.
	/// </summary>
	private ProList<GUIBuildCampaignMissionRewardCard> missionRewardsList;
	private CampaignInitData initData;
	/// <summary>
	/// Filled in Awake. There must be at least as many panels as there are distinct non-base entity
	/// types in a mission.
	/// </summary>
	private GUIBuildChoosePlayerPlayerInfoBuildingPanel[] buildingsPanels;

	private int cardsNumber = 0;
	private int gold = 0;
	private int exp = 0;

	private string buildingsText;
	private bool isRewardClaimed = false;
	private bool isAttackClicked;
	private bool isAvailable = false;

	// -----------------------------------------------------------------

	public void Initialize( Core.InitData.CampaignInitData initData, bool isRewardClaimed, bool isAvailable)
	{
		this.initData = initData;
		IsAvailable = isAvailable;

		GenerateBuildings();
		
		IsRewardClaimed = isRewardClaimed;

		CampaignScore cs = null;
		// Scores are indexed by stage. A stage past the end of the cached scores falls back to a
		// new CampaignScore.
		if (initData.stage < PersistentSingleton<BackendServices>.instance.CampaignScores.Count)
		{
			cs = PersistentSingleton<BackendServices>.instance.CampaignScores[initData.stage];
		}
		else
		{
			cs = new CampaignScore();
		}
		
        // Populate the reward cards
		if(missionRewardsList != null)
		{
			// Returns the previous mission's cards to the list before new ones are added, so
			// repeated Initialize calls don't stack cards.
			missionRewardsList.RecycleAll();
		}

		if(missionRewardsList == null)
		{
			missionRewardsList = new ProList<GUIBuildCampaignMissionRewardCard>(missionRewardsPLH);
		}
		
		if( initData.goldToEarn > 0 )
		{
			GUIBuildCampaignMissionRewardCard card = missionRewardsList.AddNew();
			card.Init(this);
			// Shows the earned amount once the mission is finished, otherwise the remainder. For
			// example, goldToEarn 100 with earnedGold 40 shows 60. The first bool is true when the
			// mission is finished or earnedGold has reached goldToEarn.
			card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.GoldGameCard, cs.IsFinished ? cs.earnedGold : (int)initData.goldToEarn - cs.earnedGold, (cs.IsFinished || cs.earnedGold >= (int)initData.goldToEarn), true));
			// Moving each card to the end keeps the sibling order equal to the order in which
			// cards are added.
			card.transform.SetAsLastSibling();
		}
		if( initData.gemsToEarn > 0 )
		{
			GUIBuildCampaignMissionRewardCard card = missionRewardsList.AddNew();
			card.Init(this);
			card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.GemsGameCard, cs.IsFinished ? cs.earnedGems : (int)initData.gemsToEarn - cs.earnedGems, (cs.IsFinished || cs.earnedGems >= (int)initData.gemsToEarn), true));
			card.transform.SetAsLastSibling();
		}
		if( initData.expToEarn > 0 )
		{
			GUIBuildCampaignMissionRewardCard card = missionRewardsList.AddNew();
			card.Init(this);
			card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(GameCard.ExpGameCard, cs.IsFinished ? cs.earnedExp : (int)initData.expToEarn - cs.earnedExp, (cs.IsFinished || cs.earnedExp >= (int)initData.expToEarn), true));
			card.transform.SetAsLastSibling();
		}

		// The index i walks earnedCards and is also used for cardsToEarnCounts, so both lists must
		// line up by index. cardsToEarnCounts needs at least as many entries as earnedCards.
		List<string> earnedCardCodeNames = cs.earnedCards;
		int i;
		for (i = 0; cs.earnedCards != null && i < cs.earnedCards.Count; i++)
		{
			if(initData.cardsToEarnCounts[i] <= 0)
			{
				continue;
			}

			GUIBuildCampaignMissionRewardCard card = missionRewardsList.AddNew();
			card.Init(this);
			GameCard gameCard = InitDataManager.instance.FindGameCard( earnedCardCodeNames[i] );
			card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(gameCard, initData.cardsToEarnCounts[i],true));
			card.transform.SetAsLastSibling();
		}

		// Continues from where the earned loop stopped. With 3 cardsToEarn and 1 earned card,
		// index 0 comes from earnedCards and indices 1 and 2 come from cardsToEarn. Any index
		// whose count is 0 or less is skipped in both loops.
		for (; i < initData.cardsToEarn.Count; i++)
		{
			if(initData.cardsToEarnCounts[i] <= 0)
			{
				continue;
			}

			GUIBuildCampaignMissionRewardCard card = missionRewardsList.AddNew();
			card.Init(this);
			GameCard gameCard = InitDataManager.instance.FindGameCard( initData.cardsToEarn[i] );
			card.Prepare(new GUIBuildCampaignMissionRewardCardDataModel(gameCard, initData.cardsToEarnCounts[i]));
			card.transform.SetAsLastSibling();
		}

		// Views are refreshed only after every card has been prepared.
		foreach( GUIBuildCampaignMissionRewardCard card in missionRewardsList )
		{
			card.UpdateView();
		}
	}
	
	public void OnAttackClick()
	{
		// Starts the throbber with a condition that becomes true once the game state is
		// LoadingGameplay.
		LoadingThrobber.instance.WaitFor(() => 
		{
			return GameStateManager.Current.Type == GameStateType.LoadingGameplay;
		});

		if(PersistentSingleton<BackendServices>.instance.CampaignScores == null)
		{
			PersistentSingleton<BackendServices>.instance.CacheCampaignScores();
		}

		if(Singleton<GUIBuild>.instance.Campaign.windowModeParameters != null)
		{
			GUIBuildCampaignMenu.CampaignWindowModeParameters campaignWindowModeParameters = (Singleton<GUIBuild>.instance.Campaign.windowModeParameters as GUIBuildCampaignMenu.CampaignWindowModeParameters);
			// The as-cast yields null for other parameter types, and those are left unchanged.
			if( campaignWindowModeParameters != null )
			{
				campaignWindowModeParameters.showSelectedMission = false;
			}
		}
		// The static flags and the mission data are set first, because Exit is the final step.
		GUIBuild.wasInCampaignMission = true;
		GUIBuild.campaignAutoOpenHandled = false;
		GUIBuild.ExitScene.campaignInitData = initData;
		GUIBuild.ExitScene.Exit();
	}
	
	public void OnDeckClick()
	{
		Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.DeckBuilderMenu,
		                                                         new GUIBuildDeckBuilderMenu.DeckBuilderWindowModeParameters(GUIBuildDeckBuilderMenu.WindowMode.ShowFromCampaignWindow,
		                                                                                                                     GUIBuildDeckBuilderMenu.DeckType.Attack));
	}

	public override void Show()
	{
		base.Show();
		
		otherBackButton.SetActive(false);

		isAttackClicked = false;
		
		FTUEEventDefenceDeck.TryTrigger();
	}
	public override void Hide()
	{
		base.Hide();
		
		otherBackButton.SetActive(true);
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Collects every panel under statsContainer, including inactive ones, because
		// GenerateBuildings activates only as many as it needs.
		buildingsPanels = statsContainer.GetComponentsInChildren<GUIBuildChoosePlayerPlayerInfoBuildingPanel>();
	}
	
	private void GenerateBuildings()
	{
		Dictionary<string, int> buildingsAndCounts = new Dictionary<string, int>();
		var deckNamesContainer = GameManager.cachePlayerDefendSettingsContainer[initData.attackOrDefendSettingsName];
		// A null container returns early, so the panels keep whatever the previous mission left in
		// them.
		if(deckNamesContainer == null)
		{
			return;
		}
		var defendSettings = deckNamesContainer.defendSettings;
		// Counts entities per code name. For example, three entities sharing one code name give
		// that name a count of 3.
		foreach(EntityInstance unit in defendSettings.entities)
		{
			if (buildingsAndCounts.ContainsKey(unit.CodeName))
				buildingsAndCounts[unit.CodeName]++;
			else
				buildingsAndCounts.Add(unit.CodeName, 1);
		}
		
		string buildingsDebugStr = string.Empty;
		foreach(KeyValuePair<string, int> kvp in buildingsAndCounts)
		{
			EntityInitData UData = InitDataManager.instance.GetUnitData(kvp.Key);
			if (UData == null || UData.entityCategories.Contains(EntityCategory.Base))
				continue;
			buildingsDebugStr += kvp.Value + " x " + UData.entityName + "\n";
		}
		
		int counter = 0;
        foreach (KeyValuePair<string, int> kvp in buildingsAndCounts)
		{
			EntityInitData buildingData = InitDataManager.instance.GetUnitData(kvp.Key);
			
			if(buildingData == null)
			{
				Debug.LogError("BuildingData for: " + kvp.Key + " is null!", this);
				continue;
			}

			if (buildingData.entityCategories.Contains(EntityCategory.Base))
				continue;
			
			buildingsPanels[counter].gameObject.SetActive(true);
			// The bool is false at counter 4, 9, 14 and so on, which is every fifth panel. The
			// counter < Count check holds for every panel reached here.
			buildingsPanels[counter].Initialize(buildingData, kvp.Value, ((counter + 1) % 5 != 0 && counter < buildingsAndCounts.Count));
			counter++;
		}

		// Hides the unused panels so leftovers from a previous mission don't stay visible.
		for (int i = counter; i < buildingsPanels.Length; i++)
		{
			buildingsPanels[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Disables building and finishes the current game before requesting campaign setup. Success
	/// moves to the LoadingGameplay state, while failure only logs a warning.
	/// </summary>
	private void LoadGameplay()
	{
		isAttackClicked = false;
		
		DestroyableSingleton<BuildManager>.instance.Disable();
        DestroyableSingleton<GameplayManager>.instance.FinishGame();

		GameManager.instance.SetupCampaign(initData.levelCodeName, OnSetupCampaignSuccess, OnSetupCamapignFail);
	}
	
	private void OnSetupCamapignFail(BattleFailReason reason)
	{
		Debug.LogWarning("SetupCampaignFail: " + reason);
	}
	
	private void OnSetupCampaignSuccess()
	{
		GameStateManager.GoToState(GameStateType.LoadingGameplay);
	}
}
