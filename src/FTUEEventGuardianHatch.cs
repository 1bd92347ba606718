/*
 * Decides when the guardian egg feeding event may start and guides the player through it.
 * CheckTriggerConditions requires a finished tutorial, a Defend game against TestPvE with chests
 * idle, a stage-1 dragon whose feed timer has run out, and a clear main menu. Run locks camera,
 * UI, dragon pickup, chest view and build mode, then shows a dialog and spotlights the boss. It
 * waits on canProgress, which the DragonManager feed event sets, then shows a second dialog,
 * restores the locks and shows the reward popup. ResetToDefault restores the same locks and
 * removes the handlers when a run is interrupted.
 */
using System;
using System.Collections;

using Core;
using Core.Enums;
using Core.InGameModels;
using Assets.Scripts.Utilities.Tutorial2;

/// <summary>
/// The first-stage guardian egg is ready to be fed.
/// The game then guides the user through tapping on the egg and feeding it.
/// </summary>
public class FTUEEventGuardianHatch : FTUEEvent
{
    /// <summary>
    /// Run sets this to false before waiting and OnDragonEggFeed sets it to true; the wait loop
    /// polls it each frame.
    /// </summary>
    bool canProgress = true;

    public FTUEEventGuardianHatch() : base(FTUEEventType.GuardianHatch)
    {
    }

    public static void TryTrigger()
    {
        if (CheckTriggerConditions())
        {
            PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.GuardianHatch);
        }
    }

    /// <summary>
    /// The three flags let callers skip the loading-screen, popup-queue and promotion checks.
    /// </summary>
    public static bool CheckTriggerConditions(
        bool ignoreLoadingScreenFlag = false,
        bool ignorePopups = false,
        bool ignorePromotions = false)
    {
        if (PersistentSingleton<FTUEEventsManager>.instance == null ||
           !PersistentSingleton<FTUEEventsManager>.instance.IsInit)
        {
            return false;
        }

        if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.GuardianHatch))
        {
            return false;
        }

        var isGUIBuildReady = Singleton<GUIBuild>.instance != null;

        // The player must be in Defend mode against TestPvE, with the chest group neither visible
        // nor waiting to open a chest.
        var correctContext = GameplayManager.instance != null &&
                             GameplayManager.instance.GameSetup != null &&
                             GameplayManager.instance.GameSetup.gameMode == GameMode.Defend &&
                             GameplayManager.instance.GameSetup.enemyMode == EnemyMode.TestPvE &&
                             PersistentSingleton<GUICommon>.instance != null &&
                             ChestAndHeroHall.instance != null &&
                             !ChestAndHeroHall.instance.chestGroup.IsVisible &&
                             !ChestAndHeroHall.instance.chestGroup.IsWaitingToOpenChest;

        var tutorialFinished = User.LocalUser.TutorialFinished ||
                               (int)User.LocalUser.TutorialStage >= (int)Core.Enums.TutorialStage.CollectLegendary;

        var currentDragon = User.LocalUser.GetCurrentDragon();
        // A stage-1 dragon counts as the first egg. A TimeLeftForFeed of 0 or less means it can be
        // fed.
        var isTheFirstEgg = currentDragon != null && currentDragon.stage == 1;
        var canHatch = isTheFirstEgg && currentDragon.TimeLeftForFeed <= 0f;

        var isPopupQueueEmpty = ignorePopups ||
                                (PersistentSingleton<PopupManager>.instance.IsQueueEmpty &&
                                 PersistentSingleton<PopupManager>.instance.FirstInQueue == null);

        var isInMainMenu = isGUIBuildReady && Singleton<GUIBuild>.instance.MainMenuController.IsInMainMenu;

        var isLoadingScreenHidden = ignoreLoadingScreenFlag ||
                                    (LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible);

        // Passes when ignorePromotions is set, when there is no ShopManager (Unity's bool
        // conversion is false for a missing object), or when no promotion start response is
        // pending.
        var promotionIsNotPlaying = ignorePromotions || !PersistentSingleton<ShopManager>.instance ||
                                       (PersistentSingleton<ShopManager>.instance &&
                                        !PersistentSingleton<ShopManager>.instance.IsWaitingForStartPromotionResponse);
        
        if (isGUIBuildReady &&
            tutorialFinished &&
            correctContext &&
            isTheFirstEgg &&
            canHatch &&
            isPopupQueueEmpty && 
            isInMainMenu &&
            isLoadingScreenHidden &&
            promotionIsNotPlaying)
        {
            return true;
        }

        return false;
    }

    protected override IEnumerator Run()
    {
        yield return base.Run();

        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, false).Run(null);

        // These locks stay on for the whole run, and each is undone both at the end of Run and in
        // ResetToDefault.
        UIPro.InteractableElement.ignoreAnyInteraction = true;
        CameraController.instance.IsBlockedByTutorial = true;
        PersistentSingleton<DragonManager>.instance.CanPickUp = false;
        PersistentSingleton<UserChestGameplayManager>.instance.CanEnterToChestView = false;
        BuildManager.instance.IsBuildModeBlockedByTutorial = true;
        // The handle is kept so the coroutine can be stopped once the second dialog is done.
        checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

        {
            var arenaRandomElfArcherTutorSaysDialog = new TutorSays(
                    "FTUE_GUARDIAN_HATCH_TAP_ON_EGG",
                    idle: Tutor3DAnimation.Idle,
                    tutorPositionSet: TutorPositionSet.BottomLeft,
                    dialogPosTag: TutorDialogPredefinedPos.MiddleLeft)
                {
                    requestClickToProcess = false,
                    waitForEndOfText = false,
                    isTutorialArrowVisible = false,
                    animationState = Tutor3DAnimation.Info,
                    tutorPositionSet = TutorPositionSet.BottomRight,
                    dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                    dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
                };

            yield return arenaRandomElfArcherTutorSaysDialog.Run(null);
        }

        var playerDefender = Player.LocalPlayer as PlayerDefender;
        // If focusing or spotlighting throws, for example because the cast to PlayerDefender
        // yields null, the error is logged and the event continues without the spotlight.
        try
        {
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(GUIBuildDragon3D.instance.root);
            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(playerDefender.Boss, new UnityEngine.Vector3(), 2f, false);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }

        // Both handlers are subscribed before the wait, and each removes itself on its first call.
        PersistentSingleton<DragonManager>.instance.onFeedEggInputCatch += OnFeedEggInputCatch;
        PersistentSingleton<DragonManager>.instance.onDragonEggFeed += OnDragonEggFeed;

        // Yields one frame at a time until OnDragonEggFeed reports the egg was fed.
        canProgress = false;
        while (!canProgress)
        {
            yield return null;
        }

        AchieveMilestone();
        ResetWrongInputsCount();

        // The wrong-input check is paused over the blend and the one-second wait, and resumed
        // before the second dialog.
        PauseCheckForWrongInputsCoroutine();
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run(null);

        yield return new FixedTimeWait(1f).Run(null);
        ResumeCheckForWrongInputsCoroutine();

        {
            // Unlike the first dialog, this one waits for the player's click before Run continues.
            var feedEggTutorSaysDialog = new TutorSays(
                    "FTUE_GUARDIAN_HATCH_AFTER_TAP_ON_EGG",
                    idle: Tutor3DAnimation.Idle,
                    tutorPositionSet: TutorPositionSet.BottomLeft,
                    dialogPosTag: TutorDialogPredefinedPos.MiddleLeft)
                {
                    requestClickToProcess = true,
                    animationState = Tutor3DAnimation.CheckItOut,
                    tutorPositionSet = TutorPositionSet.BottomRight,
                    dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                    dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
                };
            yield return feedEggTutorSaysDialog.Run(null);
        }

        ResetWrongInputsCount();
        StopCheckForWrongInputsCoroutine();

        PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff();
        PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();

        yield return new TutorDisappear().Run(null);

        if (checkForAnyPopup != null)
        {
            PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);
        }
        // The locks set at the start are released here, before the blend is cleared and the reward
        // popup is shown.
        BuildManager.instance.IsBuildModeBlockedByTutorial = false;
        PersistentSingleton<UserChestGameplayManager>.instance.CanEnterToChestView = true;
        PersistentSingleton<DragonManager>.instance.CanPickUp = true;
        CameraController.instance.IsBlockedByTutorial = false;
        UIPro.InteractableElement.ignoreAnyInteraction = false;
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run(null);
        yield return ShowRewardPopup();
    }

    private void OnDragonEggFeed()
    {
        PersistentSingleton<DragonManager>.instance.onDragonEggFeed -= OnDragonEggFeed;

        canProgress = true;
    }

    /// <summary>
    /// Pauses the wrong-input check as soon as the feed input is caught; Run resumes it only after
    /// the egg is fed and the one-second wait has passed.
    /// </summary>
    private void OnFeedEggInputCatch()
    {
        PersistentSingleton<DragonManager>.instance.onFeedEggInputCatch -= OnFeedEggInputCatch;

        PauseCheckForWrongInputsCoroutine();
    }

    /// <summary>
    /// Each singleton is null-checked before it is touched. Removing a handler that has already
    /// removed itself has no effect for C# events.
    /// </summary>
    protected override IEnumerator ResetToDefault()
    {
        yield return base.ResetToDefault();

        if (PersistentSingleton<DragonManager>.instance != null)
        {
            PersistentSingleton<DragonManager>.instance.onDragonEggFeed -= OnDragonEggFeed;
            PersistentSingleton<DragonManager>.instance.onFeedEggInputCatch -= OnFeedEggInputCatch;
            PersistentSingleton<DragonManager>.instance.CanPickUp = true;
        }

        UIPro.InteractableElement.ignoreAnyInteraction = false;

        if (CameraController.instance != null)
        {
            CameraController.instance.IsBlockedByTutorial = false;
        }

        if (PersistentSingleton<UserChestGameplayManager>.instance != null)
        {
            PersistentSingleton<UserChestGameplayManager>.instance.CanEnterToChestView = true;
        }

        if (BuildManager.instance != null)
        {
            BuildManager.instance.IsBuildModeBlockedByTutorial = false;
        }
    }
}
