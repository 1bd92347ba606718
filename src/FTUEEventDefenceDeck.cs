/*
 * Runs a first-time-user tutorial that shows the player how to set a defence deck. The static
 * TryTrigger checks the events manager, tutorial progress, the popup queue, which deck screen is
 * visible and campaign progress. If all pass, it asks the manager to trigger the event and records
 * in a static field which screen was showing. The Run coroutine reads that field to choose the
 * first button, then alternates tutor dialogs with forced taps: deck button or tab, defence tab,
 * first card, its Change button, a named album card and a closing summary. Around taps on elements
 * inside layout groups it disables the group and saves the sibling index, then restores both after
 * the tap.
 */
using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Enums;

public class FTUEEventDefenceDeck : FTUEEvent
{
    /// <summary>
    /// Tells Run which screen's button path to use for the first tap.
    /// </summary>
    private enum TriggerOrigin
    {
        None,
        Campaign,
        PVP,
        CardsCollection
    }

    /// <summary>
    /// Static so that the value set by the static TryTrigger reaches the instance's Run. Nothing
    /// here clears it, so it keeps its last value until a later successful trigger overwrites it.
    /// </summary>
    private static TriggerOrigin triggerOrigin;

    /// <summary>
    /// Tags the event with its type, which the events manager uses when checking and triggering.
    /// </summary>
    public FTUEEventDefenceDeck() : base(FTUEEventType.DefenceDeck)
    {
    }

    public static void TryTrigger()
    {
        // Returns quietly when the manager is missing or not yet initialised, so this can be
        // called from any screen at any time.
        if (PersistentSingleton<FTUEEventsManager>.instance == null ||
            !PersistentSingleton<FTUEEventsManager>.instance.IsInit)
        {
            return;
        }

        if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.DefenceDeck, true))
        {
            return;
        }

        // Tutorial counts as done if either the flag is set or the stage has reached FINISHED.
        bool isTutorialFinished = User.LocalUser.TutorialFinished ||
                                  (User.LocalUser.TutorialStage >= Tutorial.TutorialStatesData.TutorialStages.FINISHED);
        // The queue must report empty and also have no first entry.
        bool isPopupQueueEmpty = PersistentSingleton<PopupManager>.instance.IsQueueEmpty &&
                                 (PersistentSingleton<PopupManager>.instance.FirstInQueue == null);

        bool isCampaignDeckScreenVisible = Singleton<GUIBuild>.instance.Campaign.IsVisible &&
                                           Singleton<GUIBuild>.instance.Campaign.missionWindow.IsVisible;
        // The `as` cast gives null when the parameters are of another type. In that case, or when
        // IsNull() is true, the open cards screen counts as a deck screen.
        var albumWindowModeParameters = Singleton<GUIBuild>.instance.Cards.windowModeParameters as
                GUIBuildCardsCollectionMenu.AlbumWindowModeParameters;
        bool isCardsCollectionDeckScreenVisible = Singleton<GUIBuild>.instance.Cards.IsVisible &&
                                                  ((albumWindowModeParameters == null) ||
                                                   albumWindowModeParameters.IsNull());
        bool isDeckSelectVisible = isCampaignDeckScreenVisible || isCardsCollectionDeckScreenVisible;

        // Campaign stage 4 fails this check and stage 5 passes it.
        bool isCampaignStageEnough = User.LocalUser.CampaignStage >= 5;

        // All four conditions are needed. If any fails, nothing is triggered and triggerOrigin is
        // left unchanged.
        if (isTutorialFinished && isPopupQueueEmpty && isDeckSelectVisible && isCampaignStageEnough)
        {
            PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.DefenceDeck);

            // When both screens are visible, Campaign wins. Run reads this only after yielding
            // through base.Run, the blend step and the first dialog.
            triggerOrigin = isCampaignDeckScreenVisible
                ? TriggerOrigin.Campaign
                : isCardsCollectionDeckScreenVisible
                    ? TriggerOrigin.CardsCollection
                    : TriggerOrigin.None;
        }
    }

    protected override IEnumerator Run()
    {
        yield return base.Run();

        // Turns on the raycast-blocking and visibility blend for the whole walkthrough. It is
        // turned off near the end.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run();

        yield return new TutorSays("FTUE_DEFENCE_DECK_TAP_ON_DECKS", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Info,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.UpperRight,
                dialogSpikeSlot = DialogSpikeSlot.BotLeftCorner
            }
            .Run();

        // Reused to hold each element found by a search step, then cleared after that element's
        // tap.
        InteractableElement button = null;
        string buttonName = string.Empty;
        string buttonPath = string.Empty;

        // None and any unexpected value log an error, mark the event as failed and end the
        // coroutine before any tap.
        switch (triggerOrigin)
        {
            case TriggerOrigin.None:
                Debug.LogError("TriggerOrigin is None!");
                MarkAsError();
                yield break;

            case TriggerOrigin.Campaign:
                buttonName = "DeckButton";
                buttonPath = "GUIBuild/CampaignMenuFrontCanvas/Panel00 (2)/CampaignMenuFront/MissionWindow/DeckButton";
                break;

            case TriggerOrigin.PVP:
                buttonName = "DeckButton";
                buttonPath = "GUIBuild/CampaignMenuFrontCanvas/Panel00 (2)/ChoosePlayerMenuFront/DeckButton";
                break;

            case TriggerOrigin.CardsCollection:
                buttonName = "decksTab";
                buttonPath = "GUIBuild/CampaignMenuMiddleCanvas/Panel00/CardsCollectionMenu/Cards/CardsList/WoodenWindow/BottomPanelTabs/Tabs/decksTab";
                break;

            default:
                Debug.LogError("Unknown TriggerOrigin: " + triggerOrigin);
                MarkAsError();
                yield break;
        }

        // The callback stores the found element in button for the tap steps below.
        yield return new SearchForStaticButton(buttonName, buttonPath, (foundButton) => button = foundButton).Run();

        HorizontalLayoutGroup hlg = null;
        int siblingIx = -1;

        // For the cards tab, the horizontal layout is disabled and the tab's sibling index is
        // saved before the tap.
        if (triggerOrigin == TriggerOrigin.CardsCollection)
        {
            hlg = button.GetComponentInParent<HorizontalLayoutGroup>();
            hlg.enabled = false;
            siblingIx = button.transform.GetSiblingIndex();
        }

        yield return new PlayerTapOnInteractable(button,
            GUIPointer.CircleAtTarget()).Run();

        if (triggerOrigin == TriggerOrigin.CardsCollection)
        {
            // Puts the tab back at its saved sibling index and re-enables the layout.
            button.transform.SetSiblingIndex(siblingIx);
            hlg.enabled = true;

            // Clears the reference and resets the wrong-input count, so mistakes on one step don't
            // count against the next.
            button = null;
            ResetWrongInputsCount();
        }

        //Tap on “Defence”
        yield return new TutorSays("FTUE_DEFENCE_DECK_TAP_ON_DEFENSE", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.UpperLeft,
                dialogSpikeSlot = DialogSpikeSlot.BotRightCorner
            }
            .Run();

        // The defence tab is tapped through its fixed path, whichever screen started the event.
        yield return new PlayerTapOnStaticButton("DefenceTab 1", "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/Tabs/DefenceTabs/DefenceTab 1",
            GUIPointer.CircleAtTarget())
        .Run();
        ResetWrongInputsCount();

        //Tap on any card
        yield return new TutorSays("FTUE_DEFENCE_DECK_TAP_ON_CARD", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
            }
            .Run();

        // Targets the first card slot of the deck builder list.
        yield return new SearchForStaticButton("_Item 0",
            "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/_Item 0",
            (foundButton) => button = foundButton).Run();

        // Same pattern as the cards tab, but with the grid layout that holds the cards. The index
        // and layout are restored after the tap.
        var glg = button.GetComponentInParent<GridLayoutGroup>();
        glg.enabled = false;
        siblingIx = button.transform.GetSiblingIndex();

        yield return new PlayerTapOnInteractable(button,
            GUIPointer.CircleAtTarget()).Run();

        button.transform.SetSiblingIndex(siblingIx);
        glg.enabled = true;

        button = null;
        ResetWrongInputsCount();

        yield return new TutorSays("FTUE_DEFENCE_DECK_TAP_ON_CHANGE", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
            }
            .Run();

        // The Change button lives inside that same first card, under its Buttons child.
        yield return new SearchForStaticButton("Change",
            "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/_Item 0/Buttons/Change",
            (foundButton) => button = foundButton).Run();

        // Uses the vertical layout above the Change button. Its sibling index is saved and
        // restored around the tap the same way.
        var vlg = button.GetComponentInParent<VerticalLayoutGroup>();
        vlg.enabled = false;
        siblingIx = button.transform.GetSiblingIndex();

        yield return new PlayerTapOnInteractable(button, GUIPointer.CircleAtTarget()).Run();

        button.transform.SetSiblingIndex(siblingIx);
        vlg.enabled = true;

        button = null;
        ResetWrongInputsCount();
        yield return new TutorSays("FTUE_DEFENCE_DECK_SELECT_CARD", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Info,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.TopLeft,
                dialogSpikeSlot = DialogSpikeSlot.Bot
            }
            .Run();
        
        // The player must pick this named card from the album before the tutorial moves on.
        yield return new PlayerTapOnCardInAlbum("UndeadArcher", GUIPointer.CircleAtTarget()).Run();

        ResetWrongInputsCount();
        // Unlike the earlier dialogs, this summary waits for a click before going on.
        yield return new TutorSays("FTUE_DEFENCE_DECK_SUMMARY", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = true,
                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
            }
            .Run();

        ResetWrongInputsCount();
        // Wrong-input checking stops once the interactive steps are over, before the tutor leaves
        // and the blend is removed.
        StopCheckForWrongInputsCoroutine();

        yield return new TutorDisappear().Run();
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

        // The milestone is recorded before the half-second pause and the reward popup.
        AchieveMilestone();
        yield return new FixedTimeWait(0.5f).Run();

        yield return ShowRewardPopup(true);
    }
}
