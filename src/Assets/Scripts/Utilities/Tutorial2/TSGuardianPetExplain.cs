/*
 * Shows one click-to-continue tutor message once the main menu has loaded. During the message,
 * raycasts are blocked, the dragon 3D GUI root is focused and the local player's boss is
 * spotlighted. After the tutor exits, it removes the focus, spotlight and blend, then invokes the
 * completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    [Serializable]
    public class TSGuardianPetExplain : Task {
        
        #region Task

        public IEnumerator Run(Action onTaskDone = null) {
            var wait = new WaitForEndOfFrame();

            yield return new WaitForMainMenuLoad().Run(); 

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianPetExplain, TutorialStepType.MsgKeepTapping);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            var playerDefender = Player.LocalPlayer as PlayerDefender;
            // Failures in focus or spotlight are logged and skipped so the message still plays;
            // for example, a local player that is not a PlayerDefender makes the as-cast null and
            // the Boss access throw here.
            try {
                PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(GUIBuildDragon3D.instance.root);
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(playerDefender.Boss);
            } catch (Exception ex) {
                Debug.LogError(ex);
            }
            var tutorSays = new TutorSays("TUTORIAL_V3_EGG_COME_LATER", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Info,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };
            yield return tutorSays.Run();
            
            // Teardown waits for the tutor exit to finish, so the spotlight stays on the boss
            // until then.
            yield return new TutorDisappear().Run();
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff(false);
            // Lifting the blend last releases the raycast block that was set before the dialog.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false);

            onTaskDone?.Invoke();
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
