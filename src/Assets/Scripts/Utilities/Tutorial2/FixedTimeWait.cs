/*
 * Pauses a tutorial sequence for waitTime seconds of real time, then reports completion; because
 * the wait uses real time, it still runs out while Time.timeScale is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class FixedTimeWait : Task
    {
        /// <summary>
        /// Seconds to wait; ToJson serializes it with the task.
        /// </summary>
        public float waitTime;

        public FixedTimeWait(float t)
        {
            waitTime = t;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            yield return new WaitForSecondsRealtime(waitTime);
            onTaskDone?.Invoke();
        }
    }
}
