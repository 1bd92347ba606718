/*
 * Sets Unity's Time.timeScale and keeps the game manager's pause state in step with it.
 */
using System;
using System.Collections;
using Core;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetTimeScale : Task
    {
        public float scale;
        public SetTimeScale(float scale)
        {
            this.scale = scale;
        }
        public IEnumerator Run(Action onTaskDone = null)
        {
            // Any positive scale resumes gameplay; for example, 0.5 resumes it at half speed. Zero
            // or below pauses it. The pause or resume call happens before timeScale is changed.
            if (scale > 0.0f)
            {
                GameManager.ResumeGameplay();
            }
            else
            {
                GameManager.PauseGameplay();
            }

            Time.timeScale = scale;
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
