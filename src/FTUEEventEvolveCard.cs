/*
 * Decides when to start the evolve-card tutorial event and then guides the player through evolving
 * the card that the first level-up reward gave. The static TryTrigger method checks the event
 * manager, the user's progress, the visible screen and card ownership. It records in static fields
 * both the card's base code name and whether the player is in the cards album or in the attack or
 * defence deck builder. Run reads those static fields to choose a case coroutine, so a successful
 * TryTrigger must come before Run. After the case, Run guides the tap on the Evolve button, waits
 * for the evolve purchase window to close and shows the reward popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

using Core.Enums;
using Newtonsoft.Json.Utilities;
using Assets.Scripts.Utilities.Tutorial2;
using Core.InitData;

/// <summary>
/// User has yet to evolve a card and owns an evolvable copy of the card rewarded by the first level-up event.
/// </summary>
public class FTUEEventEvolveCard : FTUEEvent
{
    /// <summary>
    /// Screen on which the trigger conditions were met. None is the default value, and Run treats
    /// it as an error.
    /// </summary>
    private enum TriggerOrigin
    {
        None,
        CardsCollection,
        AttackDeck,
        DefenceDeck
    }

    /// <summary>
    /// Localisation key shared by the opening dialog of both cases.
    /// </summary>
    private const string tapOnCardLocKey = "FTUE_EVOLVE_CARD_TAP_ON_CARD";

    /// <summary>
    /// Static, so the value written by the static TryTrigger can be read by the instance Run; it
    /// keeps the origin of the last successful trigger.
    /// </summary>
    private static TriggerOrigin triggerOrigin;
    /// <summary>
    /// Base code name of the card the first level-up chest rewards. It is reassigned on every
    /// TryTrigger call that passes the early returns, and AttackAndDefenceDeckCase reads it to find
    /// the card's deck slot.
    /// </summary>
    private static string crucialFTUERewardedCardBaseCodeName;

    /// <summary>
    /// Deck slot indices for which tutorSide becomes +1, placing the tutor bottom-right with the
    /// dialog top-left.
    /// </summary>
    private readonly int[] leftSideCardsIxs = new[] {
        0, // first
        4  // fifth
    };
    /// <summary>
    /// Deck slot indices for which tutorSide becomes -1, placing the tutor bottom-left with the
    /// dialog top-right.
    /// </summary>
    private readonly int[] rightSideCardsIxs = new[] {
        1, // second
        2, // third
        3, // fourth
        5, // sixth
        6, // seventh
        7  // eighth
    };
    /// <summary>
    /// Handle of the case coroutine, which is started on FTUEEventsManager so that ResetToDefault
    /// can stop it.
    /// </summary>
    private Coroutine caseCoroutine;

    public FTUEEventEvolveCard() : base(FTUEEventType.EvolveCard)
    {
    }

    /// <summary>
    /// Meant to be polled. It returns without effect whenever a check fails, marks the event as
    /// skipped if the user has already evolved a card, and otherwise asks the manager to trigger
    /// the event and records the origin.
    /// </summary>
    public static void TryTrigger()
    {
        if (PersistentSingleton<FTUEEventsManager>.instance == null ||
            !PersistentSingleton<FTUEEventsManager>.instance.IsInit)
        {
            return;
        }

        if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.EvolveCard))
        {
            return;
        }

        // This check runs before any screen check, so a user with at least one evolve skips the
        // event from any screen.
        if (User.LocalUser.EvolveCardCount > 0)
        {
            PersistentSingleton<FTUEEventsManager>.instance.MarkAsSkipped(FTUEEventType.EvolveCard);
            return;
        }

        // The tutorial counts as finished either by its flag or by having reached the
        // CollectLegendary stage, compared as integer enum values.
        var tutorialFinished = User.LocalUser.TutorialFinished ||
                               (int)User.LocalUser.TutorialStage >= (int)Core.Enums.TutorialStage.CollectLegendary;
        var isGUIBuildReady = Singleton<GUIBuild>.instance != null;
        var isLoadingScreenHidden = LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible;
        var isPopupQueueEmpty = PersistentSingleton<PopupManager>.instance.IsQueueEmpty &&
                                PersistentSingleton<PopupManager>.instance.FirstInQueue == null;

        // The album counts as visible only with no album-mode parameters: the 'as' cast yields
        // null for no parameters or for another type, or the parameters report IsNull.
        var cardsCollectionWindownMode =
            isGUIBuildReady
                ? Singleton<GUIBuild>.instance.Cards.windowModeParameters as GUIBuildCardsCollectionMenu.AlbumWindowModeParameters
                : null;
        var isAlbumMenuVisible = isGUIBuildReady &&
                                 Singleton<GUIBuild>.instance.Cards.IsVisible &&
                                 (cardsCollectionWindownMode == null || cardsCollectionWindownMode.IsNull());
        var isAttackDeckSelected = isGUIBuildReady &&
                                   Singleton<GUIBuild>.instance.DeckBuilder.IsVisible &&
                                   GUIBuildDeckBuilderMenu.selectedDeckType ==
                                   GUIBuildDeckBuilderMenu.DeckType.Attack;
        var isDefenceDeckSelected = isGUIBuildReady &&
                                    Singleton<GUIBuild>.instance.DeckBuilder.IsVisible &&
                                    GUIBuildDeckBuilderMenu.selectedDeckType ==
                                    GUIBuildDeckBuilderMenu.DeckType.Defence;
        var correctContext = isAlbumMenuVisible || isAttackDeckSelected || isDefenceDeckSelected;
        var levelupFTUEEventDone =
            PersistentSingleton<FTUEEventsManager>.instance.GetDoneStatus(FTUEEventType.FirstLevelUp);
        var levelupFtue = PersistentSingleton<InitDataManager>.instance.FTUEs
            .FirstOrDefault(ftue => ftue.eventType == FTUEEventType.FirstLevelUp);
        var chestReward =
            PersistentSingleton<InitDataManager>.instance.ChestsDict[levelupFtue.chestReward];
        // The first entry of the chest's card weights is taken as the rewarded card, reduced to
        // its base code name.
        crucialFTUERewardedCardBaseCodeName = Card.CardToBaseCodeName(chestReward.cardWeights[0].cardCodeName);
        // The card must be owned, found in LinkedCards by its base code name, and must report
        // CanUpgrade.
        var hasLevelUpCrucialCard =
            PersistentSingleton<BackendServices>.instance != null &&
            PersistentSingleton<InitDataManager>.instance != null &&
            PersistentSingleton<BackendServices>.instance.LinkedCards.ContainsKey(crucialFTUERewardedCardBaseCodeName) &&
            PersistentSingleton<BackendServices>.instance.LinkedCards[crucialFTUERewardedCardBaseCodeName]
                .CanUpgrade();

        var usedAlbumMenu = isAlbumMenuVisible;
        var usedAlbumMenuCondition = isAlbumMenuVisible &&
                         true;
        var usedDeckBuilderMenu = (isAttackDeckSelected || isDefenceDeckSelected);
        // In the deck builder, the rewarded card must sit in a filled slot of the deck on screen;
        // the album screen needs no such slot check.
        var usedDeckBuilderMenuCondition = usedDeckBuilderMenu &&
                            Singleton<GUIBuild>.instance.DeckBuilder.cards.FirstOrDefault(c => c.IsFilled && c.LinkedCard.GetGameCard().BaseCodeName == crucialFTUERewardedCardBaseCodeName) != null;
        var usedCorrectContext = usedAlbumMenuCondition || usedDeckBuilderMenuCondition;
        if (tutorialFinished &&
            isGUIBuildReady &&
            isLoadingScreenHidden &&
            isPopupQueueEmpty &&
            correctContext &&
            levelupFTUEEventDone &&
            hasLevelUpCrucialCard &&
            usedCorrectContext)
        {
            PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.EvolveCard);
            // The album takes precedence. With the album hidden and the attack deck shown the
            // origin is AttackDeck, and otherwise it is DefenceDeck. None cannot result here,
            // because usedCorrectContext needs either the album or a deck.
            triggerOrigin = usedAlbumMenu
                ? TriggerOrigin.CardsCollection
                : (usedDeckBuilderMenu
                    ? (isAttackDeckSelected ? TriggerOrigin.AttackDeck : TriggerOrigin.DefenceDeck)
                    : TriggerOrigin.None);
        }
    }

    /// <summary>
    /// Flow: base run, then the blend on, then the case chosen by triggerOrigin, then the Evolve
    /// tap, milestone, fade-out, waiting for the purchase window, and the reward.
    /// </summary>
    protected override IEnumerator Run()
    {
        yield return base.Run();

        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run(null);
        switch (triggerOrigin)
        {
            case TriggerOrigin.None:
                Debug.LogError("TriggerOrigin is None for FTUEEventEvolveCard!");
                MarkAsError();
                yield break;
            case TriggerOrigin.CardsCollection:
                // Yielding the Coroutine handle suspends Run until the case coroutine completes.
                yield return caseCoroutine = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CardsCollectionCase());
                break;
            case TriggerOrigin.AttackDeck:
            case TriggerOrigin.DefenceDeck:
                yield return caseCoroutine = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(AttackAndDefenceDeckCase());
                break;
            default:
                Debug.LogError("Unknown TriggerOrigin for FTUEEventEvolveCard! " + triggerOrigin);
                MarkAsError();
                yield break;
        }

        // Both cases end with the evolve compare window open; its Evolve button is found by this
        // hierarchy path.
        yield return new PlayerTapOnStaticButton(
            "EvolveButton",
            "GUIBuild/FrontCanvas/CardPreviewAndUpgrade/CardInfoEvolveCompare/Stats/Buttons/EvolveButton",
            GUIPointer.CircleAtTarget()
        ).Run(null);
        // The milestone is recorded right after the Evolve tap, before the blend is removed and
        // the reward is shown.
        ResetWrongInputsCount();
        AchieveMilestone();
        StopCheckForWrongInputsCoroutine();

        yield return new TutorDisappear().Run(null);
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true, true).Run(null);
        // A four-second wait between the two SetBlend calls before the blend is fully turned off.
        yield return new FixedTimeWait(4f).Run(null);
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run(null);
        
        // Polls once per frame until the evolve purchase window is no longer visible, so the
        // reward popup follows it rather than overlapping it.
        while(Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.IsVisible)
        {
            yield return null;
        }
        
        yield return ShowRewardPopup();
    }

    /// <summary>
    /// Album route: dialog, then a tap on the card in the album, then a search for its LevelUp
    /// button, which is brought into a fixed position and tapped.
    /// </summary>
    private IEnumerator CardsCollectionCase()
    {
        var randomElfArcherTutorSaysDialog = new TutorSays(
            tapOnCardLocKey,
            idle: Tutor3DAnimation.Idle,
            tutorPositionSet: TutorPositionSet.BottomLeft,
            dialogPosTag: TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = false,
            waitForEndOfText = false,
            isTutorialArrowVisible = false,
            animationState = Tutor3DAnimation.Info,
            tutorPositionSet = TutorPositionSet.BottomRight,
            dialogPosTag = TutorDialogPredefinedPos.TopLeft,
            dialogSpikeSlot = DialogSpikeSlot.Bot
        };
        // The initializer assigns tutorPositionSet and dialogPosTag after the constructor, so
        // BottomRight and TopLeft replace the constructor arguments.
        yield return randomElfArcherTutorSaysDialog.Run(null);

        // Player taps on ElfArcher card
        yield return new PlayerTapOnCardInAlbum(
            "ElfArcher",
            GUIPointer.CircleAtTarget()
        ).Run(null);
        ResetWrongInputsCount();
        yield return new TutorDisappear().Run(null);

        // Player taps on 'Evolve' button
        UIPro.InteractableElement evolveButton = null;
        yield return new SearchForStaticButton(
            "LevelUp",
            "GUIBuild/CampaignMenuMiddleOfMiddleAndFront/Panel00 (1)/CardsCollectionMenu/Cards/CardsList/ElementsParent/DoubleCardTemplate/CollectionCard/Buttons/LevelUp",
            foundButton =>
            {
                evolveButton = foundButton;
            }).Run(null);
        // Walks up from the button to the Buttons panel, then the CollectionCard, then the
        // double-card parent that holds the vertical layout group.
        var buttonsPanel = evolveButton.transform.parent;
        var collectionCard = buttonsPanel.parent;
        var doubleCardParent = collectionCard.parent;
        var doubleCardLG = doubleCardParent.GetComponent<VerticalLayoutGroup>();
        // The card is moved to first sibling, and the parent layout is enabled for one frame to
        // place it and then disabled, so the card stays put while it is pointed at.
        collectionCard.SetAsFirstSibling();
        doubleCardLG.enabled = true;
        yield return new WaitForEndOfFrame();
        doubleCardLG.enabled = false;
        yield return new WaitForEndOfFrame();
        // The buttons layout is frozen during the tap. Afterwards the button is moved to last
        // sibling and the layout is re-enabled.
        var buttonsPanelLG = buttonsPanel.GetComponent<VerticalLayoutGroup>();
        buttonsPanelLG.enabled = false;

        yield return new PlayerTapOnInteractable(
            evolveButton,
            GUIPointer.CircleAtTarget()).Run(null);
        ResetWrongInputsCount();
        evolveButton.transform.SetAsLastSibling();
        buttonsPanelLG.enabled = true;
    }

    /// <summary>
    /// Deck route: find the rewarded card's slot, pick the tutor side, then tap the slot item and
    /// then its LevelUp button.
    /// </summary>
    private IEnumerator AttackAndDefenceDeckCase()
    {
        var deckMenu = Singleton<GUIBuild>.instance.DeckBuilder;
        // For example, slot 4 is in the left table, so tutorSide is +1 and the tutor goes
        // bottom-right. Slot 3 gives -1, so bottom-left. An index in neither table falls back to
        // slot 0 with +1.
        var cardIx = deckMenu.cards.IndexOf(c => c.IsFilled && c.LinkedCard.GetGameCard().BaseCodeName == crucialFTUERewardedCardBaseCodeName);
        var tutorSide = 0;
        if (leftSideCardsIxs.Contains(cardIx))
        {
            tutorSide = +1;
        }
        else if (rightSideCardsIxs.Contains(cardIx))
        {
            tutorSide = -1;
        }
        else
        {
            tutorSide = +1;
            cardIx = 0;
        }

        var randomElfArcherTutorSaysDialog = new TutorSays(
            tapOnCardLocKey,
            idle: Tutor3DAnimation.Idle,
            tutorPositionSet: TutorPositionSet.BottomLeft,
            dialogPosTag: TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = false,
            waitForEndOfText = false,
            isTutorialArrowVisible = false,
            animationState = Tutor3DAnimation.CheckItOut,
            tutorPositionSet = (tutorSide == +1 ? TutorPositionSet.BottomRight : TutorPositionSet.BottomLeft),
            dialogPosTag = (tutorSide == +1 ? TutorDialogPredefinedPos.TopLeft : TutorDialogPredefinedPos.TopRight),
            dialogSpikeSlot = DialogSpikeSlot.Bot
        };
        yield return randomElfArcherTutorSaysDialog.Run(null);

        // Player taps on ElfArcher card
        UIPro.InteractableElement button = null;
        // The slot item name comes from the index, so slot 3 becomes "_Item 3"; the LevelUp search
        // below reuses it in its path.
        var buttonName = "_Item " + cardIx;
        yield return new SearchForStaticButton(
            buttonName,
            "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/" + buttonName
        ,foundButton => { button = foundButton; }
        ).Run(null);

        {
            // The grid layout is turned off and the sibling index saved before the tap; after the
            // tap both are restored, so the slot ends in its original order and layout.
            var siblingIx = -1;
            var glg = button.GetComponentInParent<GridLayoutGroup>();
            glg.enabled = false;
            siblingIx = button.transform.GetSiblingIndex();

            yield return new PlayerTapOnInteractable(
                button,
                GUIPointer.CircleAtTarget()
            ).Run(null);
            
            button.transform.SetSiblingIndex(siblingIx);
            glg.enabled = true;
        }

        // Cleared before the variable is reused for the LevelUp button search.
        button = null;

        ResetWrongInputsCount();

        yield return new TutorDisappear().Run(null);

        // Player taps on 'Evolve' button
        yield return new SearchForStaticButton(
            "LevelUp",
            $"GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/{buttonName}/Buttons/LevelUp",
            foundButton =>
            {
                button = foundButton;
            }
        ).Run(null);

        {
            var siblingIx = -1;
            // The same save-and-restore as for the slot, using the vertical layout group above the
            // LevelUp button.
            var vlg = button.GetComponentInParent<VerticalLayoutGroup>();
            vlg.enabled = false;
            siblingIx = button.transform.GetSiblingIndex();

            yield return new PlayerTapOnInteractable(
                button,
                GUIPointer.CircleAtTarget()
            ).Run(null);
            
            button.transform.SetSiblingIndex(siblingIx);
            vlg.enabled = true;
        }

        button = null;

        ResetWrongInputsCount();
    }

    /// <summary>
    /// After the base reset, stops the case coroutine if one was started, so an interrupted run
    /// does not keep guiding taps.
    /// </summary>
    protected override IEnumerator ResetToDefault()
    {
        yield return base.ResetToDefault();

        if (caseCoroutine != null)
        {
            PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(caseCoroutine);
        }
    }
}
