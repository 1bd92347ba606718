/*
 * Waits for a card evolution to end, then explains the result. A raycast-blocking blend stays on
 * while the evolve window reports that it is evolving, polled every 0.01 seconds. After that the
 * tutor congratulates the player and disappears before onTaskDone runs.
 */
using Newtonsoft.Json;
using System.Collections;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// Wait for evolving to finish, then explain that card is now evolved
    /// </summary>
    [System.Serializable]
    public class TSEvolveCardExplain : Task
    {
        public TSEvolveCardExplain()
        {
        }

        public IEnumerator Run(System.Action onTaskDone = null)
        {
            var wait = new WaitForSeconds(0.01f);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlock);
            // wait for all to stop later
            while (Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.IsEvolving)
                yield return wait;

            // end at showing you card
            var tutorSays = new TutorSays("TUTORIAL_V3_AFTER_EVOLVE_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
            {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,

                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };

            // The click and end-of-text waits are on here, so this step moves on only after the
            // text has fully shown and the player clicks.
            yield return tutorSays.Run();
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
