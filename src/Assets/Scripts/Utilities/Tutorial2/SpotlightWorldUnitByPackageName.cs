/*
 * Run only waits one frame and then calls the completion callback. position is stored and included
 * in the JSON produced by ToJson.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SpotlightWorldUnitByPackageName: Task
    {
        public Vector3 position;

        public SpotlightWorldUnitByPackageName(Vector3 pos)
        {
            this.position = pos;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
