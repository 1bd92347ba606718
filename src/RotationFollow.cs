/*
 * Each follow update copies only the target's world rotation onto this transform.
 */
using UnityEngine;

public class RotationFollow : TransformFollow
{
	protected sealed override void UpdateFollow(Transform target) {
		trans.rotation = target.rotation;
	}
}
