/*
 * Navigates from the main menu into a campaign mission, with the tutorial blend over the screen
 * throughout. It taps the War button and the campaign button, selects the mission button for the
 * configured mission, and taps Attack. The mission type picks which stage and step values
 * analytics reports, and only Campaign02 and Campaign03 turn analytics on. The second and third
 * battle steps run this as a nested coroutine before they wait for gameplay.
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
    public class TSSetupCampaignBattle : Task
    {
        /// <summary>
        /// Public so ToJson includes it. It chooses the analytics values and the mission button
        /// index.
        /// </summary>
        public MissionType missionType;
        public TSSetupCampaignBattle(MissionType missionType)
        {
            this.missionType = missionType;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            yield return new WaitForMainMenuLoad().Run();

            bool sendAnalytics = false;
            TutorialStageType currentStageType = TutorialStageType.Start;
            TutorialStepType tapOnWarStep = TutorialStepType.Start;
            TutorialStepType tapOnCampaignStep = TutorialStepType.Start;
            TutorialStepType tapOnAttackStep = TutorialStepType.Start;

            // None, PVP and Campaign01 only log and continue with analytics off, so the taps still
            // run. Any value not listed logs and ends the coroutine at once, without calling
            // onTaskDone.
            switch (missionType)
            {
                case MissionType.None:
                    TutorialManager.LogError("missionType is None!");
                    break;
                case MissionType.Campaign02:
                    currentStageType = TutorialStageType.SetupSecondBattle;
                    tapOnWarStep = TutorialStepType.TapOnWarButtonSecondBattle;
                    tapOnCampaignStep = TutorialStepType.TapOnCampaignButtonSecondBattle;
                    tapOnAttackStep = TutorialStepType.TapOnAttackButtonSecondBattle;
                    sendAnalytics = true;
                    break;
                case MissionType.Campaign03:
                    currentStageType = TutorialStageType.SetupThirdBattle;
                    tapOnWarStep = TutorialStepType.TapOnWarButtonThirdBattle;
                    tapOnCampaignStep = TutorialStepType.TapOnCampaignButtonThirdBattle;
                    tapOnAttackStep = TutorialStepType.TapOnAttackButtonThirdBattle;
                    sendAnalytics = true;
                    break;
                case MissionType.PVP:
                case MissionType.Campaign01:
                    TutorialManager.LogError("Unsupported missionType: " + missionType);
                    break;
                default:
                    TutorialManager.LogError("Unknown missionType: " + missionType);
                    yield break;
            }

            // This second error follows each logged case above that continues, since all of them
            // leave sendAnalytics false.
            if (!sendAnalytics)
            {
                TutorialManager.LogError(string.Format(
                    "Can't send analytics in TSSetupCampaignBattle with missionType: {0}. Current TutorialStage: {1}",
                    missionType, User.LocalUser.TutorialStage));
            }

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);
            if (sendAnalytics)
            {
                AnalyticsManager.SendTutorialProgressChange(
                    currentStageType,
                    tapOnWarStep);
            }

            yield return new PlayerTapOnStaticButton("War",
                "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/War",
                GUIPointer.CircleAtTarget()).Run();

            if (sendAnalytics)
            {
                AnalyticsManager.SendTutorialProgressChange(
                    currentStageType,
                    tapOnCampaignStep);
            }

            yield return new PlayerTapOnStaticButton("CampaignButton",
                "GUIBuild/BackCanvas/MainMenus/BattleMenu/CampaignInfo/CampaignMap/CampaignButton",
                GUIPointer.CircleAtTarget()).Run();

            // The campaign screen must be visible before its mission list is indexed; the check
            // runs at the end of each frame.
            while (!Singleton<GUIBuild>.instance.Campaign.IsVisible)
            {
                yield return wait;
            }
            // CampaignTypeToID turns the mission type into a list index, and that button is
            // selected in code rather than tapped by the player.
            Singleton<GUIBuild>.instance.Campaign.MissionButtonsList[MissionTypeHelper.CampaignTypeToID(missionType)].Select();

            if (sendAnalytics)
            {
                AnalyticsManager.SendTutorialProgressChange(
                    currentStageType,
                    tapOnAttackStep);
            }
            yield return new PlayerTapOnStaticButton("AttackButton",
                "GUIBuild/CampaignMenuFrontCanvas/Panel00 (2)/CampaignMenuFront/MissionWindow/AttackButton",
                GUIPointer.CircleAtTarget()).Run();

            // The first two blend flags are switched off here, while the last stays true.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, false, true);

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
