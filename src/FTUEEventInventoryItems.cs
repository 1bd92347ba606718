/*
 * Runs a menu tutorial that leads the player to open the hero's item editor and then add the first
 * listed item. While the screen is blended so that only the targets stay usable, it shows a tutor
 * line and waits for a tap on the Edit Items button, found by its name and hierarchy path. It
 * repeats this for the Add button of the first item entry. The wrong-input count is cleared after
 * each tap. Once both taps are done, the check stops, the tutor leaves, the blend is removed, the
 * milestone is recorded and, one second later, the reward popup opens.
 */
using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using UnityEngine;

public class FTUEEventInventoryItems : FTUEEvent
{
    public FTUEEventInventoryItems()
        : base(FTUEEventType.InventoryItems)
    { }

    protected override IEnumerator Run()
    {
        yield return base.Run();
        
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true).Run();

        TutorSays saySelectInventoryItem = new TutorSays("FTUE_INVENTORY_ITEMS_TAP_ON_EDIT_ITEMS",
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

        yield return saySelectInventoryItem.Run();

        yield return new PlayerTapOnStaticButton("EditItemsButton", "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Hero/EditItemsButton",
            GUIPointer.CircleAtTarget()).Run();

        ResetWrongInputsCount();

        TutorSays sayAddItemTwo = new TutorSays("FTUE_INVENTORY_ITEMS_TAP_ON_ADD",
            Tutor3DAnimation.Idle,
            TutorPositionSet.BottomLeft,
            TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = false,
            waitForEndOfText = false,
            isTutorialArrowVisible = false,
            animationState = Tutor3DAnimation.CheckItOut,
            tutorPositionSet = TutorPositionSet.BottomRight,
            dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
            dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
        };

        yield return sayAddItemTwo.Run();

        // The path points at the entry named _Item 0, so only the Add button of that first item
        // card is accepted.
        yield return new PlayerTapOnStaticButton("AddButton", "GUIBuild/BackCanvas/MainMenus/HeroInventoryItem/CardsScroll/CardsContainer/Cards/_Item 0/AddButton",
            GUIPointer.CircleAtTarget()).Run();

        ResetWrongInputsCount();

        StopCheckForWrongInputsCoroutine();

        yield return new TutorDisappear().Run();

        // Off.
        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run();

        AchieveMilestone();

        yield return new FixedTimeWait(1f).Run();

        yield return ShowRewardPopup(true);
    }
}
