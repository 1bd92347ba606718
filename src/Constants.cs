/*
 * Shared numeric constants: a loop safety cap, a small epsilon, angles in radians and degrees, the
 * colour channel range and a cull distance.
 */
using UnityEngine;

public static class Constants
{
    public const int s_SafetyLoopCount = 32;
    public const float s_SmallDelta = 0.0001f;

    public const float s_Log2 = 0.30103f;
    public const float s_HalfPi = Mathf.PI / 2.0f;
    public const float s_TwoPi = 2 * Mathf.PI;
    public const float s_DegreesInCircle = 360f;
    /// <summary>
    /// Both values come from the full circle: 360 / 2 = 180 here, and 360 / 4 = 90 on the next
    /// line.
    /// </summary>
    public const float s_HalfDegreesInCircle = s_DegreesInCircle / 2f;
    public const float s_QuarterDegreesInCircle = s_DegreesInCircle / 4f;

    public const int s_MinRGBA = 0;
    public const int s_MaxRGBA = 255;

    public const int s_CullDistance = 100000;
}
