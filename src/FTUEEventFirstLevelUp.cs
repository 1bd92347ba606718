/*
 * Decides when the first level-up event may start and then runs it. CheckTriggerConditions returns
 * true only when the manager is initialised and allows the event, the tutorial is finished, the
 * main menu is shown with no level-up window visible or queued, the loading screen is hidden and
 * the campaign stage is at least 3. TryTrigger calls it with default flags, while other callers
 * can ignore the loading-screen and popup checks. Run has no guided steps: it records the
 * milestone and shows the reward popup.
 */
using System.Collections;

using Core.Enums;

/// <summary>
/// Triggered in the main menu once the tutorial is finished and the user has reached campaign stage 3. The game then shows the reward popup.
/// </summary>
public class FTUEEventFirstLevelUp : FTUEEvent
{
    public FTUEEventFirstLevelUp() : base(FTUEEventType.FirstLevelUp)
    {
        // The reward popup for this event is shown without the shopkeeper.
        showShopkeeperAtRewardPopup = false;
    }

    public static void TryTrigger()
    {
        if (CheckTriggerConditions())
        {
            PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.FirstLevelUp);
        }
    }

    public static bool CheckTriggerConditions(bool ignoreLoadingScreenFlag = false, bool ignorePopups = false)
    {
        if (PersistentSingleton<FTUEEventsManager>.instance == null ||
           !PersistentSingleton<FTUEEventsManager>.instance.IsInit)
        {
            return false;
        }

        if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.FirstLevelUp))
        {
            return false;
        }

        var tutorialFinished = User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage >= (int)Core.Enums.TutorialStage.CollectLegendary;
        // With ignorePopups, both popup checks pass. Without it, the level-up window must be
        // hidden and GUIBuildLevelUpWindow must not be queued.
        var canShowLevelUpWindow = ignorePopups ||
                                   (Singleton<GUIBuild>.instance != null &&
                                    !Singleton<GUIBuild>.instance.levelUpWindow.IsVisible);
        var isLevelUpPopupNotInQueue = ignorePopups ||
                                       !PersistentSingleton<PopupManager>.instance.IsInQueue(
                                           typeof(GUIBuildLevelUpWindow));
        var isGUIBuildReady = Singleton<GUIBuild>.instance != null;
        var isInMainMenu = isGUIBuildReady && Singleton<GUIBuild>.instance.MainMenuController.IsInMainMenu;
        var isLoadingScreenHidden = ignoreLoadingScreenFlag ||
                                    (LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible);
        // CampaignStage 3 or higher passes, so for example stage 2 fails.
        var userIsBoss =  User.LocalUser.CampaignStage >= 3;
        if (tutorialFinished &&
            canShowLevelUpWindow &&
            isLevelUpPopupNotInQueue &&
            isGUIBuildReady &&
            isInMainMenu &&
            isLoadingScreenHidden &&
            userIsBoss)
        {
            return true;
        }

        return false;
    }

    protected override IEnumerator Run()
    {
        yield return base.Run();

        // There is no input guidance in this event, so the wrong-input check is stopped before the
        // milestone is recorded.
        StopCheckForWrongInputsCoroutine();
        AchieveMilestone();
        yield return ShowRewardPopup();
    }
}
