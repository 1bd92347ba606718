/*
 * Draws an editor gizmo: a ray is cast from this object toward the target, against the chosen
 * layers only. A red line runs to the hit point, or from the target back to this object when
 * nothing is hit.
 */
using UnityEngine;

public class PhysicRaycastHitTester : MonoBehaviour
{
    public Transform target;
    public bool sampleOriginPosition;
    public LayerMask layer;

    public void OnDrawGizmos()
    {
        // Without a target there is no direction to cast along, so nothing is drawn.
        if (target == null) return;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, (target.position - transform.position).normalized, out hit, float.PositiveInfinity,
             layer))
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, hit.point);
        }
        else
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(target.position, transform.position);
        }
    }
}
