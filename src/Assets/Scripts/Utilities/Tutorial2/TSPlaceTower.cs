/*
 * Guides the player through placing one tower. After the main menu loads and the popup queue is
 * clear, the tutor prompts a tap on the Storage button. The player then places the given building
 * at the target field coordinates and taps the confirm button. Afterwards world focus and the
 * world spotlight are switched off and the blend is changed. Analytics is sent before the Storage
 * tap and before the confirm tap.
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
    public class TSPlaceTower : Task
    {
        /// <summary>
        /// The constructor sets these public fields, and ToJson includes them when it serializes
        /// the task.
        /// </summary>
        public GUIPointer guiPointer;
        public Vector2 targetFieldCoordinates;
        public string towerBaseCodeName;
        public TSPlaceTower(string towerBaseCodeName, Vector2 targetFieldCoordinates, GUIPointer guiPointer = null)
        {
            this.towerBaseCodeName = towerBaseCodeName;
            this.targetFieldCoordinates = targetFieldCoordinates;
            this.guiPointer = guiPointer;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            yield return new WaitForMainMenuLoad().Run();

            while (!PersistentSingleton<PopupManager>.instance.IsQueueEmpty ||
                   PersistentSingleton<PopupManager>.instance.FirstInQueue != null)
            {
                yield return null;
            }

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.PlaceTower,
                TutorialStepType.TapOnStorageButton);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);
            // The click and end-of-text waits are off here, and the tutor is removed only after
            // the Storage tap, so this message accompanies that tap.
            yield return new TutorSays("TUTORIAL_V3_PLACE_ARCHER_TOWER", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false, waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomLeft, dialogPosTag = TutorDialogPredefinedPos.UpperRight,
                dialogSpikeSlot = DialogSpikeSlot.BotLeftCorner
            }.Run();

            yield return new PlayerTapOnStaticButton("Storage",
                "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/Storage",
                GUIPointer.CircleAtTarget()).Run();

            yield return new TutorDisappear().Run();

            yield return new PlayerPlaceBuilding(towerBaseCodeName, targetFieldCoordinates,
                    GUIPointer.CircleAtTarget()).Run(); 


            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.PlaceTower,
                TutorialStepType.TapOnPlacementAcceptButton);

            yield return new PlayerTapOnStaticButton(
                "ConfirmButton", "GUIBuild/FrontCanvas/BuildViewButtons_FollowingButtons/ConfirmButton",
                    GUIPointer.CircleAtTarget(null, Vector2.one * 2f)).Run();



            // Focus and spotlight are cleared before the blend call, which passes false as its
            // first flag where the opening call passed true.
            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();

            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff(false);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, true, true);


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
