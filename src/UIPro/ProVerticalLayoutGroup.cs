/*
 * Exposes VerticalLayoutGroup's protected total min, preferred and flexible size getters publicly
 * through IProLayoutGroup, together with its GameObject, so ProContentSizeFitter can read the
 * column's totals.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIPro
{
    public class ProVerticalLayoutGroup : VerticalLayoutGroup, IProLayoutGroup
    {
        public GameObject ThisGameObject { get { return gameObject; } }

        public float GetTotalMinSize(int axis)
        {
            return base.GetTotalMinSize(axis);
        }

        public float GetTotalPreferredSize(int axis)
        {
            return base.GetTotalPreferredSize(axis);
        }

        public float GetTotalFlexibleSize(int axis)
        {
            return base.GetTotalFlexibleSize(axis);
        }
    }
}
