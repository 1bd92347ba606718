using System;
using UnityEngine;

/// <summary>
/// Base of the managers that live for the whole run. The object placed in the scene registers
/// itself as instance in Awake; the first one wins and any later copy is destroyed, so loading the
/// first scene again does not create a second manager. The object is kept across scene loads and
/// clears instance when it is destroyed.
/// </summary>
public abstract class PersistentSingleton<T> : DontDestroyOnLoad where T : MonoBehaviour
{
	public static T instance;

	/// <summary>
	/// Called once, by the next instance that registers itself; set it before a restart to hear
	/// about the manager that replaces the destroyed one.
	/// </summary>
	public static Action<PersistentSingleton<T>> OnValidInstanceCreatedCallback;

	/// <summary>
	/// The registered instance, or the first one found in the scene before it has run Awake.
	/// </summary>
	public static T FindInstance()
	{
		if (instance != null)
		{
			return instance;
		}

		return FindObjectOfType<T>();
	}

	protected override void Awake()
	{
		// A copy is destroyed with its object; the registered instance stays untouched.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		instance = this as T;
		base.Awake();

		if (OnValidInstanceCreatedCallback != null)
		{
			Action<PersistentSingleton<T>> callback = OnValidInstanceCreatedCallback;
			OnValidInstanceCreatedCallback = null;
			callback(this);
		}
	}

	/// <summary>
	/// Only the registered instance clears the static, so a destroyed copy leaves it alone.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
