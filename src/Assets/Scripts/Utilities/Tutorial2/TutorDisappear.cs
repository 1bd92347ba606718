/*
 * Hides the tutor's 3D dialog through the tutorial decorator and completes in the same step,
 * calling the callback before the coroutine ends.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TutorDisappear : Task
    {
        public TutorDisappear()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            PersistentSingleton<TutorialDecorator>.instance.HideTutor3DDialog();
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
