/*
 * Stores the first-tutorial-battle flag on the tutorial manager, and also on the HUD when the
 * gameplay GUI and HUD already exist. It does not wait for the HUD, so if the HUD is missing it
 * simply does not receive the value.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIsInFirstTutorialBattle: Task
    {
        public bool value;
        public SetIsInFirstTutorialBattle(bool value)
        {
            this.value = value;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            if (GUIGameplay.instance != null && GUIGameplay.instance.HUD != null)
            {
                GUIGameplay.instance.HUD.IsInFirstTutorialBattle = value;
            }

            // The manager's copy is set whether or not the HUD exists.
            PersistentSingleton<TutorialManager>.instance.IsInFirstTutorialBattle = value;

            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
