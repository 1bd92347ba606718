/*
 * Waits for the main menu, blocks input with the tutorial blend, then waits for the level-up
 * window and guides a tap on its OK button before reporting completion.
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
    public class TSLevelUp : Task
    {
        public TSLevelUp()
        { }
        
        public IEnumerator Run(Action onTaskDone = null)
        {
            // One wait object is created and reused for every poll of the loop below.
            WaitForSeconds wait = new WaitForSeconds(0.01f);
            yield return new WaitForMainMenuLoad().Run();
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FirstLevelUp, TutorialStepType.TapOnLevelUpOkButton);
        
            // Real time since startup is used for the 5-second limit. After 5 seconds, each
            // 0.01-second pass calls Show again and logs an error until the window reports
            // visible.
            float startTime = Time.realtimeSinceStartup;
            while (!Singleton<GUIBuild>.instance.levelUpWindow.IsVisible)
            {
                if (startTime + 5f < Time.realtimeSinceStartup)
                {
                    Singleton<GUIBuild>.instance.levelUpWindow.Show();
                    Debug.LogError("Waiting for levelUpWindow took more than 5 seconds. Force showing levelUpWindow.");
                }

                yield return wait;
            }

            yield return new PlayerTapOnStaticButton(
                "OkButton",
                    "GUIBuild/FrontCanvas/LevelUpWindow/Panel/OkButton",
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
