/*
 * Sets IsBlockedByTutorial on the CameraController instance, then waits one frame before reporting
 * completion. The value holds until another run of this task changes it.
 */
using System;
using System.Collections;
using Core;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIsCameraBlockedByTutorial : Task
    {
        public bool isBlockedByTutorial;
        public SetIsCameraBlockedByTutorial(bool isBlockedByTutorial)
        {
            this.isBlockedByTutorial = isBlockedByTutorial;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            CameraController.instance.IsBlockedByTutorial = isBlockedByTutorial;
            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
