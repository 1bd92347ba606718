/*
 * Each follow update copies the target's world position onto this transform and leaves rotation
 * alone.
 */
using UnityEngine;

public class PositionFollow : TransformFollow
{
	protected sealed override void UpdateFollow(Transform target) {
		trans.position = target.position;
	}
}
