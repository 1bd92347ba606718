using UnityEngine;

/// <summary>
/// Base of the managers that belong to one scene: the object registers itself as instance in Awake
/// and clears it when it is destroyed with its scene. The newest object wins, so the manager of a
/// freshly loaded scene replaces the one of the scene that goes away.
/// </summary>
public abstract class DestroyableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T instance;

	protected virtual void Awake()
	{
		instance = this as T;
	}

	/// <summary>
	/// Only the registered instance clears the static.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
