/*
 * Sets the tutorial manager's IsTutorialInit flag and finishes immediately. FirstBattleInit sets
 * it to true as the last step of its setup.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIsTutorialInit: Task
    {
        public bool isTutorialInit;
        public SetIsTutorialInit(bool isTutorialInit)
        {
            this.isTutorialInit = isTutorialInit;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            PersistentSingleton<TutorialManager>.instance.IsTutorialInit = isTutorialInit;
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
