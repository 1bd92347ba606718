/*
 * Runs an in-game tutorial that teaches the hero skill in two steps: tapping the skill button,
 * then tapping a Mortar building as the skill's target. Run waits for the skill to be ready,
 * freezes time and focuses the skill for the first tap. It then lets play continue until a Mortar
 * is in range and freezes again for the target tap, which OnTargetSelected reports through the
 * shared canProgress flag. HandleOnFinishGame stays subscribed for most of the run and marks the
 * event as an error if the game finishes first. ResetToDefault undoes the spotlight, the
 * subscriptions, the input and camera blocks and the hidden surrender button.
 */
using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using UnityEngine;

public class FTUEEventHeroSkill : FTUEEvent
{
    public const float triggerDelay = 5f;
    /// <summary>
    /// Passed to the range wait and compared against Entity.PackageName in OnTargetSelected, so
    /// only that building counts as a valid target.
    /// </summary>
    private const string buildingToTapCodeName = "Mortar";
    private HeroController heroController;
    /// <summary>
    /// Starts true; Run sets it false just before its wait loop, and OnTargetSelected sets it back
    /// once the right building is picked.
    /// </summary>
    private bool canProgress = true;

    public FTUEEventHeroSkill()
        : base(FTUEEventType.HeroSkill)
    { }

    protected override IEnumerator Run()
    {
        yield return base.Run();

        // Removed again after the milestone is recorded, so the game finishing after that point no
        // longer marks an error.
        GameplayManager.instance.onFinishGame += HandleOnFinishGame;

        GUIGameplay.instance.HUD.IsSurrenderButtonVisible = false;
        CameraController.instance.IsBlockedByTutorial = true;

        // The wrong-input check is paused while the player plays freely during the cooldown wait,
        // and it resumes just before the prompt.
        PauseCheckForWrongInputsCoroutine();
        // The inner loop waits frame by frame until the cooldown is over and no skill capture is
        // running. If a capture was still running at that moment, the 0.6 second delay follows and
        // the outer condition checks again, because the player may have used the skill and
        // restarted the cooldown.
        do
        {
            bool isCapturingLastState = false;
            while (GUIGameplay.instance.HUD.HUDSkills.HeroHUDSkill.CooldownLeft01 > 0f || SkillInputController.IsCapturing)
            {
                isCapturingLastState = SkillInputController.IsCapturing;
                yield return null;
            }

            // Add delay when user was capturing at the end of the cooldown.
            if (isCapturingLastState)
                yield return new WaitForSeconds(0.6f);

        } while (GUIGameplay.instance.HUD.HUDSkills.HeroHUDSkill.CooldownLeft01 > 0f || SkillInputController.IsCapturing);

        ResumeCheckForWrongInputsCoroutine();

        // Freeze.
        yield return new SetTimeScale(GameManager.PausedTimeScale).Run();

        // Focus on Axe skill only.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run();

        // The initializer runs after the constructor, so these values are the ones set last.
        TutorSays sayTapOnSkill = new TutorSays("FTUE_HERO_SKILL_TAP_ON_SKILL",
            Tutor3DAnimation.Idle,
            TutorPositionSet.BottomLeft,
            TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = false,
            waitForEndOfText = false,
            isTutorialArrowVisible = false,
            animationState = Tutor3DAnimation.Info,
            tutorPositionSet = TutorPositionSet.BottomRight,
            dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
            dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
        };

        yield return sayTapOnSkill.Run();

        // "Tap on Axe skill."
        yield return new PlayerUseSkill("placeholder", GUIPointer.CircleAtTarget()).Run();

        // The skill tap succeeded, so the wrong-tap count is cleared and checking pauses while
        // time runs normally until the Mortar is in range.
        ResetWrongInputsCount();
        PauseCheckForWrongInputsCoroutine();

        yield return new TutorDisappear().Run();

        // No more fokus at Axe skill only.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

        yield return new SetTimeScale(1f).Run();

        // Get HeroController.
        while (Player.LocalPlayer == null || Player.LocalPlayer.Hero == null || Player.LocalPlayer.Hero.Controller == null)
        {
            yield return null;
        }

        heroController = Player.LocalPlayer.Hero.Controller as HeroController;

        // Its CurrentFocusedWorldUnit is read later to place the pointer and the spotlight on the
        // building it found.
        PlayerWaitTillUnitInRange waitUntilUnitInRange = new PlayerWaitTillUnitInRange(buildingToTapCodeName);

        yield return waitUntilUnitInRange.Run();

        ResumeCheckForWrongInputsCoroutine();
        // Freeze.
        yield return new SetTimeScale(GameManager.PausedTimeScale).Run();

        // Focus on Mortar only.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true).Run();

        UIPro.InteractableElement.ignoreAnyInteraction = true;
        // Kept in the inherited field so this popup watcher can be stopped once the target has
        // been tapped.
        checkForAnyPopup = FTUEEventsManager.instance.StartCoroutine(CheckForAnyPopup());

        sayTapOnSkill = new TutorSays("FTUE_HERO_SKILL_TAP_ON_TARGET",
            Tutor3DAnimation.Idle,
            TutorPositionSet.BottomLeft,
            TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = false,
            waitForEndOfText = false,
            isTutorialArrowVisible = false,
            animationState = Tutor3DAnimation.Info,
            tutorPositionSet = TutorPositionSet.BottomLeft,
            dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
            dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
        };

        yield return sayTapOnSkill.Run();

        // The pointer follows the building's transform at an offset of 4 units up and 0.2 left,
        // and the spotlight uses a radius of 1.75.
        TutorialDecorator.instance.AttachGUIPointer(GUIPointer.CircleFollower(waitUntilUnitInRange.CurrentFocusedWorldUnit.transform, new Vector3(-0.2f, 4f, 0f)));
        TutorialDecorator.instance.GUISpotlightWorldOn(waitUntilUnitInRange.CurrentFocusedWorldUnit, Vector3.zero, 1.75f);

        // Subscribed before canProgress is cleared, with no yield between the two, so no selection
        // can slip through before the wait starts.
        heroController.onTargetSelected += OnTargetSelected;

        canProgress = false;
        while (!canProgress)
            yield return null;

        ResetWrongInputsCount();
        StopCheckForWrongInputsCoroutine();

        TutorialDecorator.instance.GUISpotlightWorldOff();
        TutorialDecorator.instance.DettachPointer(GUIPointerType.Finger);

        yield return new TutorDisappear().Run();

        // No more fokus at Mortar only.
        if (checkForAnyPopup != null)
            FTUEEventsManager.instance.StopCoroutine(checkForAnyPopup);
        UIPro.InteractableElement.ignoreAnyInteraction = false;
        CameraController.instance.IsBlockedByTutorial = false;
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run();
        yield return new SetTimeScale(1f).Run();

        AchieveMilestone();

        GameplayManager.instance.onFinishGame -= HandleOnFinishGame;

        // Intermission.
        yield return new FixedTimeWait(2f).Run();;

        // Clears the blend with the three-flag form, the same one used after the skill tap.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

        GUIGameplay.instance.HUD.IsSurrenderButtonVisible = true;

        // Enable rewards.
        yield return ShowRewardPopup(true);
    }

    /// <summary>
    /// Unsubscribes itself first, so a later finish event cannot mark the error a second time.
    /// </summary>
    private void HandleOnFinishGame(float obj)
    {
        GameplayManager.instance.onFinishGame -= HandleOnFinishGame;
        MarkAsError();
    }

    /// <summary>
    /// Can also run when Run has not finished, so each step guards state that may not exist yet:
    /// heroController is set only once the controller was found, and GameplayManager may already be
    /// gone.
    /// </summary>
    protected override IEnumerator ResetToDefault()
    {
        yield return base.ResetToDefault();

        TutorialDecorator.instance.GUISpotlightWorldOff();
        if (heroController)
        {
            heroController.onTargetSelected -= OnTargetSelected;
        }

        UIPro.InteractableElement.ignoreAnyInteraction = false;
        CameraController.instance.IsBlockedByTutorial = false;
        GUIGameplay.instance.HUD.IsSurrenderButtonVisible = true;
        if (GameplayManager.instance)
            GameplayManager.instance.onFinishGame -= HandleOnFinishGame;
    }

    /// <summary>
    /// A selection of any other entity is ignored and the wait goes on. A matching one sets the
    /// flag and unsubscribes, so this happens at most once.
    /// </summary>
    private void OnTargetSelected(Entity selectedTarget)
    {
        if (selectedTarget.PackageName == buildingToTapCodeName)
        {
            canProgress = true;
            heroController.onTargetSelected -= OnTargetSelected;
        }
    }
}
