/*
 * Turns the tutorial world spotlight on or off. When enabling, it first runs
 * PlayerWaitTillUnitInRange with the unit package name, then spotlights the current stage's
 * CurrentFocusedWorldUnit using the given offset and scale.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class FocusWorldUnit : Task
    {
        public string unitPackageName;
        public bool enable;
        public Vector3 unitOffset = new Vector3();
        public float spotlightScale;
        public bool includeSecondBlendID;

        /// <summary>
        /// unitOffset defaults to the zero vector and spotlightScale defaults to 1.
        /// </summary>
        public FocusWorldUnit(string unitPackageName, bool enable = true, Vector3 unitOffset = new Vector3(), float spotlightScale = 1.0f)
        {
            this.unitPackageName = unitPackageName;
            this.enable = enable;
            this.unitOffset = unitOffset;
            this.spotlightScale = spotlightScale;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            if (enable)
            {
                yield return new PlayerWaitTillUnitInRange(unitPackageName).Run();
                // CurrentTutorialStage must be set at this point, because its
                // CurrentFocusedWorldUnit is read directly after the wait.
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedWorldUnit, unitOffset, spotlightScale);
            }
            else
            {
                // Disabling ignores the unit name and only switches the spotlight off.
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff();
            }

            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
