/*
 * Each follow update copies both the world position and the rotation of the target onto this
 * transform.
 */
using UnityEngine;

public class PositionNRotationFollow : TransformFollow
{
	protected sealed override void UpdateFollow(Transform target) {
		trans.position = target.position;
		trans.rotation = target.rotation;
	}
}
