/*
 * Gives the player a tower card. After the main menu loads, the tutor announces the gift with a
 * click-to-continue message and leaves. The claim popup then shows a fixed card, and the player is
 * guided to tap its claim button. Analytics is sent before the message and before the claim tap.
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
    public class TSReceiveTowerCard : Task
    {
        public TSReceiveTowerCard()
        { }
        
        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSeconds wait = new WaitForSeconds(0.01f);
            yield return new WaitForMainMenuLoad().Run();

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.ReceiveTowerCard,
                TutorialStepType.MsgTakeTowerCard);

            // This Blend call passes three flags, where the other steps pass four.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true);
            yield return new TutorSays("TUTORIAL_V3_ARCHER_TOWER_GIFT", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = true, waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomRight, dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner
            }.Run();

            yield return new TutorDisappear().Run();

            // The card code name is a literal and the class has no fields, so this step shows the
            // same card on every run.
            Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.ShowCard("UndeadTower_cCard");

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.ReceiveTowerCard,
                TutorialStepType.TapOnRewardClaimButton);

            yield return new PlayerTapOnStaticButton("ClaimButton",
                "GUIBuild/FrontCanvas/FTUEChestOpeningClaimChestPopup/Panel/ClaimButton",
                GUIPointer.CircleAtTarget()).Run();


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
