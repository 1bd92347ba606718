/*
 * Holds the curve, duration, animated property and reset value that ScriptedAnimation uses.
 */
using UnityEngine;

public class ScriptedAnimationData : MonoBehaviour
{
    public AnimationCurve timeline;
    public float duration;
    public ScriptedAnimationProperty property;
    public float originValue = 1;
}
