/*
 * Runs the UI of the base-building scene and the handoff out of it into a PvP battle or a campaign
 * level. GUIBuild is a singleton that holds inspector references to canvases and windows and
 * exposes each main-menu view model by looking up MainMenuController.MenuViewModels with a
 * GUIBuildViewModelType value. Awake and Start preload pooled prefabs and subscribe to chest,
 * menu, trophy and loading-screen events, and OnDestroy removes those subscriptions again. The
 * nested ExitScene keeps static state: callers set exitType and its matching data, then call Exit,
 * which for PvP chains an attackability check, a user lookup and game setup while a throbber
 * waits, and for campaign sets up the level directly. After a loading screen hides, LateUpdate may
 * open the campaign menu once on its own. A separate data model compares previous, current and
 * best arena levels to label an arena change as unlocked, promoted or demoted.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using ZenleRix;
using Foundation;
using Core;
using Core.Enums;

/// <summary>
/// Reached through the Singleton base's instance; the static Destroy below removes that instance's
/// GameObject, which runs OnDestroy's cleanup.
/// </summary>
[DefaultValueOnAppResetClass]
public class GUIBuild : Singleton<GUIBuild>
{
    /// <summary>
    /// Holds only static members, so its state lasts across scene objects; set exitType and either
    /// mmData or campaignInitData before calling Exit.
    /// </summary>
    public class ExitScene
    {
        public enum ExitType
        {
            None, PvP, Campaign
        }

        /// <summary>
        /// Left at None, Exit only logs an error and calls neither onSucceed nor onFail.
        /// </summary>
        public static ExitType exitType = ExitType.None;
        /// <summary>
        /// Read without a null check on every PvP step, so it has to be set before a PvP exit; the
        /// PvP chain sets it to null after setup succeeds, after setup fails, and when the user
        /// lookup fails or returns no user.
        /// </summary>
        public static MatchmakingData mmData;
        /// <summary>
        /// Only its levelCodeName is read, on the campaign path of Exit; nothing here clears it.
        /// </summary>
        public static Core.InitData.CampaignInitData campaignInitData;

        /// <summary>
        /// True from the start of a PvP exit until the chain ends: the not-attackable branch, the
        /// check failure, FindUserByIdSuccess and FindUserByIdFail each set it back to false.
        /// </summary>
        static bool isWaitingForResponse;

        /// <summary>
        /// The lambda reads the static field each time it runs, so the throbber given this delegate
        /// sees later changes and stops waiting once the flag is false.
        /// </summary>
        static Func<bool> isResponseReceived = () => !isWaitingForResponse;

        /// <summary>
        /// Linked-card events are cleared before the switch, for every exit type including None.
        /// </summary>
        public static void Exit(Action onSucceed = null, Action onFail = null)
        {
            PersistentSingleton<BackendServices>.instance.ClearLinkedCardsEvents();

            switch (exitType)
            {
                case ExitType.None:
                    Debug.LogError("ExitType is None. It's not possible to leave this scene.");
                    break;
                case ExitType.PvP:
                    // Set before WaitFor so the throbber's first poll of isResponseReceived
                    // already returns false.
                    isWaitingForResponse = true;

                    LoadingThrobber.instance.WaitFor(isResponseReceived);

                    // On success the attackable flag moves on to the user lookup with both
                    // callbacks; on failure the error is shown first and onFail runs after it.
                    PersistentSingleton<BackendServices>.instance.CheckIfCanBeAttacked(mmData.UserId, (attackable) => OnCheckIfCanBeAttackedSuccess(attackable, onSucceed, onFail), () =>
                    {
                        OnCheckIfCanBeAttackedFail();

                        if (onFail != null)
                            onFail();
                    });
                    break;
                case ExitType.Campaign:
                    // Building is disabled and the current gameplay finished before the campaign
                    // is set up; on success onSucceed runs before the HUD is hidden and the state
                    // changes, and on failure onFail runs before the fallback reload.
                    BuildManager.instance.Disable();
                    GameplayManager.instance.FinishGame();
                    GameManager.instance.SetupCampaign(campaignInitData.levelCodeName, () =>
                    {
                        if (onSucceed != null)
                            onSucceed();

                        OnSeupCamapignSuccess();
                    }, (reason) =>
                    {
                        if (onFail != null)
                            onFail();

                        OnSetupCamapignFail(reason);
                    });
                    break;
            }
        }

        /// <summary>
        /// Pending feed, training and happiness requests are handled and icon animations finished
        /// before the HUD goes back to the Common hierarchy and hides. Both setup-success paths and
        /// OnDestroy use it.
        /// </summary>
        public static void HidePlayerHUD()
        {
            SingletonObservableBehaviour<PlayerHUD>.instance.HandleEveryRGROfRequestType(Core.Enums.RequestType.FeedDragon);
            SingletonObservableBehaviour<PlayerHUD>.instance.HandleEveryRGROfRequestType(Core.Enums.RequestType.TrainingDragon);
            SingletonObservableBehaviour<PlayerHUD>.instance.HandleEveryRGROfRequestType(Core.Enums.RequestType.HappinessDragon);
            SingletonObservableBehaviour<PlayerHUD>.instance.FinishAllIconsAnimations();
            SingletonObservableBehaviour<PlayerHUD>.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Common);
            SingletonObservableBehaviour<PlayerHUD>.instance.Hide();
        }

        /// <summary>
        /// Because Exit has already disabled building and finished gameplay, the failure path sets
        /// up the build game again and goes to LoadingGameplay instead of leaving the scene in that
        /// state.
        /// </summary>
        static void OnSetupCamapignFail(Core.Enums.BattleFailReason reason)
        {
            Debug.LogWarning("SetupPvpFail, reason: " + reason);

            GameManager.instance.SetupBuildGame();
            ZenleRix.GameStateManager.GoToState(GameStateType.LoadingGameplay);
        }


        /// <summary>
        /// The HUD is hidden before the state change to LoadingGameplay.
        /// </summary>
        static void OnSeupCamapignSuccess()
        {
            HidePlayerHUD();
            ZenleRix.GameStateManager.GoToState(GameStateType.LoadingGameplay);
        }

        /// <summary>
        /// When attackable, the lookup also passes any cached PvP lock entry for the same user id.
        /// When not, the wait ends, a localized message shows and onFail runs, while mmData is
        /// kept.
        /// </summary>
        static void OnCheckIfCanBeAttackedSuccess(bool canBeAttacked, Action onSucceed = null, Action onFail = null)
        {
            if (canBeAttacked)
            {
                PersistentSingleton<BackendServices>.instance.FindPVPUserById(mmData.UserId, PersistentSingleton<BackendServices>.instance.TryGetPvpLockCacheForUid(mmData.UserId), (user) => FindUserByIdSuccess(user, onSucceed, onFail), () =>
                {
                    FindUserByIdFail();

                    if (onFail != null)
                        onFail();
                });
            }
            else
            {
                isWaitingForResponse = false;
                FloatingText.instance.Show(LocalizationService.Instance.Get("ATTACK_CANNOT_ATTACK_THAT_PLAYER"), Color.red);

                if (onFail != null)
                    onFail();
            }
        }

        /// <summary>
        /// Ends the wait and reports the failure; the lambda in Exit calls onFail after this
        /// returns.
        /// </summary>
        static void OnCheckIfCanBeAttackedFail()
        {
            isWaitingForResponse = false;
            Debug.LogError("CheckIfCanBeAttacked failed! Target userId: " + mmData.UserId);
            FloatingText.instance.Show(LocalizationService.Instance.Get("ATTACK_CANNOT_ATTACK_THAT_PLAYER"), Color.red);
        }

        /// <summary>
        /// A non-null user leads to PvP setup with the revenge flag read from mmData when the call
        /// is made, before any callback clears it. A null user logs, shows a message, calls onFail
        /// and then clears mmData.
        /// </summary>
        public static void FindUserByIdSuccess(User user, Action onSucceed, Action onFail)
        {
            isWaitingForResponse = false;
            if (user != null)
            {
                BuildManager.instance.Disable();
                GameplayManager.instance.FinishGame();
                GameManager.instance.SetupPVPGame(() =>
                {
                    if (onSucceed != null)
                        onSucceed();

                    OnSetupPvpSuccess();
                },
                (reason) =>
                {
                    Debug.LogWarning("SetupPvpFail, reason: " + reason);
                    // The cannot-start-battle popup gets a callback that sets up the build game
                    // and reloads gameplay, since building and the game were already stopped
                    // above.
                    PersistentSingleton<GUICommon>.instance.cantStartBattle.OnPvpFail(reason, () =>
                    {
                        GameManager.instance.SetupBuildGame();
                        ZenleRix.GameStateManager.GoToState(GameStateType.LoadingGameplay);
                    });
                    // Cleared before onFail runs, so onFail can no longer read mmData.
                    mmData = null;

                    if (onFail != null)
                        onFail();
                }, user, mmData.IsRevenge);
            }
            else
            {
                Debug.LogError(string.Format("FindUserByIdSuccess but could not find user for id: {0}, it's very strange... Matchmaking data cleared.", mmData.UserId));
                FloatingText.instance.Show("Can't attack that player! FindUserByIdSuccess returned null!", Color.red);

                if (onFail != null)
                    onFail();

                mmData = null;
            }
        }

        /// <summary>
        /// onSucceed has already run by this point, so it can still read mmData; it is cleared only
        /// after the state change.
        /// </summary>
        static void OnSetupPvpSuccess()
        {
            HidePlayerHUD();
            ZenleRix.GameStateManager.GoToState(GameStateType.LoadingGameplay);
            mmData = null;
        }

        /// <summary>
        /// The error message reads mmData.UserId, so it is logged before mmData is set to null.
        /// </summary>
        static void FindUserByIdFail()
        {
            isWaitingForResponse = false;
            Debug.LogError(string.Format("FindUserByIdFail, could not find user for id: {0}. Matchmaking data cleared.", mmData.UserId));
            FloatingText.instance.Show("Can't attack that player! FindUserByIdFail!", Color.red);
            mmData = null;
        }
    }

    /// <summary>
    /// Set in Awake from the xpEvolveCost of the last XpCardCosts entry; Last() needs that list to
    /// hold at least one entry.
    /// </summary>
    public static int MaxCardExp { get; private set; }

    /// <summary>
    /// With campaignAutoOpenHandled it decides whether LateUpdate may open the campaign menu on its
    /// own after a loading screen hides.
    /// </summary>
    [DefaultValueOnAppReset(false)]
    public static bool wasInCampaignMission;
    /// <summary>
    /// LateUpdate sets this to true after the first check whether or not the menu opened, so a
    /// blocked attempt is not retried.
    /// </summary>
    [DefaultValueOnAppReset(false)]
    public static bool campaignAutoOpenHandled;

    public static bool hasNewsPopupBeenShown = false;

    /// <summary>
    /// If backcanvas is left empty, Awake falls back to the first Canvas found in the children and
    /// logs a warning.
    /// </summary>
    [Header("Cavases")]
    public Canvas backcanvas;
    public GUIBuildMiddleCanvas middleCanvas;
    public GUIBuildMiddleCanvas middleOfMidAndFrontCanvas;
    public GUIBuildMiddleCanvas frontCanvas;

    [Header("References")]
    public GUIBuildMainMenuController MainMenuController;
    public GUIBuildHUD HUD;
    public RectTransform playerHUDSlot;
    public GUIBuildCardPreviewAndUpgrade CardPreviewAndUpgradeWindows;
    public GUIBuildChestOpenWindow ChestOpenWindow;
    public GUIBuildStarChestWindow StarChestWindow;
    public GUIBuildPlayer PlayerBars;
    public GUIBuildViewButtons BuildViewButtons;
    public Animator bottomBarAnimator;
    public LongList cardList;
    public Transform shopperCharacterRoot;
    public GUIBuildPaymentPopups paymentPopups;
    public GUIBuildDragonEvolveWindow dragonEvolveWindow;
    public GUIBuildBaseInfoWindow baseInfoWindow;
    public GUIBuildHQLockFloatingText hqLockFloatingText;
    public GUIBuildWatchAdPopup watchAdPopup;
    public GUIBuildClanActionPopup clanActionPopup;
    public GUIBuildChangeDragonNamePopup changeDragonNamePopup;
    public GUIBuildInviteRewardWindow inviteRewardWindow;
    public GUIBuildNewsPopup newsPopup;
    public GUIBuildEditGrowablePanel editGrowablePanel;
    public GUIBuildInGameChat inGameChat;
    public GUIBuildFTUEChestOpeningClaimChestPopup ftueChestOpeningClaimChestPopup;
    public GUIBuildLevelUpWindow levelUpWindow;
    public GUIBuildArenaChangedWindow arenaChangedWindow;
    public GUIBuildChestPreviewPopup chestPreviewPopup;
    public GUIBuildAchievementPlateController achiPlateController;
    public GUIBuildBaseShieldPopup baseShieldPopup;

    [Header("Sprites for OpenChest window")]
    public Sprite[] chestImage;
    public Sprite tiredGoblin;
    public Sprite busyGoblin;

    public Material cardMaterial;
    [NonSerialized] [HideInInspector]
    public RectTransform canvasRectTransform;

    private bool isShopperCharacterSpawned;


    /// <summary>
    /// Cached on first access; if there is no AssetList component the cache stays null and each
    /// access calls GetComponent again.
    /// </summary>
    AssetList assetList;
    public AssetList AssetList
    {
        get
        {
            if (assetList == null)
            {
                assetList = GetComponent<AssetList>();
            }
            return assetList;
        }
    }

    /// <summary>
    /// Each menu getter looks up MenuViewModels by the int value of a GUIBuildViewModelType and
    /// casts with as, returning null when the controller is missing or the entry is of another
    /// type. The lookup has no key check, which is why PreinitializeReplays and PreinitializeShop
    /// wait on ContainsKey before they touch Battlelog and Shop.
    /// </summary>
    public GUIBuildMainMenu MainMenu
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.MainMenu] as GUIBuildMainMenu : null;
        }
    }

    public GUIBuildShopMenu Shop
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.Shop] as GUIBuildShopMenu : null;
        }
    }

    public GUIBuildCardsCollectionMenu Cards
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.Cards] as GUIBuildCardsCollectionMenu : null;
        }
    }

    public GUIBuildCampaignMenu Campaign
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.CampaignMenu] as GUIBuildCampaignMenu : null;
        }
    }

    public GUIBuildChoosePlayerMenu ChoosePlayer
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.ChoosePlayer] as GUIBuildChoosePlayerMenu : null;
        }
    }

    public GUIBuildDeckBuilderMenu DeckBuilder
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.DeckBuilder] as GUIBuildDeckBuilderMenu : null;
        }
    }

    public GUIBuildBattlelogMenu Battlelog
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleLog] as GUIBuildBattlelogMenu : null;
        }
    }

    public GUIBuildHeroInventoryItemMenu HeroInventoryItemMenu
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.DragonEquipmentInventoryMenu] as GUIBuildHeroInventoryItemMenu : null;
        }
    }

    public GUIBuildFriendsMenu FriendsMenu
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.FriendsMenu] as GUIBuildFriendsMenu : null;
        }
    }

    public GUIBuildClanMenu ClanMenu
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.ClanMenu] as GUIBuildClanMenu : null;
        }
    }

    public GUIBuildAchievementMenu AchievementsMenu
    {
        get
        {
            return MainMenuController != null ? MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.AchievementMenu] as GUIBuildAchievementMenu : null;
        }
    }

    public GUIBuildInGameChat InGameChat
    {
        get
        {
            return inGameChat;
        }
    }

    public GUIBuildClanActionPopup ClanActionPopup
    {
        get
        {
            return clanActionPopup;
        }
    }

    /// <summary>
    /// Only the view model of CurrentType is checked, and only when the start menu's type is not
    /// None.
    /// </summary>
    public bool IsAnyMenuVisible
    {
        get
        {
            return MainMenuController.StartMenu.Type != (int)GUIBuildViewModelType.None && MainMenuController.MenuViewModels[MainMenuController.CurrentType].IsVisible;
        }
    }

    public static void Destroy()
    {
        if (instance != null)
            Destroy(instance.gameObject);
    }

    /// <summary>
    /// Raised when a window's play button is pressed (the rewards window), for whoever starts the
    /// next play.
    /// </summary>
    public event Action onPlayButtonClicked;

    /// <summary>
    /// Invokes every subscriber; the null check covers the case with no subscribers.
    /// </summary>
    public void NotifyPlayButtonClicked()
    {
        if (onPlayButtonClicked != null)
        {
            onPlayButtonClicked();
        }
    }

    /// <summary>
    /// Acts as a toggle based on whether the MainMenu view model is visible right now.
    /// </summary>
    public void MainMenuButtonOnClick()
    {
        if (MainMenu.IsVisible)
        {
            HideMainMenu();
        }
        else
        {
            ShowMainMenu();
        }
    }

    /// <summary>
    /// Any build view being edited has its editing stopped, with false, before the first menu is
    /// shown.
    /// </summary>
    public void ShowMainMenu()
    {
        if (BuildManager.instance.CurrentEditedBuildView)
            BuildManager.instance.CurrentEditedBuildView.StopEditing(false);

        MainMenuController.ShowFirst(true);
    }

    public void HideMainMenu()
    {
        MainMenuController.HideAll(true);
    }

    /// <summary>
    /// The string must match a state name in bottomBarAnimator's controller; HideBottomBar pairs
    /// with it the same way.
    /// </summary>
    public void ShowBottomBar()
    {
        MainMenu.ShowCards(null);
        bottomBarAnimator.Play("BottomBarShow");
    }

    public void HideBottomBar()
    {
        MainMenu.HideCards(null);
        bottomBarAnimator.Play("BottomBarHide");
    }

    /// <summary>
    /// Registered with InputManager in Start and again when the quit popup closes; ShowQuitGame is
    /// handed to GoBack as its callback.
    /// </summary>
    public void HandleEsc()
    {
        if ((MainMenuController != null))
        {
            MainMenuController.GoBack(ShowQuitGame);
        }
    }

    /// <summary>
    /// Called from Awake, so menus, build view buttons and the grow panel start hidden.
    /// </summary>
    public void Hide()
    {
        MainMenuController.HideAll(false);
        BuildViewButtons.Hide();
        editGrowablePanel.Hide();
    }

    public void ShowBaseWindow()
    {
        baseInfoWindow.Show();
    }

    public void ShowWatchAdPopup()
    {
        watchAdPopup.Show();
    }

    public void ShowInviteRewardWindow()
    {
        inviteRewardWindow.Show();
    }

    public void ShowChangeDragonNamePopup()
    {
        changeDragonNamePopup.Show();
    }

    /// <summary>
    /// The canvas fallback has to run before canvasRectTransform is read from it. After that
    /// MaxCardExp is set, the UI is hidden, the pools are topped up (15 list cards, 30 collection
    /// cards, 10 friend containers plus the shop items), the replay and shop coroutines start, and
    /// onMenuChanged is subscribed last.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (!backcanvas)
        {
            Debug.LogWarning(string.Format("'{0}' canvas not set. Searching for canvas... . Try to set canvas manually, to avoid searching process.", gameObject.name));
            backcanvas = GetComponentInChildren<Canvas>();
        }

        canvasRectTransform = backcanvas.GetComponent<RectTransform>();

        MaxCardExp = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts.Last().xpEvolveCost;

        Hide();
        AssetPool.PreloadPrefabInstancesMinimum(cardList.templatePrefab, AssetType.CardPrefab, 15);
        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("CollectionCard"), AssetType.CardPrefab, 30);

        PreloadShopPrefabs();

        StartCoroutine(PreinitializeReplays());

        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("FriendDataContainer"), AssetType.FriendDataContainerPrefab, 10);
        MainMenuController.onMenuChanged += OnMenuChanged;
    }

    /// <summary>
    /// UserChestGameplayManager is null-checked before unsubscribing and MainMenuController is
    /// checked before removing onMenuChanged. The player HUD is hidden and the SceneCleaner
    /// component cleans its objects as this object goes away.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (PersistentSingleton<UserChestGameplayManager>.instance != null)
            PersistentSingleton<UserChestGameplayManager>.instance.onChestSelected -= OnChestSelected;

        if (MainMenuController)
            MainMenuController.onMenuChanged -= OnMenuChanged;

        GlobalResponse.onUserTrophiesChange -= OnUserTrophiesChange;

        ExitScene.HidePlayerHUD();

        GetComponent<SceneCleaner>().CleanGameObjects();

        LoadingScreen.onAnyLoadingScreenHide -= OnAnyLoadingScreenHide;
    }

    /// <summary>
    /// The user-name check only logs a warning. Each event handler is removed before it is added,
    /// so a repeated Start keeps at most one subscription of the same handler.
    /// </summary>
    void Start()
    {
        if (PersistentSingleton<BackendServices>.instance.IsEnabled && !PersistentSingleton<BackendServices>.instance.User.IsUserNameSet)
        {
            Debug.LogWarning("Trying to set user name. Old version window - disabled");
        }

        PersistentSingleton<UserChestGameplayManager>.instance.onChestSelected -= OnChestSelected;
        PersistentSingleton<UserChestGameplayManager>.instance.onChestSelected += OnChestSelected;

        PersistentSingleton<InputManager>.instance.RegisterEscAction(HandleEsc);

        LinkedCard.UpdateMaxVisibleRarity();

        GlobalResponse.onUserTrophiesChange -= OnUserTrophiesChange;
        GlobalResponse.onUserTrophiesChange += OnUserTrophiesChange;

        // Resets the last matchmaking list request of the ChoosePlayer view model, which the menu
        // getter finds registered with MainMenuController.
        ChoosePlayer.ResetLastRequestForMatchmakingList();

        // Common state for player HUD
        SingletonObservableBehaviour<PlayerHUD>.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Build);
        SingletonObservableBehaviour<PlayerHUD>.instance.Show();
        SingletonObservableBehaviour<PlayerHUD>.instance.AreButtonsEnabled = true;
        // Handles any pending EndBattle requests on the HUD once it is shown with buttons enabled.
        SingletonObservableBehaviour<PlayerHUD>.instance.HandleEveryRGROfRequestType(Core.Enums.RequestType.EndBattle);

        // The star chest is offered at the base once enough stars are collected.
        StarChestWindow.InitAndTryOpenStarChest();

        // Removed again in OnDestroy.
        LoadingScreen.onAnyLoadingScreenHide += OnAnyLoadingScreenHide;
    }

    /// <summary>
    /// The old and new trophy counts are ignored; any change just updates the highest card rarity
    /// shown.
    /// </summary>
    private void OnUserTrophiesChange(int oldTrophies, int newTrophies)
    {
        LinkedCard.UpdateMaxVisibleRarity();
    }

    void ShowQuitGame()
    {
        // Prevent closing the Quit Message Popup again.
        if ((PopupWindow.instance.CurrentPopupMessage != null && PopupWindow.instance.CurrentPopupMessage.popupCase == PopupCase.MainMenuQuitGame))
        {
            PopupWindow.instance.CloseCurrentPopup();
        }
        else
        {
            // One callback registers HandleEsc with InputManager again, and QuitGame is passed as
            // another.
            PopupWindow.Show(PopupCase.MainMenuQuitGame, null, () =>
            {
                PersistentSingleton<InputManager>.instance.RegisterEscAction(HandleEsc);
            }, QuitGame, true);
        }
    }

    void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// The chest argument is not used: the window gets the entry of the current base view whose
    /// SlotIndex equals index, so index 2 opens the chest in slot 2, or null if that slot has none.
    /// </summary>
    void OnChestSelected(int index, UserChest chest)
    {
        ChestOpenWindow.ShowChest(PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.Find(x => x.SlotIndex == index));
    }

    /// <summary>
    /// Only entering MainMenu matters: the heroes inventory is refreshed, notification registration
    /// is tried, and four first-time events get a chance to trigger in this fixed order.
    /// </summary>
    void OnMenuChanged(int previousViewModelType, int nextViewModelType)
    {
        if (nextViewModelType == (int)GUIBuildViewModelType.MainMenu)
        {
            User.LocalUser.BackendUpdateHeroesInventory();
            PersistentSingleton<NotificationManager>.instance.TryTriggerRegister();
            FTUEEventGuardianHatch.TryTrigger();
            FTUEEventChestOpening.TryTrigger();
            FTUEEventPVPUnlockReward.TryTrigger();
            FTUEEventFirstLevelUp.TryTrigger();
        }
    }

    /// <summary>
    /// Set by the loading-screen hide event and read in the next LateUpdate, which clears it after
    /// one check.
    /// </summary>
    bool trySwitchToCampaignMenu;

    void OnAnyLoadingScreenHide()
    {
        trySwitchToCampaignMenu = true;
    }

    void LateUpdate()
    {
        if (trySwitchToCampaignMenu)
        {
            // Opening is blocked if FTUE events cannot trigger, any of the four FTUE events meets
            // its conditions, the tutorial is unfinished, or the tutorial stage is below
            // CampaignAvailable. With the tutorial finished, the stage at or past
            // CampaignAvailable and no event pending, the menu opens.
            if (wasInCampaignMission && !campaignAutoOpenHandled)
            {
                bool hasAnyFTUEEventPopupOpenL1 = !PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents ||
                                        FTUEEventGuardianHatch.CheckTriggerConditions(true, true, true) ||
                                        FTUEEventChestOpening.CheckTriggerConditions(true, true, true) ||
                                        FTUEEventPVPUnlockReward.CheckTriggerConditions(true) ||
                                        FTUEEventFirstLevelUp.CheckTriggerConditions(true, true) ||
                                        !User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage < (int)Core.Enums.TutorialStage.CampaignAvailable;

                 if (!hasAnyFTUEEventPopupOpenL1)
                 {
                    // Setting exitType here means a later Exit takes the campaign path, which
                    // reads campaignInitData.levelCodeName.
                    ExitScene.exitType = ExitScene.ExitType.Campaign;
                    Campaign.PreShow(() => MainMenuController.GoToMenu(GUIBuildViewModelType.CampaignMenu, null, false));
                }

                campaignAutoOpenHandled = true;
            }
            trySwitchToCampaignMenu = false;
        }
    }

    /// <summary>
    /// Started from Awake; it has no timeout and yields once per frame until BattleLog is
    /// registered.
    /// </summary>
    IEnumerator PreinitializeReplays()
    {
        // Waits for the view model to initialize itself so can access it.
        while (!MainMenuController.MenuViewModels.ContainsKey((int)GUIBuildViewModelType.BattleLog))
        {
            yield return null;
        }
        Battlelog.Initialize();
    }

    /// <summary>
    /// Tops up the pools with 3 chest, 8 resource, 12 card and 4 other shop items.
    /// isShopperCharacterSpawned only becomes true inside OnLoadedNewModel, after the asynchronous
    /// load finishes.
    /// </summary>
    void PreloadShopPrefabs()
    {
        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("ChestShopItemPrefab"), AssetType.ShopItemPrefab, 3);
        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("ResourceShopItemPrefab"), AssetType.ShopItemPrefab, 8);
        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("CardShopItemPrefab"), AssetType.ShopItemPrefab, 12);
        AssetPool.PreloadPrefabInstancesMinimum(AssetList.GetPrefab("OtherShopItemPrefab"), AssetType.ShopItemPrefab, 4);

        if (shopperCharacterRoot != null)
        {
            if (!isShopperCharacterSpawned)
            {
                SpawnCharacter();
            }
        }
        else
        {
            Debug.LogError("ShopperChracterRoot in GUIBuild is null!");
        }

        StartCoroutine(PreinitializeShop());
    }

    private static readonly string[] shopIconsPositionsPrefabsToPreload =
    {
        "gemsHugePosition", "gemsLargePosition", "gemsMediumPosition", "gemsSmallPosition", "gemsTinyPosition",
        "goldLargePosition", "goldMediumPosition", "goldSmallPosition"
    };

    /// <summary>
    /// Yields each frame until the Shop view model is registered, then preinitializes it through
    /// the Shop getter.
    /// </summary>
    IEnumerator PreinitializeShop()
    {
        while (!MainMenuController.MenuViewModels.ContainsKey((int)GUIBuildViewModelType.Shop))
        {
            yield return null;
        }

        Shop.Preinitialize();
    }

    /// <summary>
    /// Requests the merchant skin prefab to be downloaded and preloaded at high priority, then
    /// spawns it under the shopper root from the load callback.
    /// </summary>
    void SpawnCharacter()
    {
        AssetPool.Preload<GameObject>(new AssetKey[] { new AssetKey("GoblinMerchant", AssetType.SkinPrefab) }, () => { OnLoadedNewModel("GoblinMerchant"); }, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
    }

    /// <summary>
    /// The instance is created at this object's pose, and its MiscUnitView component is destroyed
    /// at once, leaving the transform hierarchy. That hierarchy is reparented under
    /// shopperCharacterRoot, its local transform reset, and every child moved to the root's layer.
    /// </summary>
    void OnLoadedNewModel(string modelName)
    {
        MiscUnitView ShopperCharacterView = AssetPool.LoadPrefabInstance<MiscUnitView>(modelName, transform.position, transform.rotation, false);
        Transform ShopperCharacter = ShopperCharacterView.transform;
        DestroyImmediate(ShopperCharacterView);

        ShopperCharacter.parent = shopperCharacterRoot;
        ShopperCharacter.ResetLocals();

        Transform[] children = ShopperCharacter.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            child.gameObject.layer = shopperCharacterRoot.gameObject.layer;
        }

        isShopperCharacterSpawned = true;

        Camera shopperCamera = shopperCharacterRoot.GetComponentInChildren<Camera>();
        if (shopperCamera != null && shopperCamera.targetTexture != null)
        {
            // VeryHi quality needs 4 samples and any other quality 1. At VeryHi, a 512x512 target
            // with 1 sample is replaced by a new 512x512 target with the same depth and format and
            // 4 samples.
            int requiredAntialiasing = PersistentSingleton<QualityManager>.instance.GameQuality == Quality.VeryHi ? 4 : 1;

            if (shopperCamera.targetTexture.antiAliasing != requiredAntialiasing)
            {
                RenderTexture currentRenderTexture = shopperCamera.targetTexture;

                RenderTexture newRenderTexture = new RenderTexture(
                    currentRenderTexture.width, currentRenderTexture.height, currentRenderTexture.depth, currentRenderTexture.format);

                newRenderTexture.antiAliasing = requiredAntialiasing;
                newRenderTexture.name = "GeneratedShopperCamRT";
                shopperCamera.targetTexture = newRenderTexture;

				// The shop character controller's last instance, if one exists, is given the new
				// texture as well, so it does not keep the replaced one.
				if(GUIBuildShopCharacterController.lastInstance != null) // in case character already update it's reference
				{
					GUIBuildShopCharacterController.lastInstance.SetRenderTexture(newRenderTexture);
				}
            }
        }

        // The merchant stays hidden after loading until SetShopperCharacterActive(true) is called.
        SetShopperCharacterActive(false);
    }

    /// <summary>
    /// Deactivating also stops the merchant audio; activating does not start any.
    /// </summary>
    public void SetShopperCharacterActive(bool setActive)
    {
        if (shopperCharacterRoot != null)
        {
            shopperCharacterRoot.gameObject.SetActive(setActive);

            if (!setActive)
            {
                PersistentSingleton<GlobalAudioContainer>.instance.StopMerchantAudio();
            }
        }
        else
        {
            Debug.LogError("ShopperChracterRoot in GUIBuild is null!");
        }
    }

    public void ShowPaymentConfirmation(GUIBuildShopItem shopItem, Action onPurchaseCompleted = null)
    {
        paymentPopups.ShowConfirmationWindow(shopItem, onPurchaseCompleted);
    }

    void Update()
    {
        
    }
}

/// <summary>
/// Built from the previous and current arena code names. It reads the best arena reached from
/// PlayerPrefs (default 1), picks the unlock reward and first promotion chest for the current
/// arena, and then works out the promotion type.
/// </summary>
public class GUIBuildArenaChagedPopupDataModel : GUIDataModel
{
    public Core.InitData.ArenaInitData currArenaData;

    private string currentArenaCodeName;
    private int prevArenaLevel;
    private int currArenaLevel;
    private int bestArenaLevel;
    private ArenaPromotionType promotionType;

    /// <summary>
    /// Indexed by arena level minus one: level 3 uses the third entry. The eight entries cover
    /// levels 1 to 8.
    /// </summary>
    private string[] rewardsIds = {"Arena1_Unlock", "Arena2_Unlock","Arena3_Unlock", "Arena4_Unlock", "Arena5_Unlock", "Arena6_Unlock", "Arena7_Unlock", "Arena8_Unlock"};

    public TriggeredRewardData rewardData;
    public Core.InitData.ChestInitData rewardChestData;

    public GUIBuildArenaChagedPopupDataModel(string prevCodeName, string currCodeName)
    {
        // All three levels start at 0 before the lookups fill them.
        prevArenaLevel = currArenaLevel = bestArenaLevel = 0;

        Core.InitData.ArenaInitData prevArenaData = PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas.First(a => a.arenaCodeName == prevCodeName);
        currArenaData = PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas.First(a => a.arenaCodeName == currCodeName);

        if (prevArenaData != null)
        {
            prevArenaLevel = prevArenaData.level;
        }

        if (currArenaData != null)
        {
            currArenaLevel = currArenaData.level;
        }

        bestArenaLevel = 1;

        if (PlayerPrefsManager.HasKey("highestUnlockedArena"))
        {
            bestArenaLevel = PlayerPrefsManager.GetInt("highestUnlockedArena");
       }

       // FirstOrDefault leaves rewardData null when no reward has that id; CheckPromotionType
       // allows for that.
       rewardData = PersistentSingleton<Core.InitData.InitDataManager>.instance.TriggeredRewards.FirstOrDefault(rd => rd.rewardId == rewardsIds[currArenaLevel - 1]);
       // When the chest is not in ChestsDict, rewardChestData stays null.
       PersistentSingleton<Core.InitData.InitDataManager>.instance.ChestsDict.TryGetValue(currArenaData.firstPromotionReward, out rewardChestData);

       currentArenaCodeName = currCodeName;

       CheckPromotionType();
    }

    public string CurrArenaCodeName
    {
        get
        {
            return currentArenaCodeName;
        }
    }

    public int PrevArenaLevel
    {
        get
        {
            return prevArenaLevel;
        }
    }

    public int CurrArenaLevel
    {
        get
        {
            return currArenaLevel;
        }
    }

    public int BestArenaLevel
    {
        get
        {
            return bestArenaLevel;
        }
    }

    public ArenaPromotionType PromotionType
    {
        get
        {
            return promotionType;
        }
    }

    /// <summary>
    /// Example: previous 2, current 3, best 2 with a reward that can trigger gives Unlocked and
    /// stores 3 as the highest. Previous 2, current 3, best 3 gives Promoted. Previous 3, current 2
    /// gives Demoted, and so does current 1. Equal levels above 1 leave promotionType at its
    /// default.
    /// </summary>
    private void CheckPromotionType()
    {
        bool hasRewardToClaim = false;

        if (rewardData != null && rewardData.CheckIfRewardCanBeTriggered(User.LocalUser))
        {
            hasRewardToClaim = true;
        }

        // A rise past the best level without a reward that can trigger is not an unlock; it falls
        // through to the Promoted check.
        if (currArenaLevel > bestArenaLevel && hasRewardToClaim)
        {
            promotionType = ArenaPromotionType.Unlocked;
            // Stored so that later models start with this level as the best and do not report the
            // same unlock again.
            PlayerPrefsManager.SetInt("highestUnlockedArena", currArenaLevel);
        }
        else if (currArenaLevel > prevArenaLevel)
        {
            promotionType = ArenaPromotionType.Promoted;
        }
        else if (currArenaLevel < prevArenaLevel || currArenaLevel == 1)
        {
            promotionType = ArenaPromotionType.Demoted;
        }
    }

}
