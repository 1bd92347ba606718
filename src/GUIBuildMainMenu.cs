/*
 * Drives the build screen's main menu as a bindable view model. Its property setters push values
 * to the UI through NotifyProperty, and its click handlers open other menus through
 * MainMenuController.GoToMenu. It also switches into and out of a chest screen with a camera fade,
 * keeps badge counters for storage, cards, war and shop, and runs one coroutine that counts down
 * to the next free chest. Start subscribes to user, shop and global events and OnDestroy removes
 * them; Show subscribes to chest-view events and Hide or OnDisable removes them. isInChestScreen
 * and nextFreeChestTimerCor are the state these paths share.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Core;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using Foundation;
using UIPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class GUIBuildMainMenu : GUIBuildViewModel
{
    /// <summary>
    /// Backing fields for the bindable properties at the end of the class. Every enabled and
    /// selected flag starts true, so each button is enabled and selected until code assigns
    /// otherwise.
    /// </summary>
    private bool settingsButtonEnabled = true;
    private bool warButtonEnabled = true;
    private bool mailboxButtonEnabled = true;
    private bool cardsButtonEnabled = true;
    private bool clanButtonEnabled = true;
    private bool rankingButtonEnabled = true;
    private bool shopButtonEnabled = true;

    private bool warButtonSelected = true;
    private bool mailboxButtonSelected = true;
    private bool cardsButtonSelected = true;
    private bool clanButtonSelected = true;
    private bool rankingButtonSelected = true;
    private bool shopButtonSelected = true;

    /// <summary>
    /// Set by OnChestsButtonClick and cleared by OnCloseChestsButtonClick and Show. Both click
    /// handlers return early when the flag already has their target value, so a repeated click does
    /// not replay the fade, the animations or the ESC registration.
    /// </summary>
    private bool isInChestScreen;

    /// <summary>
    /// Handle of the one running NextFreeChestTImer. It is stopped before a new one starts, so two
    /// countdowns never write NextFreeChestText at the same time. It becomes null when the
    /// countdown finishes or when a free-slot chest appears.
    /// </summary>
    private Coroutine nextFreeChestTimerCor;

    private bool isWaitingForResponse = false;

    private bool isAnySubmenuOpened = false;
    private Color notSelectedButtonColor;

    private bool isTopButtonsVisible = true;
    private string animationToPlay;
    private bool isStorageIndicatorVisible;
    private int storageIndicator;
    private bool isWarIndicatorVisible;
    private string warIndicatorText;
    private bool isShopIndicatorVisible;
    private int shopIndicatorCounter;
    private string closeChestScreenButtonAnimationName;
    private string nextFreeChestText;

    private bool isCardsLevelUpIndicatorVisible;
    private int cardsLevelUpIndicatorValue;

    public Animator closeChestScreen;

    public ProButton[] mainMenuButtons;

    public GameObject AchievementPlate;
    private bool isNewsButtonEnabled;
    private bool arePromotionsButtonsVisible;
    /// <summary>
    /// Holds either 0 or 1, as set by UpdateRankingButton: 0 while multiplayer is available and 1
    /// while it is not.
    /// </summary>
    private float rankingButtonGrayscaleProgress = 0f;

    /// <summary>
    /// Reused by the countdown on every tick, and cleared each time before the text is built.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();
    /// <summary>
    /// The trailing newline puts the formatted time on a second line under the prefix.
    /// </summary>
    private static string freeSlotTextPrefix = "NEXT FREE CHEST\n";
    private static string lessThanOneMinuteText = "LESS THAN ONE MINUTE";

    /// <summary>
    /// Assigned only inside the completion callback of the last menu button's Show or Hide. During
    /// an animation it still holds the previous state.
    /// </summary>
    public bool IsMainMenuVisible
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds until the next free chest. The countdown recomputes it from a fixed deadline once
    /// per second.
    /// </summary>
    public float TimeLeftToNextChest
    {
        get;
        private set;
    }


    public bool IsInChestScreen
    {
        get
        {
            return isInChestScreen;
        }
    }

    /// <summary>
    /// Hides main menu entirely.
    /// </summary>
    public override void Hide()
    {
        // The animation name is set before the buttons hide and before base.Hide runs. The two
        // removals undo the subscriptions made in Show; removing a handler that was never added
        // does nothing.
        AnimationToPlay = "BottomBarHide";
        HideCards();
        closeChestScreen.gameObject.SetActive(false);
        PersistentSingleton<UserChestGameplayManager>.instance.onAddedChestView -= this.OnAddedChestView;
        PersistentSingleton<UserChestGameplayManager>.instance.onRemoveChestView -= this.OnRemoveChestView;

        base.Hide();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The truthiness test skips the removal when the manager instance is missing, for example
        // during teardown.
        if (PersistentSingleton<UserChestGameplayManager>.instance)
        {
            PersistentSingleton<UserChestGameplayManager>.instance.onAddedChestView -= this.OnAddedChestView;
            PersistentSingleton<UserChestGameplayManager>.instance.onRemoveChestView -= this.OnRemoveChestView;
        }
    }

    public override void Show()
    {
        // base.Show runs first, and this class's bar animation, buttons and timer follow it.
        base.Show();
        AnimationToPlay = "BottomBarShow";
        ShowCards();

        closeChestScreen.gameObject.SetActive(false);
        isInChestScreen = false;
        CheckNewsAvailability();

        // A running countdown is stopped so the restarted one is the only writer of
        // NextFreeChestText.
        if (nextFreeChestTimerCor != null)
        {
            StopCoroutine(nextFreeChestTimerCor);
        }

        nextFreeChestTimerCor = StartCoroutine(NextFreeChestTImer());

        // Hide and OnDisable remove these subscriptions, so each Show should be balanced by one of
        // them before the next Show.
        PersistentSingleton<UserChestGameplayManager>.instance.onAddedChestView += this.OnAddedChestView;
        PersistentSingleton<UserChestGameplayManager>.instance.onRemoveChestView += this.OnRemoveChestView;

        UpdateCardsLevelUpIndicator();
        UpdateRankingButton();
    }

    /// <summary>
    /// Every button except the last is shown with no callback, and only the last button's
    /// completion sets IsMainMenuVisible and calls onFinishCallback. Because the last element is
    /// read at index Length - 1, mainMenuButtons must hold at least one button.
    /// </summary>
    public void ShowCards(Action onFinishCallback = null)
    {
        for (int i = 0; i < mainMenuButtons.Length - 1; i++)
        {
            mainMenuButtons[i].Show();
        }
        AchievementPlate.SetActive(true);
        mainMenuButtons[mainMenuButtons.Length - 1].Show(() =>
        {
            IsMainMenuVisible = true;
            if (onFinishCallback != null)
            {
                onFinishCallback();
            }
        });
    }

    /// <summary>
    /// Mirrors ShowCards. The achievement plate turns off at once, while IsMainMenuVisible becomes
    /// false only when the last button's hide completes.
    /// </summary>
    public void HideCards(Action onFinishCallback = null)
    {
        for (int i = 0; i < mainMenuButtons.Length - 1; i++)
        {
            mainMenuButtons[i].Hide();
        }
        AchievementPlate.SetActive(false);
        mainMenuButtons[mainMenuButtons.Length - 1].Hide(() =>
        {
            IsMainMenuVisible = false;
            if (onFinishCallback != null)
            {
                onFinishCallback();
            }
        });
    }

    public void DebugMainMenuButtonsImagesInfo()
    {
        for (int i = 0; i < mainMenuButtons.Length; i++)
        {
            mainMenuButtons[i].DebugButtonImageInfo();
        }
    }

    #region Menu buttons callbacks

    public void WarButtonOnClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.BattleMenu);
    }

    public void CardsButtonOnClick()
    {
        // WindowMode.None opens the plain album. StorageButtonOnClick opens the same menu in
        // Storage mode.
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(
            GUIBuildViewModelType.CardsMenu, wmp: new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.None));
    }

    public void ClanButtonOnClick()
    {
        // The throbber polls this flag and stays up until it is cleared. The success and the
        // failure handlers clear it.
        isWaitingForResponse = true;
        LoadingThrobber.instance.WaitFor(
            () => { return !isWaitingForResponse; });

        // On failure the lambda clears the flag, which releases the throbber, and shows the
        // request-failure text. On success, OnLocalUserClanInitializationSucces clears the flag
        // and picks the clan screen.
        PersistentSingleton<ClanManager>.instance.CheckLocalUserClanInitialization(OnLocalUserClanInitializationSucces,
            () => { isWaitingForResponse = false; FloatingText.instance.ShowRequestFail(); });
    }

    public void RankingButtonOnClick()
    {
        // Always opens on the Players tab, with restorePreviousTab passed as false.
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.RankingMenu,
            wmp: new GUIBuildRankingMenu.RankingWindowModeParameters(RankingMenuTabType.Players, restorePreviousTab: false));
    }

    public void ShopButtonOnClick()
    {
        // Opens the shop aimed directly at the Chests category.
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu,
            wmp: new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory)
            {
                targetCategory = ShopCategoryType.Chests,
            });
    }
    #endregion

    #region Middle buttons callbacks
    // Chests panel.
    public void StorageButtonOnClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu, wmp: new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.Storage));
    }

    public void OnSettingsButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.SettingsMenu);
    }

    public void OnFriendsButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.FriendsMenu);
    }

    public void OnNewsButtonClick()
    {
        Singleton<GUIBuild>.instance.newsPopup.Show();
    }
    #endregion

    #region Chest screen buttons

    /// <summary>
    /// Moves into the chest screen: the camera fades to look at the base, the menu buttons hide,
    /// promotions are hidden, and chat is hidden and disabled.
    /// </summary>
    public void OnChestsButtonClick()
    {
        // Clicks are ignored while a camera fade is in progress, so fade callbacks from opening
        // and closing cannot interleave.
        if (DestroyableSingleton<CameraController>.instance.IsCameraFading)
        {
            return;
        }

        if (isInChestScreen)
        {
            return;
        }

        isInChestScreen = true;
        // ESC has no action during the fade-in. Once the fade completes, the callback maps ESC to
        // OnCloseChestsButtonClick.
        PersistentSingleton<InputManager>.instance.RegisterEscAction(null);
        DestroyableSingleton<CameraController>.instance.FadeInLookAtBase(() =>
        {
            PersistentSingleton<InputManager>.instance.RegisterEscAction(OnCloseChestsButtonClick);
        });

        AnimationToPlay = "HideFullAndShowSingleMid";
        // The close button is activated only after the last menu button has finished hiding.
        HideCards(() =>
        {
            closeChestScreen.gameObject.SetActive(true);
            CloseChestScreenButtonAnimationName = "Show";
        });

        ArePromotionsButtonsVisible = false;
        Singleton<GUIBuild>.instance.InGameChat.HideChat(disable: true);
    }

    /// <summary>
    /// Reverses OnChestsButtonClick, with the same fade guard and the opposite isInChestScreen
    /// check.
    /// </summary>
    public void OnCloseChestsButtonClick()
    {
        if (DestroyableSingleton<CameraController>.instance.IsCameraFading)
        {
            return;
        }

        if (!isInChestScreen)
        {
            return;
        }

        isInChestScreen = false;

        CloseChestScreenButtonAnimationName = "Hide";
        // ESC is cleared for the fade-out. The callback then hands ESC back to GUIBuild.HandleEsc
        // and turns building editing back on.
        PersistentSingleton<InputManager>.instance.RegisterEscAction(null);
        DestroyableSingleton<CameraController>.instance.FadeOutLookAtBase(() =>
        {
            PersistentSingleton<InputManager>.instance.RegisterEscAction(new Action(Singleton<GUIBuild>.instance.HandleEsc));
            DestroyableSingleton<Core.BuildManager>.instance.EnableEditing = true;
        });

        if (Singleton<GUIBuild>.instance != null)
        {
            Singleton<GUIBuild>.instance.MainMenu.SettingsButtonEnabled = true;
        }
        AnimationToPlay = "HideSingleMidAndShowFull";
        // The close button is deactivated only after the menu buttons have finished reappearing.
        ShowCards(() =>
        {
            closeChestScreen.gameObject.SetActive(false);
        });
        ArePromotionsButtonsVisible = true;
        Singleton<GUIBuild>.instance.InGameChat.EnableChat();
    }
    #endregion

    /// <summary>
    /// Counts owned cards that are either new or upgradable, leaving out the main base. Example:
    /// with three cards, where one is an upgradable main base, one is new and one is neither, the
    /// count is 1.
    /// </summary>
    public void UpdateCardsLevelUpIndicator()
    {
        // Tutorial gate: while the tutorial is unfinished and its stage is at or before
        // FirstBaseUpgrade, nothing changes and the badge keeps its earlier state.
        if (!User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Core.Enums.TutorialStage.FirstBaseUpgrade)
        {
            return;
        }

        int leveledUpCards = 0;
        CardsStatusesList cardsStatuses = PersistentSingleton<CardsManager>.instance.CardsStatuses;

        foreach (var card in PersistentSingleton<BackendServices>.instance.GetOwnedLinkedCards())
        {
            if (card.Value.GetGameCard().category == CardCategory.MainBase)
            {
                continue;
            }

            if (cardsStatuses.IsCardNew(card.Value.Card.BaseCodeName) || card.Value.CanUpgrade())
            {
                leveledUpCards++;
            }
        }

        // The number is written only when the badge is visible. When the count drops to 0, the old
        // number stays but is hidden.
        IsCardsLevelUpIndicatorVisible = (leveledUpCards > 0);
        if (IsCardsLevelUpIndicatorVisible)
        {
           CardsLevelUpIndicatorValue = leveledUpCards;
        }
    }

    private void UpdateRankingButton()
    {
        // Multiplayer availability decides both the enabled state and the grey-out of the ranking
        // button.
        bool rankingActive = User.LocalUser.IsMultiplayerAvailable();
        RankingButtonEnabled = rankingActive;
        RankingButtonGrayscaleProgress = rankingActive ? 0f : 1f;
    }

    public void OnDailyRewardsButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.DailyRewards);
    }

    public void OnAchievementsButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.AchievementMenu);
    }

    #region Unity callbacks

    protected override void Awake()
    {
        base.Awake();
        // Sets the starting animation name before any Show or Hide runs.
        AnimationToPlay = "SingleMidHide";
    }

    protected override void OnDestroy()
    {
        // Removes every subscription added in Start. The null checks cover singletons or the user
        // that are already gone at teardown. The GlobalResponse events are static, so they keep a
        // reference to this instance until their handlers are removed.
        base.OnDestroy();
        if (User.LocalUser != null)
        {
            User.LocalUser.onEntitiesListChanged -= this.UpdateStorageIndicator;
            User.LocalUser.onAttacksSinceLastLoginChanged -= OnAttackSinceLastLoginChangedHandler;
        }

        if (PersistentSingleton<ShopManager>.instance != null)
        {
            PersistentSingleton<ShopManager>.instance.onUnseenShopItemsCountersChanged -= OnUnseenShopItemsCountersChanged;
            PersistentSingleton<ShopManager>.instance.onPromotionUsed -= OnPromotionUsedHandler;
        }        

        GlobalResponse.onUserLevelChange -= OnUserLevelChangeHandler;
        GlobalResponse.onUserCardExpChange -= OnUserCardExpChangeHandler;
    }

    private void OnUserCardLevelChangeHandler(string cardCodeName, int level)
    {
        UpdateCardsLevelUpIndicator();
    }

    private void Start()
    {
        // Handlers subscribed here are removed in OnDestroy, not in Hide.
        User.LocalUser.onEntitiesListChanged += this.UpdateStorageIndicator;
        GlobalResponse.onUserCardExpChange += OnUserCardExpChangeHandler;
        GlobalResponse.onUserLevelChange += OnUserLevelChangeHandler;
        PersistentSingleton<ShopManager>.instance.onUnseenShopItemsCountersChanged += OnUnseenShopItemsCountersChanged;
        PersistentSingleton<ShopManager>.instance.onPromotionUsed += OnPromotionUsedHandler;

        User.LocalUser.onAttacksSinceLastLoginChanged += OnAttackSinceLastLoginChangedHandler;

        // Initial badge values are computed once here, and the subscribed events refresh them
        // later.
        UpdateStorageIndicator();
        UpdateCardsLevelUpIndicator();

        // Puts the close-chest-screen animator into its hidden state before the menu buttons are
        // shown.
        closeChestScreen.Play("Hide");

        ShowCards();
        // The top buttons stay hidden for the whole unfinished tutorial.
        if (!User.LocalUser.TutorialFinished)
        {
            IsTopButtonsVisible = false;
        }

        ArePromotionsButtonsVisible = true;
    }

    private void OnElementsHide()
    {
        // Calls the base Hide directly, bypassing this class's override, so that override's
        // animation, button hiding and chest-view unsubscription do not run.
        base.Hide();
    }

    private void OnRemoveChestView(UserChestView chestView)
    {
        // this != null uses Unity's destroyed-object comparison, so a handler that fires after
        // destruction does nothing. Only the removal of a chest in a free slot restarts the
        // countdown.
        if (this != null 
            && chestView != null
            && chestView.UserChestSlot != null
            && chestView.UserChestSlot.freeChestSlot)
        {
            if (nextFreeChestTimerCor != null)
            {
                StopCoroutine(nextFreeChestTimerCor);
            }

            nextFreeChestTimerCor = StartCoroutine(NextFreeChestTImer());
        }
    }

    private void OnAddedChestView(UserChestView chestView)
    {
        // A chest now sits in a free slot, so the countdown stops and its text is cleared.
        if (chestView.UserChestSlot.freeChestSlot)
        {
            if (nextFreeChestTimerCor != null && gameObject != null)
            {
                StopCoroutine(nextFreeChestTimerCor);
            }

            nextFreeChestTimerCor = null;
            NextFreeChestText = string.Empty;
        }
    }

    private IEnumerator NextFreeChestTImer()
    {
        // If there is no last-open date, an error is logged, the text is cleared and the coroutine
        // ends.
        DateTime? lastFreeChestDate = User.LocalUser.GetLastFreeChestOpenDate();

        if (!lastFreeChestDate.HasValue)
        {
            Debug.LogError("User.LocalUser.GetLastFreeChestOpenDate retuns null");
            NextFreeChestText = string.Empty;
            yield break;
        }

        // Polls once per frame until the chest manager and its base view exist, because the
        // free-slot check below reads their chest list.
        while (PersistentSingleton<UserChestGameplayManager>.instance == null
           || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView == null)
        {
            //Waiting first user chest view list initialization
            yield return null;
        }

        // FirstOrDefault returns the first chest in a free slot, or null. The expression uses the
        // chest's conversion to bool, which is true only when such a chest was found.
        bool haveFreeChest = !PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.IsNullOrEmpty()
            && PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.FirstOrDefault(chest => chest.UserChestSlot.freeChestSlot);

        // No countdown is shown while a free chest is waiting or while the first-time
        // chest-opening event can still trigger.
        if (haveFreeChest || (PersistentSingleton<FTUEEventsManager>.instance && PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.ChestOpening, false)))
        {
            NextFreeChestText = string.Empty;
            yield break;
        }

        double timeFromLastOpen = TimeManager.CurrentUTCTime.Subtract(lastFreeChestDate.Value).TotalSeconds;

        float waitTime = PersistentSingleton<InitDataManager>.instance.initData.gameSettings.freeChestSpawnInterval;
        // The countdown runs only when the spawn interval has not yet passed since the last open
        // and the tutorial is finished. Otherwise the coroutine just clears its handle and leaves
        // the text as it was.
        bool isWaitForChest = waitTime > timeFromLastOpen && User.LocalUser.TutorialFinished;

        if (isWaitForChest)
        {
            // The remaining time becomes a fixed deadline on unscaled time, so the timescale does
            // not affect it. The remainder is recomputed from this deadline each tick rather than
            // decremented. Example: an interval of 14400 s with 10000 s elapsed gives a deadline
            // of now plus 4400 s.
            float waitTill = Time.unscaledTime + (float)(waitTime - timeFromLastOpen);
            TimeLeftToNextChest = waitTill - Time.unscaledTime;
            if (TimeLeftToNextChest < 0)
            {
                TimeLeftToNextChest = 0;
            }

            var waitASecond = new WaitForSeconds(1f);
            while (true)
            {
                // From 60 s up, the text shows the prefix and the formatted remaining time. Below
                // 60 s, the fixed message is set once and the loop stops, with no further updates
                // until the timer is restarted.
                if (TimeLeftToNextChest >= 60f)
                {
                    NextFreeChestText = stringBuilder.Clear().Append(freeSlotTextPrefix).Append(TimeFormatter.GetPrettyTimeFormat(TimeLeftToNextChest, 99)).ToString();
                }
                else
                {
                    NextFreeChestText = stringBuilder.Clear().Append(lessThanOneMinuteText).ToString();
                    break;
                }

                // One tick per second, after which the remaining time is recomputed from the
                // deadline.
                yield return waitASecond;
                TimeLeftToNextChest = waitTill - Time.unscaledTime;
            }
        }

        // Clears the handle so later code sees that no countdown is running.
        nextFreeChestTimerCor = null;
    }

    private void OnUserCardExpChangeHandler(string codeName, int exp)
    {
        UpdateStorageIndicator();
        UpdateCardsLevelUpIndicator();

    }

    /// <summary>
    /// The storage count depends on the player level, because building unlocks are read from
    /// PlayerLevels[Level - 1].
    /// </summary>
    private void OnUserLevelChangeHandler(int levle, int previousLevel)
    {
        UpdateStorageIndicator();
    }

    /// <summary>
    /// For each owned building card, subtracts the placed defence entities that share its base code
    /// name from the unlock count for its package at the current level, and sums the results.
    /// Example: building A unlocks 3 with 1 placed, giving 2, and building B unlocks 2 with 2
    /// placed, giving 0. The total is 2, so the badge shows 2.
    /// </summary>
    private void UpdateStorageIndicator()
    {
        int storageSlotsLeft = 0;
        foreach (var card in PersistentSingleton<BackendServices>.instance.GetOwnedLinkedCards()
            .Where(lc => lc.Value.GetGameCard() != null && lc.Value.GetGameCard().category == CardCategory.Building))
        {
            int unlocksCount = -1;
            // Level is used as a 1-based index, so the user's level must be at least 1.
            var buildingUnlocks = PersistentSingleton<InitDataManager>.instance.PlayerLevels[User.LocalUser.Level - 1].buildingUnlocks;
            int entities = User.LocalUser.DefendSettings.Entities.FindAll(entity => Card.CardToBaseCodeName(entity.CodeName) ==
                Card.CardToBaseCodeName(card.Value.Card.codeName)).Count;

            // The unlocksCount == -1 condition ends the search at the first matching package.
            for (int currentBuildingUnlockIndex = 0; currentBuildingUnlockIndex < buildingUnlocks.Count && unlocksCount == -1; ++currentBuildingUnlockIndex)
            {
                if (buildingUnlocks[currentBuildingUnlockIndex].packageName == card.Value.GetGameCard().PackageName)
                {
                    unlocksCount = buildingUnlocks[currentBuildingUnlockIndex].count;
                }
            }

            // If no package matches, unlocksCount stays at -1, the miss is logged, and the sum is
            // reduced by 1 plus the number of placed entities.
            if (unlocksCount == -1)
            {
                Debug.LogError("Couldn't find unlocksCount for building: " + card.Value.GetGameCard().PackageName);
            }

            storageSlotsLeft += unlocksCount - entities;
        }

        StorageIndicator = storageSlotsLeft;

        // The badge shows only for a positive total. StorageIndicator still receives zero or
        // negative totals.
        IsStorageIndicatorVisible = storageSlotsLeft > 0;
    }

    private void UpdateWarIndicator(int attacks)
    {
        // Uses the same early-tutorial gate as the cards badge.
        if (!User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Core.Enums.TutorialStage.FirstBaseUpgrade)
        {
            return;
        }

        WarIndicatorText = attacks.ToString();
        IsWarIndicatorVisible = attacks > 0;
    }

    private void OnUnseenShopItemsCountersChanged(UnseenShopItemsCounters counters)
    {
        if (!User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Core.Enums.TutorialStage.FirstBaseUpgrade)
        {
            return;
        }

        // Unlike the cards badge, the counter is written even when it is zero.
        int counter = counters.GetSum;
        IsShopIndicatorVisible = (counter > 0);
        ShopIndicatorCounter = counter;
    }

    private void CheckNewsAvailability()
    {
        IsNewsButtonEnabled = PersistentSingleton<NewsManager>.instance.AreThereAnyNewsToShow();
    }

    #region Event Handlers
    private void OnAttackSinceLastLoginChangedHandler(int attacks)
    {
        UpdateWarIndicator(attacks);
        CheckNewsAvailability();
    }

    private void OnPromotionUsedHandler(PromotionData promotionData)
    {
        CheckNewsAvailability();
    }

    #endregion

    #region Clan
    private void OnLocalUserClanInitializationSucces()
    {
        // Clearing the flag releases the throbber started in ClanButtonOnClick. All clan submenus
        // are then hidden before the info screen or the no-clan screen opens.
        isWaitingForResponse = false;
        Singleton<GUIBuild>.instance.ClanMenu.clanMenuController.HideAll(true);
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ClanMenu, wmp: new GUIBuildClanMenu.ClanWindowModeParameters(
                    ClanMenuType.ClanInfo,
                    new GUIBuildClanMenuClanInfoMenuDataModel(Singleton<GUIBuild>.instance.MainMenuController,
                    PersistentSingleton<ClanManager>.instance.LocalUserClan)));
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ClanMenu, wmp: new GUIBuildClanMenu.ClanWindowModeParameters(ClanMenuType.NoClanChooseAction));
        }
    }
    #endregion
    #endregion

    #region Private methods

    public override void SetupKeyGenerators()
    {
        base.SetupKeyGenerators();
        // Registers the text generator used when the inactive ranking button is clicked under this
        // key.
        this.InactiveClickKeyGenerators.Add("FT_GUIBuildMainMenu_Ranking", HandleRankingInactiveClick);
    }

    private string HandleRankingInactiveClick()
    {
        // When multiplayer is locked, the localized unlock condition is filled with the next
        // campaign id. For example, a campaignIdFinishedForPVP of 5 gives 6. Otherwise the method
        // returns the fixed string below.
        if (!User.LocalUser.IsMultiplayerAvailable())
        {
            return string.Format(LocalizationService.Instance.Get("BATTLE_MULTIPLAYER_UNLOCK_CONDITION"), PersistentSingleton<InitDataManager>.instance.GameSettings.campaignIdFinishedForPVP + 1);
        }
        return "FT_PlayerHUD_BigContainerButton";
    }

    /// <summary>
    /// Every bindable property below follows one pattern: the setter stores the value and calls
    /// NotifyProperty with the property's own name and its new value, even when the value has not
    /// changed. The name string must match the property for the binding to update.
    /// </summary>
    public bool SettingsButtonEnabled
    {
        get
        {
            return settingsButtonEnabled;
        }
        set
        {
            settingsButtonEnabled = value;
            NotifyProperty("SettingsButtonEnabled", settingsButtonEnabled);
        }
    }

    public bool WarButtonEnabled
    {
        get
        {
            return warButtonEnabled;
        }
        set
        {
            warButtonEnabled = value;
            NotifyProperty("WarButtonEnabled", WarButtonEnabled);
        }
    }

    public bool MailboxButtonEnabled
    {
        get
        {
            return mailboxButtonEnabled;
        }
        set
        {
            mailboxButtonEnabled = value;
            NotifyProperty("MailboxButtonEnabled", MailboxButtonEnabled);
        }
    }

    public bool CardsButtonEnabled
    {
        get
        {
            return cardsButtonEnabled;
        }
        set
        {
            cardsButtonEnabled = value;
            NotifyProperty("CardsButtonEnabled", CardsButtonEnabled);
        }
    }

    public bool ClanButtonEnabled
    {
        get
        {
            return clanButtonEnabled;
        }
        set
        {
            clanButtonEnabled = value;
            NotifyProperty("ClanButtonEnabled", ClanButtonEnabled);
        }
    }

    public bool RankingButtonEnabled
    {
        get
        {
            return rankingButtonEnabled;
        }
        set
        {
            rankingButtonEnabled = value;
            NotifyProperty("RankingButtonEnabled", RankingButtonEnabled);
        }
    }

    public bool ShopButtonEnabled
    {
        get
        {
            return shopButtonEnabled;
        }
        set
        {
            shopButtonEnabled = value;
            NotifyProperty("ShopButtonEnabled", ShopButtonEnabled);
        }
    }

    public bool WarButtonSelected
    {
        get
        {
            return warButtonSelected;
        }
        set
        {
            warButtonSelected = value;
            NotifyProperty("WarButtonSelected", WarButtonSelected);
        }
    }

    public bool MailboxButtonSelected
    {
        get
        {
            return mailboxButtonSelected;
        }
        set
        {
            mailboxButtonSelected = value;
            NotifyProperty("MailboxButtonSelected", MailboxButtonSelected);
        }
    }

    public bool CardsButtonSelected
    {
        get
        {
            return cardsButtonSelected;
        }
        set
        {
            cardsButtonSelected = value;
            NotifyProperty("CardsButtonSelected", CardsButtonSelected);
        }
    }

    public bool ClanButtonSelected
    {
        get
        {
            return clanButtonSelected;
        }
        set
        {
            clanButtonSelected = value;
            NotifyProperty("ClanButtonSelected", ClanButtonSelected);
        }
    }

    public bool RankingButtonSelected
    {
        get
        {
            return rankingButtonSelected;
        }
        set
        {
            rankingButtonSelected = value;
            NotifyProperty("RankingButtonSelected", RankingButtonSelected);
        }
    }

    public bool ShopButtonSelected
    {
        get
        {
            return shopButtonSelected;
        }
        set
        {
            shopButtonSelected = value;
            NotifyProperty("ShopButtonSelected", ShopButtonSelected);
        }
    }

    public bool IsAnySubmenuOpened
    {
        get
        {
            return isAnySubmenuOpened;
        }
        set
        {
            isAnySubmenuOpened = value;
            NotifyProperty("IsAnySubmenuOpened", IsAnySubmenuOpened);
        }
    }

    public Color NotSelectedButtonColor
    {
        get
        {
            return notSelectedButtonColor;
        }

        set
        {
            notSelectedButtonColor = value;
            NotifyProperty("NotSelectedButtonColor", NotSelectedButtonColor);
        }
    }

    /// <summary>
    /// The string names the animation for the bar. Because the setter notifies even when the value
    /// is unchanged, assigning the same name again still sends a notification.
    /// </summary>
    public string AnimationToPlay
    {
        get
        {
            return animationToPlay;
        }

        set
        {
            animationToPlay = value;
            NotifyProperty("AnimationToPlay", AnimationToPlay);
        }
    }
    
    public bool IsStorageIndicatorVisible
    {
        get
        {
            return isStorageIndicatorVisible;
        }

        set
        {
            isStorageIndicatorVisible = value;
            NotifyProperty("IsStorageIndicatorVisible", IsStorageIndicatorVisible);
        }
    }

    /// <summary>
    /// Can receive zero or negative totals from UpdateStorageIndicator. Only
    /// IsStorageIndicatorVisible hides those values.
    /// </summary>
    public int StorageIndicator
    {
        get
        {
            return storageIndicator;
        }

        set
        {
            storageIndicator = value;
            NotifyProperty("StorageIndicator", StorageIndicator);
        }
    }

    public bool IsWarIndicatorVisible
    {
        get
        {
            return isWarIndicatorVisible;
        }

        set
        {
            isWarIndicatorVisible = value;
            NotifyProperty("IsWarIndicatorVisible", IsWarIndicatorVisible);
        }
    }

    public string WarIndicatorText
    {
        get
        {
            return warIndicatorText;
        }

        set
        {
            warIndicatorText = value;
            NotifyProperty("WarIndicatorText", WarIndicatorText);
        }
    }

    public bool IsShopIndicatorVisible
    {
        get
        {
            return isShopIndicatorVisible;
        }

        set
        {
            isShopIndicatorVisible = value;
            NotifyProperty("IsShopIndicatorVisible", IsShopIndicatorVisible);
        }
    }

    public int ShopIndicatorCounter
    {
        get
        {
            return shopIndicatorCounter;
        }

        set
        {
            shopIndicatorCounter = value;
            NotifyProperty("ShopIndicatorCounter", ShopIndicatorCounter);
        }
    }

    public string CloseChestScreenButtonAnimationName
    {
        get
        {
            return closeChestScreenButtonAnimationName;
        }

        set
        {
            closeChestScreenButtonAnimationName = value;
            NotifyProperty("CloseChestScreenButtonAnimationName", CloseChestScreenButtonAnimationName);
        }
    }

    /// <summary>
    /// An empty string means no countdown text is shown.
    /// </summary>
    public string NextFreeChestText
    {
        get
        {
            return nextFreeChestText;
        }

        set
        {
            nextFreeChestText = value;
            NotifyProperty("NextFreeChestText", NextFreeChestText);
        }
    }

    public bool IsCardsLevelUpIndicatorVisible
    {
        get
        {
            return isCardsLevelUpIndicatorVisible;
        }

        set
        {
            isCardsLevelUpIndicatorVisible = value;
            NotifyProperty("IsCardsLevelUpIndicatorVisible", IsCardsLevelUpIndicatorVisible);
        }
    }

    public int CardsLevelUpIndicatorValue
    {
        get
        {
            return cardsLevelUpIndicatorValue;
        }

        set
        {
            cardsLevelUpIndicatorValue = value;
            NotifyProperty("CardsLevelUpIndicatorValue", CardsLevelUpIndicatorValue);
        }
    }

    public bool IsTopButtonsVisible
    {
        get
        {
            return isTopButtonsVisible;
        }

        set
        {
            isTopButtonsVisible = value;
            NotifyProperty("IsTopButtonsVisible", IsTopButtonsVisible);
        }
    }

    public bool IsNewsButtonEnabled
    {
        get
        {
            return isNewsButtonEnabled;
        }

        set
        {
            isNewsButtonEnabled = value;
            NotifyProperty("IsNewsButtonEnabled", IsNewsButtonEnabled);
        }
    }

    public bool ArePromotionsButtonsVisible
    {
        get
        {
            return arePromotionsButtonsVisible;
        }

        set
        {
            arePromotionsButtonsVisible = value;
            NotifyProperty("ArePromotionsButtonsVisible", ArePromotionsButtonsVisible);
        }
    }

    public float RankingButtonGrayscaleProgress
    {
        get
        {
            return rankingButtonGrayscaleProgress;
        }
        set
        {
            rankingButtonGrayscaleProgress = value;
            NotifyProperty("RankingButtonGrayscaleProgress", RankingButtonGrayscaleProgress);
        }
    }
    #endregion
}
