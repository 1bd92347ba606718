using UnityEngine;

namespace UIPro
{
    /// <summary>
    /// A layout group whose total sizes can be read by ProContentSizeFitter. Axis 0 is horizontal
    /// and 1 is vertical.
    /// </summary>
    public interface IProLayoutGroup
    {
        GameObject ThisGameObject { get; }

        float GetTotalMinSize(int axis);

        float GetTotalPreferredSize(int axis);

        float GetTotalFlexibleSize(int axis);
    }
}
