using UnityEngine;

/// <summary>
/// Makes this object follow a target transform each frame, after the target has moved; what is
/// copied (position, rotation) is up to the subclass. Without a target nothing is changed.
/// </summary>
public abstract class TransformFollow : MonoBehaviour
{
	[SerializeField]
	protected Transform target;

	private Transform cachedTransform;

	/// <summary>
	/// This object's own transform.
	/// </summary>
	protected Transform trans
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	/// <summary>
	/// Starts following at once; null stops following and leaves the object where it is.
	/// </summary>
	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
		if (target != null)
		{
			UpdateFollow(target);
		}
	}

	protected abstract void UpdateFollow(Transform target);

	protected virtual void LateUpdate()
	{
		if (target != null)
		{
			UpdateFollow(target);
		}
	}
}
