/*
 * Sets the static InteractableElement.ignoreAnyInteraction switch. One value is shared by every
 * user of that class, and it stays set until another run of this task changes it.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UIPro;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIgnoreAnyInteraction : Task
    {
        public bool value;
        public SetIgnoreAnyInteraction(bool value)
        {
            this.value = value;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            InteractableElement.ignoreAnyInteraction = value;
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
