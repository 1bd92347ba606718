/*
 * Guides the player into a first PVP battle. After the main menu loads and no popup is queued or
 * showing, it sets the blend and has the player tap War. It then shows the crowns message while
 * the multiplayer button is tapped, and a click-to-continue message about the opponent before the
 * Attack tap. Finally it clears the blend. An analytics step is sent before each tap and message.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSSetupPVPBattle : Task
    {
        public TSSetupPVPBattle()
        {}

        public IEnumerator Run(Action onTaskDone = null)
        {
            yield return new WaitForMainMenuLoad().Run();

            // Both checks are needed, because the queue can be empty while a popup is still held
            // as the first in queue; the step waits each frame until neither holds.
            while (!PersistentSingleton<PopupManager>.instance.IsQueueEmpty ||
                PersistentSingleton<PopupManager>.instance.FirstInQueue != null)
            {
                yield return null;
            }

            // SetBlend is awaited here, whereas the campaign setup calls Blend directly without
            // yielding.
            yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.SetupPVPBattle,
                TutorialStepType.TapOnWarButtonPVPBattle);

            yield return new PlayerTapOnStaticButton("War",
                "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/War",
                GUIPointer.CircleAtTarget()).Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.SetupPVPBattle,
                TutorialStepType.TapOnPVPButtonPVPBattle);
            // The click and end-of-text waits are off, so this message goes with the multiplayer
            // button tap. The tutor is removed only after the second message.
            yield return new TutorSays("TUTORIAL_V3_CROWNS_INFO", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false, waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomLeft, dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner
            }.Run();

            yield return new PlayerTapOnStaticButton("MultiplayerButton",
                "GUIBuild/BackCanvas/MainMenus/BattleMenu/MultiplayerInfo/MultiplayerGlobe/MultiplayerButton",
                GUIPointer.CircleAtTarget()).Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.SetupPVPBattle,
                TutorialStepType.MsgOpponentChests);

            yield return new TutorSays("TUTORIAL_V3_PVP_PLAYER_INFO", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = true, waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomRight, dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
            }.Run();

            yield return new TutorDisappear().Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.SetupPVPBattle,
                TutorialStepType.TapOnAttackButtonPVPBattle);
            yield return new PlayerTapOnStaticButton("AttackButton",
                "GUIBuild/CampaignMenuFrontCanvas/Panel00 (2)/ChoosePlayerMenuFront/AttackButton",
                GUIPointer.CircleAtTarget()).Run();

            // All three blend flags are off here, unlike the campaign setup, which leaves its last
            // flag on after Attack.
            yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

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
