/*
 * Tutorial step coroutine that guides the player to the achievements button. It waits for the main
 * menu, reports the step to analytics, shows the top buttons that hold the button tapped next, and
 * blends the screen before waiting for the tap. Afterwards it removes the blend, closes the chests
 * view and calls onTaskDone if given.
 */
using System;
using System.Collections;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSAchievements : Task
    {
        private UserChestSlot[] allChestSlots;
        private Coroutine checkForAnyPopup;
#pragma warning restore 0649

        public TSAchievements()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            //Make sure the action is available
            yield return new WaitForMainMenuLoad().Run();

            WaitForSeconds wait = new WaitForSeconds(0.01f);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.Achievements,
                TutorialStepType.TapOnAchievementsButton);

            Singleton<GUIBuild>.instance.MainMenu.IsTopButtonsVisible = true;

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, false);
            // Waits 0.01 s, at least one frame, between turning on the blend and starting the tap
            // step.
            yield return wait;

            yield return new PlayerTapOnStaticButton("AchievementsButton",
	                "GUIBuild/BackCanvas/MainMenus/MainMenu/TopButtons/RightPanelButtons/AchievementsButton",
                    GUIPointer.CircleAtTarget(null))
                .Run();

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, false, false);
            Singleton<GUIBuild>.instance.MainMenu.OnCloseChestsButtonClick();
            if (onTaskDone != null) onTaskDone();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

    }
}
