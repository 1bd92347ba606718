/*
 * Leads the player out of the DeckBuilder window. The tutor invites them to try the new deck, the
 * player must tap the exit button found by its hierarchy path, and the tutor hides before
 * onTaskDone runs.
 */
using Newtonsoft.Json;
using System.Collections;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [System.Serializable]
    public class TSExitDecksWindow : Task
    {
        public TSExitDecksWindow()
        {
        }

        public IEnumerator Run(System.Action onTaskDone = null)
        {
            var wait = new WaitForSeconds(0.01f);
            // Both the click wait and the end-of-text wait are off here. The dialog is hidden only
            // after the exit tap, by TutorDisappear.
            var tutorSays = new TutorSays("TUTORIAL_V3_TRY_OUT_NEW_DECK", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,

                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };

            yield return tutorSays.Run();

            // player exits DeckBuilder window
            yield return new PlayerTapOnStaticButton("ExitButton", "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/ExitButton", GUIPointer.CircleAtTarget()).Run();
            yield return new TutorDisappear().Run();

            if (onTaskDone != null)
                onTaskDone();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
