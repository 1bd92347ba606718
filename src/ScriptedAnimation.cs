/*
 * Plays a single-property animation curve on a target, either uniform scale or local Y position.
 * Animate is a coroutine that samples the curve each frame over normalized time, stops when the
 * duration elapses or the target is deactivated, and then snaps to the curve's end value. Reset
 * sets the property straight back to the data's origin value. Each OnEnable starts Animate from
 * time zero.
 */
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using ZenleRix;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class ScriptedAnimation : MonoBehaviour {

    public Transform target;
    public ScriptedAnimationData data;

    /// <summary>
    /// Null data or a null target logs a warning and changes nothing; other property values are
    /// ignored.
    /// </summary>
    public static void Reset(GameObject target, ScriptedAnimationData animationData)
    {
        if (animationData == null)
        {
            Debug.LogWarning("Null animation data for target " + target);
            return;
        }

        if (target == null)
        {
            Debug.LogWarning("Null target for animation data " + animationData);
            return;
        }

        float origin = animationData.originValue;
        switch (animationData.property)
        {
            case ScriptedAnimationProperty.Scale:
                target.transform.localScale = new Vector3(origin, origin, origin);
                break;
            case ScriptedAnimationProperty.PositionY:
                // Only Y is replaced; local X and Z keep their current values.
                Vector3 tempVector = target.transform.localPosition;
                tempVector.y = origin;
                target.transform.localPosition = tempVector;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Static, so it can run on any host; the host's StartCoroutine controls its lifetime.
    /// </summary>
    public static IEnumerator Animate(GameObject target, ScriptedAnimationData animationData)
    {
        float currentTime = 0;
        float currentValue = 0;

        if (animationData == null)
        {
            Debug.LogWarning("Null animation data for target " + target);
            yield break;
        }

        if (target == null)
        {
            Debug.LogWarning("Null target for animation data " + animationData);
            yield break;
        }

        switch (animationData.property)
        {
            case ScriptedAnimationProperty.Scale:
                // The do-while applies at least one frame, even when the target is already
                // inactive.
                do
                {
                    // Time is normalized to 0 to 1: with a 2 s duration, 0.5 s elapsed samples the
                    // curve at 0.25.
                    currentValue = animationData.timeline.Evaluate(currentTime / animationData.duration);
                    // Writes one curve value to all three axes, so scaling stays uniform.
                    target.transform.localScale = new Vector3(currentValue, currentValue, currentValue);

                    currentTime += Time.deltaTime;

                    // Waits one frame, so the next sample uses the time elapsed since this one.
                    yield return 0;

                } while (currentTime < animationData.duration && target.activeSelf);

                // Makes sure that the target is set to the final value of the timeline at the end. 
                currentValue = animationData.timeline.Evaluate(1);
                target.transform.localScale = new Vector3(currentValue, currentValue, currentValue);
                break;

            case ScriptedAnimationProperty.PositionY:
                Vector3 tempVector;
                do
                {
                    currentValue = animationData.timeline.Evaluate(currentTime / animationData.duration);
					// Copies the local position so that X and Z are kept and only Y is replaced.
					tempVector = Utilities.Clone(target.transform.localPosition);
					tempVector.y = currentValue;
					target.transform.localPosition = tempVector;
					
                    currentTime += Time.deltaTime;

                    yield return 0;

                } while (currentTime < animationData.duration && target.activeSelf);

                // Makes sure that the target is set to the final value of the timeline at the end. 
                currentValue = animationData.timeline.Evaluate(1);
				tempVector = Utilities.Clone(target.transform.localPosition);
				tempVector.y = currentValue;
				target.transform.localPosition = tempVector;
				
				break;
            default:
				break;
        }
    }

    /// <summary>
    /// Starts again from time zero each time this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (this.target != null && this.data != null)
        {
            StartCoroutine(Animate(this.target.gameObject, this.data));
        }
    }

}
