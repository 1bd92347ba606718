namespace ZenleRix
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Small geometry helpers for picking on the ground plane and testing areas.
    /// </summary>
    public static class MathSupport
    {
        /// <summary>
        /// Where the ray meets the horizontal plane at height groundY. A ray parallel to the plane
        /// never meets it; its origin is dropped onto the plane instead.
        /// </summary>
        public static Vector3 CalcHitPointWithGround(Ray ray, float groundY)
        {
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;

            if (Mathf.Abs(direction.y) < 1e-6f)
            {
                return new Vector3(origin.x, groundY, origin.z);
            }

            float distance = (groundY - origin.y) / direction.y;
            return origin + direction * distance;
        }

        /// <summary>
        /// Even-odd test: true when the point lies inside the polygon given by its corners in
        /// order (the last corner joins the first).
        /// </summary>
        public static bool IsInPoly(IList<Vector2> poly, Vector2 point)
        {
            bool inside = false;
            int count = poly.Count;

            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Vector2 a = poly[i];
                Vector2 b = poly[j];

                if ((a.y > point.y) != (b.y > point.y) &&
                    point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// True when value lies between the two bounds, bounds included, in either order.
        /// </summary>
        public static bool IsBetween(float value, float bound1, float bound2)
        {
            float min = Mathf.Min(bound1, bound2);
            float max = Mathf.Max(bound1, bound2);
            return value >= min && value <= max;
        }
    }
}
