/*
 * Sets CanUseHeroSkill on the HUD skill bar once GUIGameplay, its HUD and HUDSkills all exist,
 * then waits a frame and reports completion.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetCanUseHeroSkill: Task
    {
        public bool canUseHeroSkill;
        public SetCanUseHeroSkill(bool canUseHeroSkill)
        {
            this.canUseHeroSkill = canUseHeroSkill;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            // Checks once per frame with no time limit, instead of the 0.1 s polling used in
            // SetCanPerformFirstDraw.
            while (GUIGameplay.instance == null || GUIGameplay.instance.HUD == null || GUIGameplay.instance.HUD.HUDSkills == null)
            {
                yield return null;
            }

            GUIGameplay.instance.HUD.HUDSkills.CanUseHeroSkill = canUseHeroSkill;
            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
