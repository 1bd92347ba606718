/*
 * Sets the HUD skill bar's CanPerformFirstDraw flag, after waiting for the gameplay GUI, its HUD
 * and HUDSkills to exist.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetCanPerformFirstDraw: Task
    {
        public bool value;
        public SetCanPerformFirstDraw(bool value)
        {
            this.value = value;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            // WaitForSeconds counts scaled time, so this polling stalls while Time.timeScale is 0.
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            while (GUIGameplay.instance == null || GUIGameplay.instance.HUD == null || GUIGameplay.instance.HUD.HUDSkills == null)
            {
                yield return wait;
            }

            GUIGameplay.instance.HUD.HUDSkills.CanPerformFirstDraw = value;
            // One frame passes after the flag is set, before the callback runs.
            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
