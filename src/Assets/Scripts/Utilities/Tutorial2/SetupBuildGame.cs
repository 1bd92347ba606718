/*
 * Asks the game manager to set up a build game, unless a game setup already exists in Defend mode,
 * then completes immediately.
 */
using System;
using System.Collections;
using Core;
using Core.Enums;
using Core.InitData;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetupBuildGame : Task
    {
        public SetupBuildGame()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // A null GameSetup always leads to the SetupBuildGame call, and so does an existing
            // setup in any mode other than Defend.
            if (GameManager.instance.GameSetup == null || GameManager.instance.GameSetup.gameMode != GameMode.Defend)
            {
                GameManager.instance.SetupBuildGame();
            }

            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
