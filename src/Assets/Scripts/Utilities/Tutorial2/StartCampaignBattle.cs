/*
 * Starts a campaign battle. It shuts down any running build or gameplay session and asks the game
 * manager to set up the campaign level. It then polls until setup reports done and switches the
 * game state to LoadingGameplay.
 */
using System;
using System.Collections;
using Core;
using Core.InitData;
using ZenleRix;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class StartCampaignBattle : Task
    {
        string campaignName;

        public StartCampaignBattle(int campaignNumber)
        {
            // The level code name is looked up when the task is constructed, so InitDataManager's
            // campaign settings must be loaded before the task is created.
            this.campaignName = InitDataManager.instance.CampaignSettings[campaignNumber].levelCodeName;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);

            //this is to ensure that we also have campaign scores set
            if (BackendServices.instance.CampaignScores == null)
            {
                BackendServices.instance.CacheCampaignScores();
            }

            bool isCampaignSetup = false;

            if (BuildManager.instance != null)
            {
                // Build mode is disabled and any running game is finished before SetupCampaign is
                // called, so those sessions end before the campaign is set up.
                BuildManager.instance.Disable();
            }

            if (GameplayManager.instance != null)
            {
                GameplayManager.instance.FinishGame();
            }

            // The callback only sets isCampaignSetup. The loop below polls it every 0.1 s of real
            // time, so polling continues while Time.timeScale is 0.
            GameManager.instance.SetupCampaign(campaignName, () => isCampaignSetup = true, null);

            while (!isCampaignSetup)
            {
                yield return wait;
            }

            // The state change comes only after setup completes, and one more frame passes before
            // the callback.
            GameStateManager.GoToState(GameStateType.LoadingGameplay);

            yield return null;

            onTaskDone?.Invoke();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
