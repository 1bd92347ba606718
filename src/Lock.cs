using UnityEngine;

/// <summary>
/// Holds a part of the object's transform at lockTarget: after everything else has moved the
/// object in a frame, UpdateLock puts the locked part back.
/// </summary>
public abstract class Lock<T> : MonoBehaviour
{
	public T lockTarget;

	public void SetLockTarget(T target)
	{
		lockTarget = target;
		UpdateLock();
	}

	protected abstract void UpdateLock();

	protected virtual void LateUpdate()
	{
		UpdateLock();
	}
}
