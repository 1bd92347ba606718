/*
 * Follows the same pattern as SetIsInFirstTutorialBattle, for IsShowingHowCardsInBattleWorks. The
 * HUD copy is set only if GUIGameplay and its HUD exist, the tutorial manager copy is always set,
 * and completion follows one frame later.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetIsShowingHowCardsInBattleWorks: Task
    {
        public bool value;
        public SetIsShowingHowCardsInBattleWorks(bool value)
        {
            this.value = value;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            if (GUIGameplay.instance != null && GUIGameplay.instance.HUD != null)
            {
                GUIGameplay.instance.HUD.IsShowingHowCardsInBattleWorks = value;
            }

            PersistentSingleton<TutorialManager>.instance.IsShowingHowCardsInBattleWorks = value;

            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
