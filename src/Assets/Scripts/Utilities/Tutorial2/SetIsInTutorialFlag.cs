/*
 * Sets the tutorial manager's IsInTutorial flag and completes in the same step. FirstBattleInit
 * reads this flag to decide whether to skip its setup.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIsInTutorialFlag : Task
    {
        public bool tutorialFlag;
        public SetIsInTutorialFlag(bool tutorialFlag)
        {
            this.tutorialFlag = tutorialFlag;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            PersistentSingleton<TutorialManager>.instance.IsInTutorial = tutorialFlag;
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
