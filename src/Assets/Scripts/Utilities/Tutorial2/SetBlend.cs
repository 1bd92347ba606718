/*
 * Applies a tutorial blend of the given type through TutorialDecorator, setting its visibility and
 * whether it blocks raycasts, once the decorator reports ready.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SetBlend : Task
    {
        public BlendType blendType;
        public bool visibility;
        public bool isBlockingRaycast;
        /// <summary>
        /// Passed to Blend unchanged; the constructor defaults it to null.
        /// </summary>
        public bool? setRaycastBlockWithHigherPriority;

        public SetBlend(BlendType blendType, bool visibility, bool isBlockingRaycast, bool? setRaycastBlockWithHigherPriority = null)
        {
            this.blendType = blendType;
            this.visibility = visibility;
            this.isBlockingRaycast = isBlockingRaycast;
            this.setRaycastBlockWithHigherPriority = setRaycastBlockWithHigherPriority;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // Checks the static IsReady flag once per frame with no limit, so Blend is never
            // called before IsReady turns true.
            while (!TutorialDecorator.IsReady)
            {
                yield return null;
            }

            PersistentSingleton<TutorialDecorator>.instance.Blend(blendType, visibility, isBlockingRaycast, setRaycastBlockWithHigherPriority);
            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
