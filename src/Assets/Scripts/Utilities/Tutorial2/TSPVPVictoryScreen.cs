/*
 * Waits for the tutorial decorator to be ready and stores it, then waits for the Gameplay scene
 * and the end of the battle before reporting completion; it shows nothing itself.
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
    public class TSPVPVictoryScreen : Task
    {
        TutorialDecorator decorator;

        public TSPVPVictoryScreen()
        { }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // Polls each frame, and the decorator instance is read only after IsReady turns true.
            while(!TutorialDecorator.IsReady)
            {
                yield return null;
            }
            decorator = PersistentSingleton<TutorialDecorator>.instance;

            yield return new WaitForSceneLoad(SceneName.Gameplay).Run();
            yield return new WaitForDBEndBattle(true).Run();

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
