/*
 * Takes the rotation at Awake as the lock target and, on each lock update, writes it back as the
 * full rotation.
 */
using UnityEngine;

public class RotationLock : Lock<Quaternion>
{
	private Quaternion initRotation;
	
	void Awake() {
		SetLockTarget(transform.rotation);
	}
	
	protected override void UpdateLock() {
		transform.rotation = lockTarget;
	}
}
