/*
 * Explains the last level change. After the main menu loads, it opens the base info window on that
 * change, blends the screen and focuses the GUI on the window's content panel. The tutor then
 * gives a click-to-continue message. Once the tutor leaves, the window is hidden and GUI focus is
 * released before completion is reported.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSLevelUpExplain : Task
    {
        public TSLevelUpExplain()
        {}

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSeconds wait = new WaitForSeconds(0.01f);
            yield return new WaitForMainMenuLoad().Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.LevelUpExplain,
                TutorialStepType.MsgLevelUpInfo);

            Singleton<GUIBuild>.instance.baseInfoWindow.ShowLastLevelChange();
            PersistentSingleton < TutorialDecorator >.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(Singleton<GUIBuild>.instance.baseInfoWindow.contentPanel);
            // The initializer runs after the constructor, so its MiddleRight dialog position and
            // Info animation take the place of any values set from the constructor arguments.
            yield return new TutorSays("TUTORIAL_V3_LEVEL_UP", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = true,
                waitForEndOfText = true, isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Info, 
                tutorPositionSet = TutorPositionSet.BottomLeft, dialogPosTag = TutorDialogPredefinedPos.MiddleRight, 
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner
            }.Run();

            yield return new TutorDisappear().Run();
            // The window is hidden and focus released only after the tutor has gone, so the panel
            // stays highlighted while the message is read.
            Singleton<GUIBuild>.instance.baseInfoWindow.Hide();
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
            if (onTaskDone != null)
            {
                onTaskDone();
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
