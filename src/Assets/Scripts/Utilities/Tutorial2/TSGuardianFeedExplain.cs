/*
 * Shows one tutor message after the main menu loads. During the message, raycasts are blocked, the
 * dragon 3D GUI root is focused and the last dragon view's entity is spotlighted. After the dialog
 * and the tutor exit, it clears the spotlight, GUI focus, world focus and blend, then invokes the
 * completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    [Serializable]
    public class TSGuardianFeedExplain : Task {
        TutorialDecorator decorator;
        #region Task

        public IEnumerator Run(Action onTaskDone = null) {
            yield return new WaitForMainMenuLoad().Run();

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianFeedExplain, TutorialStepType.MsgGuardianIsHappy);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(GUIBuildDragon3D.instance.root);
            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(DragonView.lastDragonView.Entity);
            
            var tutorSays = new TutorSays("TUTORIAL_V3_GUARDIAN_HAPPY", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };
            // Requires a click once the text has finished before the tutor exit starts.
            yield return tutorSays.Run();
            
            yield return new TutorDisappear().Run();

            // Teardown happens only after TutorDisappear completes, so the highlighted dragon
            // stays in view while the tutor leaves.
            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff(false);
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false);
            onTaskDone?.Invoke();
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
