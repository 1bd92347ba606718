/*
 * Drives the in-battle HUD as a data-bound view model, where each notifying setter stores its
 * value and raises a change under the property's name. Start decides whether surrender is allowed
 * and picks crown or star progress icons by enemy mode. It then launches UpdateTimerAndProgress,
 * which waits for the gameplay manager and portal controller to exist. Once the portal disappears,
 * that coroutine writes the remaining time, the destruction percentage and newly earned stars each
 * frame until the game's finish event fires. Surrender is the confirm callback of the popup opened
 * by OnRetreatClicked. The toggle methods flip display flags and cache the child components they
 * switch on first use.
 */
using System;
using System.Collections;
using Assets.Scripts.InGameModels;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Foundation;
using Foundation.Databinding;
using Foundation.Tasks;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIGameplayHUD : GUIViewModel
{
	private const string HEALTH_PERCENTAGE_TEMPLATE = "{0}%";

	public Material healthBarMaterial;

    public GUIGameplayHUDSkills HUDSkills;

    /// <summary>
    /// Star slots revealed as destruction progress earns stars; index n-1 holds star n, and the
    /// final reveal loop runs over the whole array.
    /// </summary>
    public GameObject[] estimatedStars;

	public Sprite fullStarSprite;

	public Sprite emptyStarSprite;

	public Sprite fullCrownSprite;

	public Sprite emptyCrownSprite;

	public GUIGameplayHUDStarsCrownsProgressAnimator starsCrownsProgressAnimator;

	public GUIGameplayHUDManaAndHP manaPanel;

	public GUIGameplayHUDHealthBars healthBars;

	/// <summary>
	/// Images switched on and off together by ToggleShadowsVisibility; the array must be assigned
	/// before that is called.
	/// </summary>
	public ProImage[] shadows;

	private string bottomPartAnimationName;

	private string battleTimeText;

	private string destructionProgressText;

	private bool canRetreat;

	private bool isInReplayMode;

	private bool isInFirstTutorialBattle;

	private bool isShowingHowCardsInBattleWorks;

	private bool isSurrenderButtonVisible;

	/// <summary>
	/// Computed once in Start; the portal handler restores IsSurrenderButtonVisible to this value
	/// after the portal disappears.
	/// </summary>
	private bool isSurrenderButtonAllowed;

	private Sprite fullProgressIconImage;

	private Sprite emptyProgressIconImage;

	/// <summary>
	/// Handle of the running timer coroutine, set in Start and reset to null when the coroutine
	/// runs to its end.
	/// </summary>
	private Coroutine Cor_UpdateTimerAndProgress;

	private bool hasSurrended;

	private bool hasTimeEnded;

	/// <summary>
	/// Stars already animated; it rises by at most one per frame, so several stars earned at once
	/// animate one after another.
	/// </summary>
	private int starsShown;

	private bool surrentderButtonEnabled;

	/// <summary>
	/// Cached on the first ToggleAnimations call, or again whenever the cache is empty.
	/// </summary>
	private Animator[] HUDAnimators;

	/// <summary>
	/// GameObjects of every ProFillAmmountBinder below this HUD, gathered on the first
	/// ToggleCardsCooldownAnimations call.
	/// </summary>
	private GameObject[] cardCooldownGOs;

	private bool areAnimationsEnabled = true;

	private bool areCooldownAnimationsEnabled = true;

	private bool areShadowsVisible = true;

	private bool onlyAnimations;

	public string BottomPartAnimationName
	{
		get
		{
			return bottomPartAnimationName;
		}
		set
		{
			bottomPartAnimationName = value;
			// The name string passed here is the key bound widgets listen on, so it has to match
			// the property name; every notifying setter below follows the same pattern.
			NotifyProperty("BottomPartAnimationName", BottomPartAnimationName);
		}
	}

	public string BattleTimeText
	{
		get
		{
			return battleTimeText;
		}
		set
		{
			battleTimeText = value;
			NotifyProperty("BattleTimeText", BattleTimeText);
		}
	}

	public string DestructionProgressText
	{
		get
		{
			return destructionProgressText;
		}
		set
		{
			destructionProgressText = value;
			NotifyProperty("DestructionProgressText", DestructionProgressText);
		}
	}

	public bool SurrentderButtonEnabled
	{
		get
		{
			return surrentderButtonEnabled;
		}
		set
		{
			surrentderButtonEnabled = value;
			NotifyProperty("SurrentderButtonEnabled", SurrentderButtonEnabled);
		}
	}

	public bool CanRetreat
	{
		get
		{
			return canRetreat;
		}
		set
		{
			canRetreat = value;
			NotifyProperty("CanRetreat", CanRetreat);
		}
	}

	public bool IsInReplayMode
	{
		get
		{
			return isInReplayMode;
		}
		set
		{
			isInReplayMode = value;
			NotifyProperty("IsInReplayMode", IsInReplayMode);
		}
	}

	public bool IsInFirstTutorialBattle
	{
		get
		{
			return isInFirstTutorialBattle;
		}
		set
		{
			isInFirstTutorialBattle = value;
			NotifyProperty("IsInFirstTutorialBattle", IsInFirstTutorialBattle);
		}
	}

	public bool IsShowingHowCardsInBattleWorks
	{
		get
		{
			return isShowingHowCardsInBattleWorks;
		}
		set
		{
			isShowingHowCardsInBattleWorks = value;
			NotifyProperty("IsShowingHowCardsInBattleWorks", IsShowingHowCardsInBattleWorks);
		}
	}

	public bool IsSurrenderButtonVisible
	{
		get
		{
			return isSurrenderButtonVisible;
		}
		set
		{
			isSurrenderButtonVisible = value;
			NotifyProperty("IsSurrenderButtonVisible", IsSurrenderButtonVisible);
		}
	}

	public Sprite FullProgressIconImage
	{
		get
		{
			return fullProgressIconImage;
		}
		set
		{
			fullProgressIconImage = value;
			NotifyProperty("FullProgressIconImage", FullProgressIconImage);
		}
	}

	public Sprite EmptyProgressIconImage
	{
		get
		{
			return emptyProgressIconImage;
		}
		set
		{
			emptyProgressIconImage = value;
			NotifyProperty("EmptyProgressIconImage", EmptyProgressIconImage);
		}
	}

	public void CancelSkillCaptureButtonOnClick()
	{
		// Clicks made while no skill is being captured do nothing.
		if (SkillInputController.IsCapturing)
		{
			Player.LocalPlayer.CancelSkill();
		}
	}

	public void HideHUD()
	{
		Animator.Play("HideAll");
		// Besides playing the HideAll state, the health-bar singleton's GameObject is deactivated
		// directly.
		GUIGameplayHealthBars.instance.gameObject.SetActive(false);
	}

	public void OnRetreatClicked()
	{
		// Declared before the call so the Esc closure below can capture it and compare it with the
		// current popup.
		PopupMessage popMesg = null;
		// Surrender runs on confirm; the other callback hands Esc back to GUIGameplay.HandleEsc.
		popMesg = PopupWindow.instance.ShowPopup(PopupCase.Surrender, null, Surrender, delegate
		{
			PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIGameplay>.instance.HandleEsc);
		}, true);
		// While the popup is open, Esc cancels it, but only if it is still the current popup, so
		// another popup shown meanwhile is left alone.
		PersistentSingleton<InputManager>.instance.RegisterEscAction(delegate
		{
			if (popMesg == PopupWindow.instance.CurrentPopupMessage)
			{
				popMesg.Cancel();
			}
		});
	}

	public void OnSwitchViewClicked()
	{
		// The bool cast uses Unity's object truthiness, so a destroyed controller also takes the
		// error branch.
		if ((bool)DestroyableSingleton<CameraController>.instance)
		{
			DestroyableSingleton<CameraController>.instance.SwitchView();
		}
		else
		{
			this.LogError("Failed to switch view, no camera controller");
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Start()
	{
		StartCoroutine(ConnectPlayerEvents());
		// Stops any earlier timer coroutine before a new one is started further down.
		if (Cor_UpdateTimerAndProgress != null)
		{
			StopCoroutine(Cor_UpdateTimerAndProgress);
		}
		CanRetreat = false;
		// Surrender is allowed by default; only campaign battles can turn it off.
		bool campaignAllowsSurrender = true;
		if (DestroyableSingleton<GameplayManager>.instance.GameSetup.enemyMode == EnemyMode.Campaign)
		{
			Core.InitData.CampaignInitData campaignInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindCampaign(DestroyableSingleton<GameplayManager>.instance.DefendSettings.playerName);
			// Stays true unless the campaign is found at stage 0 or 1 and the FTUE manager exists
			// and can still trigger HeroSkill; for example, stage 1 with that event pending gives
			// false.
			campaignAllowsSurrender = campaignInitData == null || campaignInitData.stage > 1 || PersistentSingleton<FTUEEventsManager>.instance == null || !PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.HeroSkill, true);
		}
		Cor_UpdateTimerAndProgress = StartCoroutine(UpdateTimerAndProgress());
		IsInReplayMode = DestroyableSingleton<GameplayManager>.instance.PlayMode == PlayMode.Playback;
		IsInFirstTutorialBattle = PersistentSingleton<TutorialManager>.instance.IsInFirstTutorialBattle;
		IsShowingHowCardsInBattleWorks = PersistentSingleton<TutorialManager>.instance.IsShowingHowCardsInBattleWorks;
		// All three must hold: not the first tutorial battle, not a playback, and campaign
		// permission.
		isSurrenderButtonAllowed = !PersistentSingleton<TutorialManager>.instance.IsInFirstTutorialBattle && DestroyableSingleton<GameplayManager>.instance.PlayMode != PlayMode.Playback && campaignAllowsSurrender;
		// UpdateTimerAndProgress hides the button again once the game is initialized, and shows it
		// only after the portal disappears.
		IsSurrenderButtonVisible = isSurrenderButtonAllowed;
		hasSurrended = false;
		hasTimeEnded = false;
		// PvP uses crowns as progress icons; every other enemy mode uses stars.
		if (DestroyableSingleton<GameplayManager>.instance.GameSetup.enemyMode == EnemyMode.PvP)
		{
			FullProgressIconImage = fullCrownSprite;
			EmptyProgressIconImage = emptyCrownSprite;
		}
		else
		{
			FullProgressIconImage = fullStarSprite;
			EmptyProgressIconImage = emptyStarSprite;
		}
		SurrentderButtonEnabled = !GameplayManager.IsInReplay;
	}

	private IEnumerator ConnectPlayerEvents()
	{
		while (Player.LocalPlayer == null)
		{
			yield return null;
		}
	}

	private IEnumerator UpdateTimerAndProgress()
	{
		// Waits frame by frame until the gameplay manager exists and reports it is initialized.
		while (DestroyableSingleton<GameplayManager>.instance == null || !DestroyableSingleton<GameplayManager>.instance.IsGameInitialized)
		{
			yield return null;
		}
		// Polls every 0.1 s, because the portal handler below subscribes on this controller.
		while (DestroyableSingleton<PortalController>.instance == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		bool gameNotFinished = true;
		GameplayManager gm = DestroyableSingleton<GameplayManager>.instance;
		// The finish event flips this flag to end the per-frame loop; the handler is removed after
		// the loop.
		Action<float> gameFinishAction = delegate
		{
			gameNotFinished = false;
		};
		gm.onFinishGame += gameFinishAction;
		// Retreat and surrender stay blocked while the portal is active.
		IsSurrenderButtonVisible = false;
		CanRetreat = false;
		bool doOnlyLateUpdateOfCanRetreat = false;
		// Campaign skirmish at stage 0 or 1 hides the timer. Stage 1 later only enables retreat,
		// while stage 0 during a tutorial ends the coroutine here, leaving CanRetreat false.
		if (gm.GameSetup.enemyMode == EnemyMode.Campaign && gm.GameSetup.gameMode == GameMode.SkirmishA)
		{
			Core.InitData.CampaignInitData campaignData = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindCampaign(gm.DefendSettings.playerName);
			if (campaignData != null && campaignData.stage <= 1)
			{
				Singleton<GUIGameplay>.instance.timer.SetActive(false);
				if (campaignData.stage == 1)
				{
					doOnlyLateUpdateOfCanRetreat = true;
				}
				else if (PersistentSingleton<TutorialManager>.instance.IsInTutorial)
				{
					yield break;
				}
			}
		}
		float battleTimeLimit = gm.BattleTimeLimit;
		// The full limit is split into minutes and seconds; for example, 185 s gives 3 and 5, and
		// Max clamps negative parts to 0.
		int currentBattleTimeInMinutes = Math.Max(0, (int)(battleTimeLimit / 60f));
		int currentBattleTimeInSeconds = Math.Max(0, (int)((float)battleTimeLimit - currentBattleTimeInMinutes * 60f));
		string arg = string.Format(LocalizationService.Instance.Get("TIME_MINUTES_SECONDS"), currentBattleTimeInMinutes, currentBattleTimeInSeconds);
		BattleTimeText = arg;
		bool portalDisappeared = false;
		Action<PortalState, PortalState> action = null;
		// Kept in a named variable so the handler can unsubscribe itself. It acts once, on the
		// BecomingInvisible to Inactive transition.
		action = delegate(PortalState oldState, PortalState newState)
		{
			if (oldState == PortalState.BecomingInvisible && newState == PortalState.Inactive)
			{
				portalDisappeared = true;
				IsSurrenderButtonVisible = isSurrenderButtonAllowed;
				DestroyableSingleton<PortalController>.instance.onPortalStateChange -= action;
			}
		};
		DestroyableSingleton<PortalController>.instance.onPortalStateChange += action;
		// Polls the flag set by the handler every 0.05 s.
		while (!portalDisappeared)
		{
			yield return new WaitForSeconds(0.05f);
		}
		CanRetreat = true;
		// Stage-1 campaign skirmish needs only CanRetreat, so no timer or progress updates follow.
		if (doOnlyLateUpdateOfCanRetreat)
		{
			yield break;
		}
		starsShown = 0;
		while (gameNotFinished)
		{
			// Remaining time is split each frame; for example, 95.7 s shows 1 and 35. Below 30 s
			// the text gets a red rich-text tag.
			float timeRemains = gm.BattleTimeLimit - gm.CurrentBattleTime;
			int currentBattleTimeInMinutes3 = Math.Max(0, (int)(timeRemains / 60f));
			int currentBattleTimeInSeconds2 = Math.Max(0, (int)(timeRemains - currentBattleTimeInMinutes3 * 60f));
			string batteTimeText = string.Format(LocalizationService.Instance.Get("TIME_MINUTES_SECONDS"), currentBattleTimeInMinutes3, currentBattleTimeInSeconds2);
			if (timeRemains < 30f)
			{
				batteTimeText = "<color=red>" + batteTimeText + "</color>";
			}
			BattleTimeText = batteTimeText;
			float progress = gm.CalcDestructionProgress();
			// Floors while running, so 0.999 reads 99%.
			DestructionProgressText = Mathf.FloorToInt(progress * 100f) + "%";
			int stars = GameplayManager.CalcStarsForDestructionProgress(progress);
			// At most one new star per frame: the animator moves an icon to the slot's position
			// and size, and activates the slot when it finishes.
			if (starsShown < stars)
			{
				starsShown++;
				ProImage targetImage = estimatedStars[starsShown - 1].GetComponent<ProImage>();
				starsCrownsProgressAnimator.Animate(gm.GameSetup.enemyMode, starsShown, targetImage.rectTransform.position, targetImage.rectTransform.sizeDelta, delegate
				{
					targetImage.gameObject.SetActive(true);
				});
			}
			yield return null;
		}
		// One final pass after the game finishes, truncating through doubles.
		battleTimeLimit = gm.BattleTimeLimit - gm.CurrentBattleTime;
		double currentBattleTimeInMinutes2 = Math.Truncate(battleTimeLimit / 60f);
		double currentBattleTimeInSeconds3 = Math.Truncate((double)battleTimeLimit - currentBattleTimeInMinutes2 * 60.0);
		string arg2 = string.Format(LocalizationService.Instance.Get("TIME_MINUTES_SECONDS"), currentBattleTimeInMinutes2, currentBattleTimeInSeconds3);
		if (battleTimeLimit < 30f)
		{
			arg2 = "<color=red>" + arg2 + "</color>";
		}
		BattleTimeText = arg2;
		float destructionProgress = gm.CalcDestructionProgress();
		// Rounds up here, so 0.991 shows 100%, unlike the floored value shown during play.
		DestructionProgressText = Mathf.CeilToInt(destructionProgress * 100f) + "%";
		int value = GameplayManager.CalcStarsForDestructionProgress(destructionProgress);
		// Sets the slots straight from the final progress, activating exactly the earned count
		// without animation.
		for (int i = 0; i < estimatedStars.Length; i++)
		{
			estimatedStars[i].SetActive(i < value);
		}
		gm.onFinishGame -= gameFinishAction;
		Cor_UpdateTimerAndProgress = null;
	}

	private void Surrender()
	{
		// Records the surrender, then destroys the local player's forces.
		hasSurrended = true;
		KillHero();
	}

	private void KillHero()
	{
		foreach (Entity entity in Player.LocalPlayer.Entities)
		{
			if (entity.IsTargetable)
			{
				// Each targetable local entity takes an undodgable magic hit of 100000 times its
				// maximum life.
				entity.Controller.HandleHit(entity, (entity.MaxLife * 100000f).ToDmgInstance(DamageType.Magic, DamageAttribute.Undodgable), null, HitAttribute.Normal);
			}
		}
	}

	public bool AreAnimationsEnabled
	{
		get
		{
			return areAnimationsEnabled;
		}
	}

	public bool AreCooldownAnimationsEnabled
	{
		get
		{
			return areCooldownAnimationsEnabled;
		}
	}

	public bool AreShadowsVisible
	{
		get
		{
			return areShadowsVisible;
		}
	}

	public bool OnlyAnimations
	{
		get
		{
			return onlyAnimations;
		}
	}

	public void ToggleAnimations()
	{
		areAnimationsEnabled = !AreAnimationsEnabled;
		// The cache is rebuilt only when it is null or empty, so animators added later are missed
		// once it is filled.
		if (HUDAnimators == null || HUDAnimators.Length == 0)
		{
			HUDAnimators = GetComponentsInChildren<Animator>();
		}
		for (int i = 0; i < HUDAnimators.Length; i++)
		{
			HUDAnimators[i].enabled = AreAnimationsEnabled;
		}
	}

	public void ToggleCardsCooldownAnimations()
	{
		areCooldownAnimationsEnabled = !AreCooldownAnimationsEnabled;
		// Same lazy caching as ToggleAnimations, keyed on the fill-amount binder components.
		if (cardCooldownGOs == null || cardCooldownGOs.Length == 0)
		{
			ProFillAmmountBinder[] componentsInChildren = GetComponentsInChildren<ProFillAmmountBinder>();
			cardCooldownGOs = new GameObject[componentsInChildren.Length];
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				cardCooldownGOs[i] = componentsInChildren[i].gameObject;
			}
		}
		for (int j = 0; j < cardCooldownGOs.Length; j++)
		{
			// Hides or shows the whole GameObject of each cooldown fill, not just the component.
			cardCooldownGOs[j].SetActive(AreCooldownAnimationsEnabled);
		}
	}

	public void ToggleShadowsVisibility()
	{
		areShadowsVisible = !areShadowsVisible;
		for (int i = 0; i < shadows.Length; i++)
		{
			shadows[i].enabled = areShadowsVisible;
		}
	}

	public void ToggleOnlyAnimations()
	{
		onlyAnimations = !onlyAnimations;
	}
}
