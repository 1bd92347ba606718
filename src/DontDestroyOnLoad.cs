using UnityEngine;

/// <summary>
/// Is attached to a GameObject to persist scene switch.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
	/// <summary>
	/// Called when is loaded
	/// 
	/// </summary>
	protected virtual void Awake()
	{
		Transform parent = transform.parent;

		// The loop checks this object's own component each time, not the parent's; with any parent
		// it returns on the first pass.
		while (parent)
		{
			if (GetComponent<DontDestroyOnLoad>())
			{
				return;
			}

			parent = parent.parent;
		}

		// Only reached for root objects here, since any parent causes an early return.
		DontDestroyOnLoad(gameObject);
	}
}
