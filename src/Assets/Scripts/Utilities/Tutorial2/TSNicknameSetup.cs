/*
 * Asks the player for a nickname. After the main menu loads, it blends the screen, shows a
 * click-to-continue tutor question and removes the tutor. It then keeps reopening the
 * choose-your-name popup until the local user has a name set. Analytics is sent before the
 * question and again before the popup loop.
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
    public class TSNicknameSetup : Task
    {
        public TSNicknameSetup()
        { }
        
        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            yield return new WaitForMainMenuLoad().Run();
            
            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.NicknameSetup,
                TutorialStepType.MsgAskForNickname);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);
            // The initializer runs after the constructor, so the Congratulations animation and
            // MiddleRight dialog position replace any values set from the constructor arguments.
            yield return new TutorSays("TUTORIAL_V3_NAME_QUESTION", Tutor3DAnimation.Idle,
                TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = true,
                waitForEndOfText = true, isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Congratulations, 
                tutorPositionSet = TutorPositionSet.BottomLeft, dialogPosTag = TutorDialogPredefinedPos.MiddleRight, 
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner
            }.Run();

            yield return new TutorDisappear().Run();
            

            AnalyticsManager.SendTutorialProgressChange(
                TutorialStageType.NicknameSetup,
                TutorialStepType.NicknameSetup);

            // If the popup closes while no name is set, the outer loop shows it again. The extra
            // end-of-frame wait separates the popup closing from the next IsUserNameSet check.
            while (!User.LocalUser.IsUserNameSet)
            {
                PersistentSingleton<GUICommon>.instance.chooseYourNamePopup.Show();
                while (PersistentSingleton<GUICommon>.instance.chooseYourNamePopup.IsVisible)
                {
                    yield return wait;
                }
                yield return wait;
            }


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
