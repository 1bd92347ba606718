/*
 * Each lock update forces the X and Z Euler angles to the lock target and keeps the current Y
 * angle.
 */
using UnityEngine;

public class RotationXZLock : Lock<Vector3>
{
	protected override void UpdateLock() {
		Vector3 e = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(lockTarget.x, e.y, lockTarget.z);
	}
}
