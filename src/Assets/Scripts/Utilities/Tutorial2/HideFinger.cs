/*
 * Removes the finger pointer from the tutorial decorator, the counterpart of ShowFinger.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class HideFinger : Task
    {
        public HideFinger()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Finger);
            // The callback fires before yield break, so the task completes on its first step.
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
