/*
 * Plays a test sequence of two tutor lines, each of which waits for a click, and records the
 * milestone between them. The screen stays blended during both dialogs. Afterwards the wrong-input
 * check stops, the tutor leaves, the blend is cleared and the reward popup opens.
 */
using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;

public class FTUEEventWindowTest : FTUEEvent
{
    public FTUEEventWindowTest()
        : base(FTUEEventType.WindowTest)
    {}

    protected override IEnumerator Run()
    {
        yield return base.Run();

        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true).Run();

        // requestClickToProcess is true here, so each line waits for a click before Run goes on,
        // unlike the other events, which set it false.
        TutorSays sayTest = new TutorSays("Lorem ipsum dolor sit amet, consectetur adipiscing elit.", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = true,
            animationState = Tutor3DAnimation.Info,
            dialogPosTag = TutorDialogPredefinedPos.UpperRight,
            dialogSpikeSlot = DialogSpikeSlot.BotLeftCorner,
        };

        yield return sayTest.Run();

        ResetWrongInputsCount();

        AchieveMilestone();

        sayTest = new TutorSays("FTUE milestone achieved.", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
        {
            requestClickToProcess = true,
            animationState = Tutor3DAnimation.Info,
            dialogPosTag = TutorDialogPredefinedPos.UpperRight,
            dialogSpikeSlot = DialogSpikeSlot.BotLeftCorner,
        };

        yield return sayTest.Run();

        ResetWrongInputsCount();

        StopCheckForWrongInputsCoroutine();

        yield return new TutorDisappear().Run();

        yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run();

        yield return ShowRewardPopup(true);
    }
}
