/*
 * Holds a world position that ToJson serializes. Run waits one frame and then reports completion.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SpotlightWorldUnitByPosition: Task
    {
        public Vector3 position;

        public SpotlightWorldUnitByPosition(Vector3 pos)
        {
            this.position = pos;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);

        public IEnumerator Run(Action onTaskDone = null)
        {
            yield return null;
            onTaskDone?.Invoke();
        }
    }
}
