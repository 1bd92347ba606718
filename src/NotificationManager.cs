/*
 * Routes push and local notification work to one platform component found among this object's
 * children, and tracks which local notification it has scheduled for each NotificationType. Start
 * initializes that platform and subscribes to its registration event, backend login and FTUE
 * completion, and OnDestroy unsubscribes from all three. Registration happens either when
 * TryTriggerRegister finds every UI and progress condition met, or when the GuardianHatch FTUE
 * event finishes. After a login it fetches remote notifications, clears all notifications, cancels
 * local ones and schedules the next daily-claim reminder. Both registering and logging in end by
 * scheduling the daily-claim reminder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class NotificationManager : PersistentSingleton<NotificationManager>
{
    #region Variables

    /// <summary>
    /// Cached by CurrentPlatform on the first successful lookup; it stays null while no child
    /// platform reports IsAvailable.
    /// </summary>
    private BaseNotificationPlatform currentPlatform;

    public BaseNotificationPlatform CurrentPlatform
    {
        get
        {
            // Only a non-null result is cached, so when no platform is available the child search
            // runs again on every access.
            if (currentPlatform == null)
            {
                // Passing true includes inactive children, which lets Awake find the platform and
                // switch its GameObject on; the first child whose IsAvailable is true wins.
                currentPlatform = GetComponentsInChildren<BaseNotificationPlatform>(true).FirstOrDefault(p => p.IsAvailable);
            }

            return currentPlatform;
        }
    }

    public bool IsRegistered
    {
        get
        {
            if (CurrentPlatform == null)
            {
                return false;
            }

            return CurrentPlatform.IsRegistered;
        }
    }

    /// <summary>
    /// Hours of the day used for fire times; ClaimDaily fires at morningHour the next day.
    /// </summary>
    private int morningHour = 8;
    private int noonHour = 12;
    private int afternoonHour = 16;
    private int eveningHour = 20;

    /// <summary>
    /// Holds at most one scheduled notification per type, because ScheduleLocalNotification cancels
    /// and removes the existing entry before adding a new one.
    /// </summary>
    private Dictionary<NotificationType, Notification> localNotificationsQueue = new Dictionary<NotificationType, Notification>();

    #endregion

    #region Public methonds

    /// <summary>
    /// Registers only when every gate holds: GUI present, a Defend/TestPvE game setup, no chest
    /// group showing or waiting to open, tutorial done, popup queue empty, main menu shown, loading
    /// screen hidden, no pending promotion response and the GuardianHatch FTUE done.
    /// </summary>
    public void TryTriggerRegister()
    {
        if (IsRegistered)
        {
            return;
        }

        var isGUIAvailable = GUIBuild.instance != null;
        var gameplayManager = DestroyableSingleton<Core.GameplayManager>.instance;
        var isGameSetupCorrect = gameplayManager != null
            && gameplayManager.GameSetup != null
            && gameplayManager.GameSetup.gameMode == Core.Enums.GameMode.Defend
            && gameplayManager.GameSetup.enemyMode == Core.Enums.EnemyMode.TestPvE;
        var guiCommonInst = PersistentSingleton<GUICommon>.instance;
        var chestAndHeroHallInst = ChestAndHeroHall.instance;
        var areConditionsForOpenChestCorrect = guiCommonInst != null
            && chestAndHeroHallInst != null
            && !chestAndHeroHallInst.chestGroup.IsVisible
            && !chestAndHeroHallInst.chestGroup.IsWaitingToOpenChest;
        // Counts the tutorial as done if flagged finished or if the stage's integer value is at or
        // past FakeBaseIncomeStop, so this relies on the enum's numeric order.
        var isTutorialFinished = User.LocalUser != null
            && (User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage >= (int)Core.Enums.TutorialStage.FakeBaseIncomeStop);
        var popupMng = PersistentSingleton<PopupManager>.instance;
        var isPopupQueueEmpty = popupMng.IsQueueEmpty && popupMng.FirstInQueue == null;
        var isMainMenuInit = isGUIAvailable && GUIBuild.instance.MainMenuController.IsInMainMenu;
        var isLoadingFinished = LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible;
        // True when there is no ShopManager, or when it is not waiting for a promotion-start
        // response.
        var isSpecialOfferAnyStarted = !ShopManager.instance || ShopManager.instance && !ShopManager.instance.IsWaitingForStartPromotionResponse;
        var guardianHatchedFTUEFinished = PersistentSingleton<FTUEEventsManager>.instance.GetDoneStatus(Core.Enums.FTUEEventType.GuardianHatch);
        if (isGUIAvailable
            && isGameSetupCorrect
            && areConditionsForOpenChestCorrect
            && isTutorialFinished
            && isPopupQueueEmpty
            && isMainMenuInit
            && isLoadingFinished
            && isSpecialOfferAnyStarted
            && guardianHatchedFTUEFinished)
        {
            Register();
        }
    }

    public void Register()
    {
        if (CurrentPlatform == null || CurrentPlatform.IsRegistered)
        {
            return;
        }

        // Registration completes through the platform's onRegistered event, which OnRegistered
        // handles by scheduling the daily reminder.
        CurrentPlatform.RegisterForPushNotifications();
    }

    public void GetAllRemoteNotifications()
    {
        if (CurrentPlatform == null)
        {
            return;
        }

        CurrentPlatform.GetAllRemoteNotifications();
    }

    public void ClearAllNotifications()
    {
        if (CurrentPlatform == null)
        {
            return;
        }

        CurrentPlatform.ClearLocalNotifications();
        CurrentPlatform.ClearRemoteNotifications();
    }

    public void CancelAllLocalNotifications()
    {
        if (CurrentPlatform == null)
        {
            return;
        }

        CurrentPlatform.CancelAllLocalNotifications();
        // Clearing the dictionary keeps it in step with the platform after everything is
        // cancelled.
        localNotificationsQueue.Clear();
    }

    public string PrintScheduledLocalNotifications()
    {
        if (CurrentPlatform == null)
        {
            return string.Empty;
        }

        return CurrentPlatform.PrintScheduledLocalNotifications();
    }

    #endregion

    #region Unity & events

    protected override void Awake()
    {
        base.Awake();

        // Switches the chosen platform's GameObject on so an inactive child can run once it has
        // been selected.
        if (CurrentPlatform != null)
        {
            CurrentPlatform.gameObject.SetActive(true);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (CurrentPlatform != null)
        {
            CurrentPlatform.onRegistered -= OnRegistered;
        }

        if (PersistentSingleton<BackendServices>.instance != null)
        {
            PersistentSingleton<BackendServices>.instance.onLoginSuccess -= OnLoginSuccess;
        }

        FTUEEvent.onEventFinished -= OnFtueEventFinished;
    }

    /// <summary>
    /// Initialize runs before subscribing to onRegistered, and it is skipped entirely when the
    /// platform already reports registered.
    /// </summary>
    private void Start()
    {
        Initialize();

        if (CurrentPlatform != null)
        {
            CurrentPlatform.onRegistered += OnRegistered;
        }

        PersistentSingleton<BackendServices>.instance.onLoginSuccess += OnLoginSuccess;
        FTUEEvent.onEventFinished += OnFtueEventFinished;
    }

    private void OnRegistered()
    {
        ScheduleLocalNotification(NotificationType.ClaimDaily);
    }

    private void OnFtueEventFinished(Core.Enums.FTUEEventType ftueEventType)
    {
        Debug.Log("[NotificationManager] OnFtueEventFinished: " + ftueEventType);
        if (ftueEventType == Core.Enums.FTUEEventType.GuardianHatch)
        {
            Register();
        }
    }

    /// <summary>
    /// Clears everything before rescheduling, so after a login only a fresh ClaimDaily notification
    /// remains.
    /// </summary>
    private void OnLoginSuccess()
    {
        GetAllRemoteNotifications();
        ClearAllNotifications();
        CancelAllLocalNotifications();
        ScheduleLocalNotification(NotificationType.ClaimDaily);
    }

    #endregion

    #region Private methods

    private void Initialize()
    {
        if (CurrentPlatform == null || CurrentPlatform.IsRegistered)
        {
            return;
        }

        Debug.Log("Current notification platform initalizing... ");
        CurrentPlatform.Initialize();
    }

    /// <summary>
    /// Needs a platform and a local user whose TutorialFinished flag is set; the stage fallback
    /// used by TryTriggerRegister does not apply here.
    /// </summary>
    public void ScheduleLocalNotification(NotificationType type)
    {

        if (CurrentPlatform == null)
        {
            return;
        }

        if (User.LocalUser == null || !User.LocalUser.TutorialFinished)
        {
            return;
        }

        // Cancelling first removes the dictionary entry, so the Add below cannot hit a duplicate
        // key.
        CancelLocalNotification(type);

        Notification notifiaction = new Notification();
        notifiaction.Title = "Winions";
        notifiaction.Type = type;
        switch (type)
        {
            case NotificationType.ClaimDaily:
                notifiaction.Subtitle = Foundation.LocalizationService.Instance.Get("NOTIFICATION_CLAIM_DAILY").Replace("${data.playerName}", User.LocalUser.Name);
                // Always tomorrow at 08:00 local time: a call at 07:00 or at 22:30 on one day both
                // fire at 08:00 the next day.
                notifiaction.FireTime = DateTime.Now.Date.AddDays(1).AddHours(morningHour);
                break;

            case NotificationType.ChestNotOpened:
                // Returns after the cancel above, so with no chest ready to unlock any earlier
                // chest reminder is simply dropped.
                if (User.LocalUser == null || !User.LocalUser.HasAnyChestReadyToUnlock())
                {
                    return;
                }
                notifiaction.Subtitle = Foundation.LocalizationService.Instance.Get("NOTIFICATION_CHEST_NOTOPENED");
                notifiaction.FireTime = DateTime.Now.AddMinutes(5);
                break;
        }

        CurrentPlatform.ScheduleLocalNotification(notifiaction);
        localNotificationsQueue.Add(type, notifiaction);
    }

    public void CancelLocalNotification(NotificationType type)
    {
        if (CurrentPlatform == null)
        {
            return;
        }

        if (localNotificationsQueue.ContainsKey(type))
        {
            localNotificationsQueue.Remove(type);
        }
        // The platform is asked to cancel the type even when the dictionary has no entry for it.
        CurrentPlatform.CancelLocalNotification(type);
    }
    #endregion
    #region Debug

    /// <summary>
    /// Schedules a daily-claim style notification 60 seconds from now for testing; it sets no Type
    /// and is not recorded in localNotificationsQueue.
    /// </summary>
    public void TestScheduleDailyRewardNotification()
    {
        if (CurrentPlatform == null)
        {
            return;
        }

        Notification notifiaction = new Notification();
        notifiaction.Title = "Winions";
        notifiaction.Subtitle = Foundation.LocalizationService.Instance.Get("NOTIFICATION_CLAIM_DAILY").Replace("${data.playerName}", User.LocalUser.Name);
        notifiaction.FireTime = DateTime.Now.AddSeconds(60);
        CurrentPlatform.ScheduleLocalNotification(notifiaction);
    }

    #endregion
}
