/*
 * Shows one matchmaking opponent in a data-bound panel: name, level, trophies, clan and avatar,
 * wins, reward chests, trophy stakes, arena frame, dragon render, defence deck cards and building
 * cards. Data arrives through UpdateWithNewMatchmakingData, which either redraws at once or leaves
 * the redraw to the mid-animation event, so the content swap happens during the change animation.
 * Each bound property raises NotifyProperty when set. Awake gives the dragon image its own
 * material copy, so the render texture assigned later changes only this panel.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using Foundation.Tasks;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildChoosePlayerPlayerPanel : ObservableBehaviour
{
	public GUIBuildChoosePlayerPlayerPanelRewardsController rewardsController;
	public GUIClanAvatarController clanAvatar;
	public ProListHelper buildingsListPLH;
	public ProImage dragonImage;
	public RectTransform cardsAndDragonInfoContainer;

	private ProList<GUIBuildChoosePlayerPreviewCard> buildingCardsList;
	public ProListHelper defenseCardsListPLH;
	private ProList<GUIBuildChoosePlayerPreviewCard> defenseCardsList;

	private bool attackButtonEnabled;
	private string name;
	private int level;
	private int trophies;
	private string clanName;
	private int attacskWon;
	private int defenseskWon;
	private int chestCount;
	private bool isAnyPlayerAvailable;
	private string trophiesToWin;
	private string trophiesToLoose;

	private Vector2[] dragonImagesPositions = new Vector2[]
	{
		new Vector2(45,33),
		new Vector2(0,0),
		new Vector2(28,0),
		new Vector2(28,0)
	};

	/// <summary>
	/// The latest data stored by UpdateWithNewMatchmakingData and read by RefreshPanel, which needs
	/// it set before it runs.
	/// </summary>
	private MatchmakingData matchmakingData;
	/// <summary>
	/// Cleared by the end-of-animation event; it is otherwise set only through IsAnimating.
	/// </summary>
	private bool isAnimating;

	public Sprite FrameSprite
	{
		get { return frameSprite; }
		set { frameSprite = value; NotifyProperty("FrameSprite", FrameSprite); }
	}

	private Sprite frameSprite;

	public bool IsAnimating
	{
		get { return isAnimating; }
		set { isAnimating = value;}
	}

	public bool AttackButtonEnabled
	{
		get { return attackButtonEnabled; }
		set { attackButtonEnabled = value;NotifyProperty("AttackButtonEnabled", AttackButtonEnabled); }
	}

	public string Name
	{
		get { return name; }
		set { name = value; NotifyProperty("Name", Name); }
	}

	public int Level
	{
		get { return level; }
		set { level = value; NotifyProperty("Level", Level); }
	}

	public int Trophies
	{
		get { return trophies; }
		set { trophies = value; NotifyProperty("Trophies", Trophies); }
	}

	public string ClanName
	{
		get { return clanName; }
		set { clanName = value; NotifyProperty("ClanName", ClanName); }
	}

	public int AttacksWon
	{
		get { return attacskWon; }
		set { attacskWon = value; NotifyProperty("AttacksWon", AttacksWon); }
	}

	public int DefensesWon
	{
		get { return defenseskWon; }
		set { defenseskWon = value; NotifyProperty("DefensesWon", DefensesWon); }
	}

	public int ChestCount
	{
		get { return chestCount; }
		set { chestCount = value; NotifyProperty("ChestCount", ChestCount); }
	}

	public bool IsAnyPlayerAvailable
	{
		get { return isAnyPlayerAvailable; }
		set { isAnyPlayerAvailable = value; NotifyProperty("IsAnyPlayerAvailable", IsAnyPlayerAvailable); }
	}

	public string TrophiesToWin
	{
		get { return trophiesToWin; }
		set { trophiesToWin = value; NotifyProperty("TrophiesToWin", TrophiesToWin); }
	}

	public string TrophiesToLoose
	{
		get { return trophiesToLoose; }
		set { trophiesToLoose = value; NotifyProperty("TrophiesToLoose", TrophiesToLoose); }
	}

	/// <summary>
	/// With refreshPanel false the data is only stored, and the visible panel changes later when
	/// MiddleOfChaningPlayerAnimation calls RefreshPanel.
	/// </summary>
	public void UpdateWithNewMatchmakingData(MatchmakingData mmData, bool refreshPanel = true)
	{
		matchmakingData = mmData;

		if (refreshPanel)
			RefreshPanel();
	}

	public void SetIsAnyPlayerAvailable(bool value)
	{
		IsAnyPlayerAvailable = value;
	}

	// Executed from animation as Animation Event
	public void MiddleOfChaningPlayerAnimation()
	{
		RefreshPanel();
	}

	// Executed from animation as Animation Event
	public void EndOfChaningPlayerAnimation()
	{
		isAnimating = false;
	}

	private void RefreshPanel()
	{
		Name = matchmakingData.Name;
		Level = matchmakingData.Level;
		// A negative trophy count is shown as 0; for example, -15 displays as 0.
		Trophies = Mathf.Clamp(matchmakingData.Trophies, 0, int.MaxValue);

		bool clanAvailable = matchmakingData.Clan.IsNotNullOrEmpty();
		ClanName = clanAvailable ? matchmakingData.Clan : "(No clan)";
		clanAvatar.gameObject.SetActive(clanAvailable);
		if (clanAvailable)
		{
			// The clan avatar string is parsed into ClanAvatarSettings before it is applied to the
			// avatar widget.
			clanAvatar.SetAvatarValues(ClanData.AvatarStringToAvatarSettings(matchmakingData.ClanAvatar));
		}

		AttacksWon = matchmakingData.WinsAttacks;

		DefensesWon = matchmakingData.WinsDefences;

		rewardsController.Initialize(matchmakingData.Chests, false);

		TrophiesToWin = string.Format("{0}", matchmakingData.TrophiesToWin);
		// A nonzero loss is shown with a minus sign, so 12 becomes "-12", while 0 stays "0".
		TrophiesToLoose = string.Format(matchmakingData.TrophiesToLose != 0 ? "-{0}" : "{0}",
			matchmakingData.TrophiesToLose);

		// Walks Arenas in order and keeps the last one whose minTrophies is at or below the raw
		// trophy count, stopping at the first higher one. With minimums 0, 400 and 800 and 650
		// trophies, the 400 arena is picked. Below the first minimum, Arenas[0] stays.
		var arenaData = InitDataManager.instance.Arenas[0];
		int trophies = matchmakingData.Trophies;
		foreach (ArenaInitData data in InitDataManager.instance.Arenas)
			if (trophies >= data.minTrophies)
				arenaData = data;
			else
				break;

		if (matchmakingData.Dragon != null)
		{
			if (!dragonImage.gameObject.activeInHierarchy)
			{
				dragonImage.gameObject.SetActive(true);
			}
			DragonInitData currentStageInitData = matchmakingData.Dragon.GetCurrentStageInitData();
			// Uses the stage's first skin name if it has one, otherwise the dragon's own code
			// name, as the render texture key.
			var codeName = currentStageInitData.skinNames.Count > 0 ? currentStageInitData.skinNames[0] : matchmakingData.Dragon.codeName;
			dragonImage.material.mainTexture =
				SkinToRenderTextureManager.instance.GetRenderTextureBySkinCodeName(codeName, SkinToRenderTextureManager.TextureSize.Big);
			// Marks the material dirty so the UI redraws with the new texture.
			dragonImage.SetMaterialDirty();
			dragonImage.gameObject.SetActive(true);
		}
		else
		{
			dragonImage.gameObject.SetActive(false);
		}

		// A failed frame sprite lookup is only logged, and FrameSprite keeps its previous value.
		try
		{
			FrameSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("PvpFrame" + arenaData.level);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}

		// Defense shows cards from matchmaking data defense deck
		if (defenseCardsList == null)
		{
			// The list is created on the first refresh; later refreshes recycle the old card views
			// before adding new ones.
			defenseCardsList = new ProList<GUIBuildChoosePlayerPreviewCard>(defenseCardsListPLH);
		}
		else
		{
			defenseCardsList.RecycleAll();
		}

		if (matchmakingData.DefendDeck != null)
		{
			GameCard card;
			foreach (var cardCodeName in matchmakingData.DefendDeck)
			{
				card = InitDataManager.instance.FindGameCard(cardCodeName);
				var newCard = defenseCardsList.AddNew();
				// Each defence card is shown with count 1.
				newCard.Prepare(new GUIBuildChoosePlayerPreviewCardDataModel(card, 1, false));
				newCard.UpdateView();
			}
		}


		// Attack shows end contents of matchmaking data
		if (buildingCardsList == null)
		{
			buildingCardsList = new ProList<GUIBuildChoosePlayerPreviewCard>(buildingsListPLH);
		}
		else
		{
			buildingCardsList.RecycleAll();
		}

		foreach (KeyValuePair<string, int> keyValuePair in matchmakingData.BuildingsCounts)
		{
			var entityData = InitDataManager.instance.GetUnitData(keyValuePair.Key);
            if(entityData != null && entityData.entityCategories.Contains(EntityCategory.Base))
                continue;
			// Base-category entries were already skipped above; only unknown unit names reach this
			// log and are dropped.
			if (entityData == null)
			{
				Debug.LogError("BuildingData for: " + keyValuePair.Key + " is null!", this);
				continue;
			}

			var buildingCardCodeName = Card.SimpleToCardCodeName(entityData.entityCodeName);
			var buildingCard = InitDataManager.instance.FindGameCard(buildingCardCodeName);
			// A missing card is logged but still added below, so the preview receives a null card.
			if (buildingCard == null)
			{
				Debug.LogError("Building game card is null in generating base cards in ChoosePlayerPanel! BuildingCardCodeName: " + buildingCardCodeName);
			}

			var newCard = buildingCardsList.AddNew();

			// The count shown for each building card is its value in BuildingsCounts.
			newCard.Prepare(new GUIBuildChoosePlayerPreviewCardDataModel(buildingCard, keyValuePair.Value, true));
			newCard.UpdateView();
		}

		// Resets the container's vertical position to 0 and keeps its x, so each new opponent is
		// shown from the top.
		cardsAndDragonInfoContainer.anchoredPosition =
			new Vector2(cardsAndDragonInfoContainer.anchoredPosition.x, 0);
	}

	protected override void Awake()
	{
		// Clones the shared material so setting mainTexture in RefreshPanel does not change other
		// images that use it.
		dragonImage.material = new Material(dragonImage.material);
	}
};
