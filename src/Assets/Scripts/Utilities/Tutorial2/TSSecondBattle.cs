/*
 * Runs the second campaign battle until the player wins. Each pass sets up the Campaign02 battle
 * unless the previous stage was that setup, then waits for the decorator, the Gameplay scene and
 * the battle start. It subscribes to the game-finished event and polls until a result arrives. A
 * loss repeats the pass, while a win ends the loop and sends the end-of-battle analytics.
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
    public class TSSecondBattle : Task
    {
        TutorialDecorator decorator;
        bool? havePlayerWon;
        bool forceBattle = true;
        public TSSecondBattle()
        { }

        public IEnumerator Run(Action onTaskDone = null)
        {
            while (forceBattle)
            {
                TutorialStage prevStage = PersistentSingleton<TutorialManager>.instance.PreviousTutorialStage;
                // After each battle, PreviousTutorialStage is set to the current stage, so on a
                // retry the setup is skipped only if the current stage's type is
                // SetupSecondBattle.
                if (prevStage == null || prevStage.stageType != TutorialStageType.SetupSecondBattle)
                {
                    yield return new TSSetupCampaignBattle(MissionType.Campaign02).Run();
                }

                while (!TutorialDecorator.IsReady)
                {
                    yield return null;
                }
                decorator = PersistentSingleton<TutorialDecorator>.instance;


                yield return new WaitForSceneLoad(SceneName.Gameplay).Run();
                yield return new WaitTillStartCampaignBattle(true).Run();

                AnalyticsManager.SendTutorialProgressChange(
                    TutorialStageType.SecondBattle, TutorialStepType.SecondBattleStart);

                // Subscribed anew on each pass, because the handler removes itself once it has
                // fired.
                GameplayManager.instance.onFinishGame += OnFinishGame;

                while (!havePlayerWon.HasValue)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (havePlayerWon.Value)
                {
                    forceBattle = false;
                }
                // Cleared so the next pass's poll waits for a fresh result instead of reading this
                // one.
                havePlayerWon = null;
                PersistentSingleton<TutorialManager>.instance.PreviousTutorialStage = PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage;
            }

            yield return new SendStepInfoToAnalytics(
                TutorialStageType.SecondBattle, TutorialStepType.SecondBattleEnd).Run();

            if (onTaskDone != null)
            {
                onTaskDone();
            }
        }

        private void OnFinishGame(float destructionProgress)
        {
            GameplayManager.instance.onFinishGame -= OnFinishGame;
            // A destruction progress of 0.5 or more counts as a win. A value of 0.6 ends the loop,
            // while 0.4 stores false and the battle is played again.
            havePlayerWon = destructionProgress >= 0.5f;
        }


        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
