/*
 * Shows multiplayer arena details: the selected arena's image, name, trophy range, requirement
 * text and crown chest text, plus a countdown to the next star chest and the battle log count.
 * Prepare loads the arenas and the user's current arena, builds visibleArenas from that arena
 * upward and sets the browse buttons. The next and previous callbacks step through that list and
 * redraw through UpdateArenaInfo. UpdateView redraws and starts the countdown coroutine if none is
 * running, and Hide stops it. Awake subscribes to attack-count changes and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation;
using UnityEngine;
using UIPro;
using TMPro;

public class GUIBuildBattleMenuMultiplayerInfo : GUIViewModel
{
	public TextMeshProUGUI arenaRequirementsLabel;

	public ProImage globeImage;
	public ProImage arenaImage;
	public TextMeshProUGUI arenaNameLabel;
	public TextMeshProUGUI arenaTrophiesLabel;

	public TextMeshProUGUI nextChestTimeLabel;
	public TextMeshProUGUI crownChestInfoLabel;
	public ProImage crowChestImage;
	public ProImage lockedImage;
	public ProButton battleLogButton;
	public Transform battlelogIndicator;
	public TextMeshProUGUI battlelogIndicatorLabel;

	[Header("Arenas Browser")]
	public ProButton previousButton;
	public ProButton nextButton;

	[Header("Buttons")]
	public ProButton multiplayerButton;

	System.DateTime lastStarChestOpenDate;
	bool isMultiplayerAvailable;

	List<Core.InitData.ArenaInitData> arenasData;
	Core.InitData.ArenaInitData selectedArenaInitData;
	Core.InitData.ArenaInitData currentUserArenaInitData;
	Core.InitData.ChestInitData currentUserArenaCrownChestInitData;

	List<Core.InitData.ArenaInitData> visibleArenas;
	/// <summary>
	/// Index into visibleArenas; 0 is always the user's current arena, because the list starts
	/// there.
	/// </summary>
	int selectedVisibleArenasIndex = 0;
	/// <summary>
	/// Handle of the running countdown; non-null means a countdown is active, which keeps
	/// UpdateView from starting a second one.
	/// </summary>
	private IEnumerator updateNextChestTimeCoroutine;
	
	public GUIBuildBattleMenuMultiplayerInfo() { }
	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
	}

	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		lastStarChestOpenDate = User.LocalUser.LastStarChestOpenDate.ParseToUTCTime().Value;
		isMultiplayerAvailable = User.LocalUser.IsMultiplayerAvailable();
		arenasData = PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas;
		currentUserArenaInitData = User.LocalUser.GetCurrentArena();
		selectedVisibleArenasIndex = 0;
		SetSelectedArenaInitData(currentUserArenaInitData);
		
		visibleArenas = new List<Core.InitData.ArenaInitData>();
		// Arena level is used as a 1-based position in arenasData: a level 3 user gets the arenas
		// from index 2 to the end.
		for (int i = currentUserArenaInitData.level - 1; i < arenasData.Count; i++)
		{
			visibleArenas.Add(arenasData[i]);
		}

		previousButton.gameObject.SetActive(false);
		// The next button appears only when there is an arena above the current one.
		nextButton.gameObject.SetActive(visibleArenas.Count > 1);
		multiplayerButton.interactable = isMultiplayerAvailable;
	}

	void SetSelectedArenaInitData(Core.InitData.ArenaInitData arenInitData)
	{
		selectedArenaInitData = arenInitData;
		// The chest id is built from the level, so level 2 looks up "Arena2_Star".
		currentUserArenaCrownChestInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindChest(string.Format("Arena{0}_Star", selectedArenaInitData.level));
	}

	public override void UpdateView()
	{
		base.UpdateView();
		UpdateArenaInfo();

		// The countdown starts only when the last star chest was opened no more than 24 hours ago
		// and no countdown is already running. The coroutine itself runs until
		// starChestOpenInterval has elapsed.
		if (lastStarChestOpenDate.AddHours(24) >= TimeManager.CurrentUTCTime)
		{
			if (updateNextChestTimeCoroutine == null)
			{
				StartCoroutine(updateNextChestTimeCoroutine = UpdateNextChestTime());
			}
		}
		else
		{
			nextChestTimeLabel.text = string.Empty;
		}
	}

	void UpdateArenaInfo()
	{
		if (selectedArenaInitData == null)
		{
			Debug.LogError("selectedArenaInitData in UpdateArenaInfo() in GUIBuildBattleMenuMultiplayerInfo is null!!");
			return;
		}
		
		arenaImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("GlobeArena" + selectedArenaInitData.level);
		arenaNameLabel.text = LocalizationService.Instance.Get("ARENA_" + selectedArenaInitData.level);

		var normalCrownChestText = LocalizationService.Instance.Get(string.Format("SHOP_ITEM_SHOPCHESTARENA{0}_STAR", selectedArenaInitData.level));
		crowChestImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(string.Format("ShopChestArena{0}_Star", selectedArenaInitData.level));

		// The arena looks locked when multiplayer is unavailable or when a different arena is
		// being browsed. The grayscale value goes into the globe material, which Awake also
		// assigns to arenaImage, so both images change.
		bool lockedImageEnabled = !isMultiplayerAvailable || selectedArenaInitData != currentUserArenaInitData;
		lockedImage.gameObject.SetActive(lockedImageEnabled);
		globeImage.material.SetFloat("_GrayscaleProgress", lockedImageEnabled ? 1f : 0f);

		// arenasData[level] is read as the next arena: a level 2 arena with 400 minimum trophies
		// and a next arena at 800 shows "400-800" plus the trophy sprite. The last arena shows
		// "400+" instead.
		if (arenasData.Last() != selectedArenaInitData)
		{
			arenaTrophiesLabel.text = string.Format("{0}-{1}{2}",
				selectedArenaInitData.minTrophies,
				arenasData[selectedArenaInitData.level].minTrophies,
				TMProSprites.GetSpriteString(TMProSprites.Trophy));
		}
		else
		{
			arenaTrophiesLabel.text = string.Format("{0}{1}+", selectedArenaInitData.minTrophies, TMProSprites.GetSpriteString(TMProSprites.Trophy));
		}

		if (!isMultiplayerAvailable)
		{
			arenaRequirementsLabel.text = string.Format(LocalizationService.Instance.Get("BATTLE_MULTIPLAYER_UNLOCK_CONDITION"), PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.campaignIdFinishedForPVP + 1);
			crownChestInfoLabel.text = normalCrownChestText;
		}
		else if (selectedArenaInitData == currentUserArenaInitData)
		{
			if (arenasData.Last() != selectedArenaInitData)
			{
				// Trophies still needed equal the next arena's minimum minus the user's trophies;
				// at 650 trophies with the next arena at 800, this shows 150.
				arenaRequirementsLabel.text = string.Format(LocalizationService.Instance.Get("BATTLE_TROPHIES_TO_NEXT_ARENA"),
					(arenasData[currentUserArenaInitData.level].minTrophies - User.LocalUser.Trophies) + TMProSprites.GetSpriteString(TMProSprites.Trophy));
			}
			else
			{
				arenaRequirementsLabel.text = string.Empty;
			}

			// Stars are clamped to 0..10 against a fixed 10, so 12 stars shows "10/10".
			crownChestInfoLabel.text = string.Format(LocalizationService.Instance.Get("BATTLE_TO_GET_CROWN_CHEST"),
				string.Format("{0}/{1}{2}", Mathf.Clamp(User.LocalUser.StarsForChest, 0, 10), 10, TMProSprites.GetSpriteString(TMProSprites.Crown)),
				normalCrownChestText);
		}
		else
		{
			crownChestInfoLabel.text = normalCrownChestText;
			// When a higher arena is being browsed, visibleArenas[selectedVisibleArenasIndex] is
			// that same arena, so the text gives the trophies needed to reach it.
			arenaRequirementsLabel.text = string.Format(LocalizationService.Instance.Get("BATTLE_TROPHIES_TO_ADVANCE"),
				(visibleArenas[selectedVisibleArenasIndex].minTrophies - User.LocalUser.Trophies) + TMProSprites.GetSpriteString(TMProSprites.Trophy));
		}
	}

	/// <summary>
	/// Refreshes the label every half second until the interval elapses. It then clears the label
	/// and nulls the handle so a later UpdateView can start a new countdown.
	/// </summary>
	IEnumerator UpdateNextChestTime()
	{
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		while (lastStarChestOpenDate.AddSeconds(PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.starChestOpenInterval) > TimeManager.CurrentUTCTime)
		{
			nextChestTimeLabel.text =  string.Format(LocalizationService.Instance.Get("BATTLE_NEXT_CHEST_TIME"), GetNextChestTimeString());
			yield return wait;
		}

		nextChestTimeLabel.text = string.Empty;
		updateNextChestTimeCoroutine = null;
	}

	string GetNextChestTimeString()
	{
		// Under 60 seconds gives "< 1min", under an hour passes 1 to the formatter, and anything
		// longer passes 2; 45 seconds left gives "< 1min".
		if (lastStarChestOpenDate.AddSeconds(PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.starChestOpenInterval) > TimeManager.CurrentUTCTime)
		{
			var remainingSeconds = (int)(lastStarChestOpenDate.AddSeconds(PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.starChestOpenInterval) - TimeManager.CurrentUTCTime).TotalSeconds;

			if (remainingSeconds < 60)
			{
				return "< 1min";
			}
			else if (remainingSeconds < 3600)
			{
				return TimeFormatter.GetPrettyTimeFormat(remainingSeconds, 1);
			}

			return TimeFormatter.GetPrettyTimeFormat(remainingSeconds, 2);
		}

		return string.Empty;
	}

	public override void Hide()
	{
		// The handle is nulled with the stop, so the next UpdateView restarts the countdown rather
		// than assuming one is still running.
		if (updateNextChestTimeCoroutine != null)
		{
			StopCoroutine(updateNextChestTimeCoroutine);
			updateNextChestTimeCoroutine = null;
		}
		
		base.Hide();
	}

	void UpdateBattlelog(int attacks)
	{
		// With zero attacks the button is disabled and the indicator hidden, though the label is
		// still set to "0".
		battleLogButton.interactable = attacks > 0;
		battlelogIndicator.gameObject.SetActive(attacks > 0);
		battlelogIndicatorLabel.text = attacks.ToString();
	}

	protected override void Awake()
	{
		base.Awake();

		UpdateBattlelog(User.LocalUser.AttacksSinceLastLogin);
		User.LocalUser.onAttacksSinceLastLoginChanged += UpdateBattlelog;

		// A copied material keeps the grayscale changes from reaching other objects that use the
		// original material; arenaImage then shares the copy.
		globeImage.material = new Material(globeImage.material);
		arenaImage.material = globeImage.material;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// User.LocalUser can be null during teardown, so unsubscribing is skipped in that case.
		if (User.LocalUser != null)
		{
			User.LocalUser.onAttacksSinceLastLoginChanged -= UpdateBattlelog;
		}
	}
	
	#region Callbacks
	public void OnFightIndCampaignButtonClick()
	{
		GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
		Singleton<GUIBuild>.instance.ChoosePlayer.PreShow(() =>
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ChoosePlayer);
		});
	}

	public void OnBattleLogButtonClick()
	{
		Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.BattlelogMenu);
	}

	public void OnCrownChestClick()
	{
		if (currentUserArenaCrownChestInitData == null)
		{
			Debug.LogError("currentUserArenaCrownChestInitData in GUIBuildBattleMenuMultiplayerInfo is null!");
			return;
		}
		
		Singleton<GUIBuild>.instance.chestPreviewPopup.ShowPreview(currentUserArenaCrownChestInitData);
	}

	public void OnNextButtonClick()
	{
		// There is no bounds check here; the index stays valid only because the next button is
		// hidden at the last entry.
		selectedVisibleArenasIndex++;
		selectedArenaInitData = visibleArenas[selectedVisibleArenasIndex];
		SetSelectedArenaInitData(selectedArenaInitData);
		if (selectedVisibleArenasIndex >= visibleArenas.Count - 1)
		{
			nextButton.gameObject.SetActive(false);
		}
		previousButton.gameObject.SetActive(true);

		UpdateArenaInfo();
	}

	public void OnPreviousButtonClick()
	{
		// Like the next callback, this depends on the previous button being hidden at index 0.
		selectedVisibleArenasIndex--;
		selectedArenaInitData = visibleArenas[selectedVisibleArenasIndex];
		SetSelectedArenaInitData(selectedArenaInitData);
		if (selectedVisibleArenasIndex <= 0)
		{
			previousButton.gameObject.SetActive(false);
		}
		nextButton.gameObject.SetActive(true);

		UpdateArenaInfo();
	}
	#endregion
	
	#region Key Generators
	public override void SetupKeyGenerators()
	{
		base.SetupKeyGenerators();
		// The handler returns either the unlock-condition text, while multiplayer is unavailable,
		// or another key.
		labelKeyGenerators.Add("FT_GUIBuildBattleMenu_MultiplayerButton", HandleRankingInactiveClick);
	}
	
	private string HandleRankingInactiveClick()
	{
		if (!User.LocalUser.IsMultiplayerAvailable())
		{
			return string.Format(LocalizationService.Instance.Get("BATTLE_MULTIPLAYER_UNLOCK_CONDITION"), PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.campaignIdFinishedForPVP + 1);
		}
		return "FT_PlayerHUD_BigContainerButton";
	}
	#endregion
}
