/*
 * Grants the PVPUnlockReward event's reward with no guided steps. TryTrigger asks the events
 * manager to trigger the event only when CheckTriggerConditions passes. Run records the milestone
 * and shows the reward popup, and the constructor turns the shopkeeper off for that popup.
 */
using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using UnityEngine;

public class FTUEEventPVPUnlockReward : FTUEEvent
{
    /// <summary>
    /// Stays null when the stored key is absent; otherwise it is true for any nonzero stored int
    /// and false for zero.
    /// </summary>
    private bool? wasForcedDragonEvolve;

    public bool? WasForcedDragonEvolve { get { return wasForcedDragonEvolve; } }

    public FTUEEventPVPUnlockReward()
        : base(FTUEEventType.PVPUnlockReward)
    {
        showShopkeeperAtRewardPopup = false;
    }

    public static void TryTrigger()
    {
        if (CheckTriggerConditions())
        {
            FTUEEventsManager.instance.TryTriggerEvent(FTUEEventType.PVPUnlockReward);
        }
    }

    public static bool CheckTriggerConditions(bool ignoreLoadingScreenFlag = false)
    {
        if (FTUEEventsManager.instance == null || !FTUEEventsManager.instance.IsInit)
            return false;

        if (!FTUEEventsManager.instance.CanTriggerEvent(FTUEEventType.PVPUnlockReward, true))
            return false;

        // Either check is enough: a finished tutorial, or a tutorial stage whose int value is 100
        // or more.
        bool isTutorialFinished = User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage >= 100;
        bool isBuildMenuExists = GUIBuild.instance != null;
        bool isBuildMenuActive = isBuildMenuExists && GUIBuild.instance.MainMenuController.IsInMainMenu;
        // && binds tighter than ||, so the ignore flag alone is enough; otherwise a loading screen
        // must exist and be hidden.
        bool isNoLoadingScreenActive = ignoreLoadingScreenFlag || LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible;
        bool isEnoughProgress = User.LocalUser.CampaignStage >= 5;

        return isTutorialFinished && isBuildMenuExists && isBuildMenuActive && isNoLoadingScreenActive && isEnoughProgress;
    }

    protected override IEnumerator Run()
    {
        yield return base.Run();

        if (PlayerPrefsManager.HasKey("wasForcedDragonEvolvePrefsKey"))
        {
            wasForcedDragonEvolve = PlayerPrefsManager.GetInt("wasForcedDragonEvolvePrefsKey") != 0 ? true : false;
        }

        StopCheckForWrongInputsCoroutine();
        AchieveMilestone();

        yield return ShowRewardPopup(true);
    }
}
