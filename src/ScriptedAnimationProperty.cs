/*
 * Properties that a scripted animation can drive: scale, or position on the Y axis.
 */
using UnityEngine;

public enum ScriptedAnimationProperty
{
    Scale,
    PositionY,
}
