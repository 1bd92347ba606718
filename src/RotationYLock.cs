/*
 * Each lock update forces the Y Euler angle to the lock target and keeps the current X and Z.
 */
using UnityEngine;

public class RotationYLock : Lock<Vector3>
{	
	protected override void UpdateLock() {
		Vector3 e = transform.rotation.eulerAngles;
		transform.rotation = Quaternion.Euler(e.x, lockTarget.y, e.z);
	}
}
