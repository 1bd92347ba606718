/*
 * Repeats the third campaign battle until the player wins. Each pass runs the Campaign03 setup
 * unless the previous stage was that setup, then waits for the decorator, the Gameplay scene and
 * the battle start. It subscribes to the game-finished event and polls each frame for the result.
 * A win stops the loop and sends the end-of-battle analytics.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSThirdBattle : Task
    {
        TutorialDecorator decorator;
        bool? havePlayerWon;
        bool forceBattle = true;

        public TSThirdBattle()
        {}

        public IEnumerator Run(Action onTaskDone = null)
        {
            while (forceBattle)
            {
                TutorialStage prevStage = PersistentSingleton<TutorialManager>.instance.PreviousTutorialStage;
                if (prevStage == null || prevStage.stageType != TutorialStageType.SetupThirdBattle)
                {
                    // PreviousTutorialStage is overwritten with the current stage after every
                    // battle, so on a retry the setup is skipped only when the current stage's
                    // type is SetupThirdBattle.
                    yield return new TSSetupCampaignBattle(MissionType.Campaign03).Run();
                }

                while (!TutorialDecorator.IsReady)
                {
                    yield return null;
                }
                decorator = PersistentSingleton<TutorialDecorator>.instance;

                yield return new WaitForSceneLoad(SceneName.Gameplay).Run();
                yield return new WaitTillStartCampaignBattle(true).Run();

                AnalyticsManager.SendTutorialProgressChange(
                    TutorialStageType.ThirdBattle,
                    TutorialStepType.ThirdBattleStart);

                // Subscribed on every pass, because the handler detaches itself after one call.
                GameplayManager.instance.onFinishGame += OnFinishGame;

                while (!havePlayerWon.HasValue)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (havePlayerWon.Value)
                {
                    forceBattle = false;
                }
                // Reset so the poll on the next pass waits for that battle's own result.
                havePlayerWon = null;
                PersistentSingleton<TutorialManager>.instance.PreviousTutorialStage = PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage;
            }

            yield return new SendStepInfoToAnalytics(
                TutorialStageType.ThirdBattle,
                TutorialStepType.ThirdBattleEnd).Run();

            if (onTaskDone != null)
            {
                onTaskDone();
            }
        }

        private void OnFinishGame(float destructionProgress)
        {
            GameplayManager.instance.onFinishGame -= OnFinishGame;
            // The threshold is inclusive. A progress of exactly 0.5 stores true and stops the
            // retries, while 0.45 stores false and the battle is played again.
            havePlayerWon = destructionProgress >= 0.5f;
        }


        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
