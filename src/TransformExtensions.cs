using System.Text;
using UnityEngine;

/// <summary>
/// Helpers for objects in the scene hierarchy.
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// Puts the object at its parent's origin, unrotated and at scale one.
	/// </summary>
	public static void ResetLocals(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		return component.gameObject.GetOrAddComponent<T>();
	}

	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
	{
		T found = gameObject.GetComponent<T>();
		if (found != null)
		{
			return found;
		}

		return gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Moves the object and everything below it to the layer.
	/// </summary>
	public static void SetLayer(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		foreach (Transform child in transform)
		{
			child.SetLayer(layer);
		}
	}

	/// <summary>
	/// The names from the root down to the object, joined by '/': "Canvas/Panel/Button".
	/// </summary>
	public static string GetStringPath(this Transform transform)
	{
		StringBuilder path = new StringBuilder(transform.name);
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			path.Insert(0, parent.name + "/");
		}
		return path.ToString();
	}

	/// <summary>
	/// The first T on the object or, going up, on one of its parents. Null when none has one.
	/// </summary>
	public static T FindInParent<T>(this GameObject gameObject) where T : Component
	{
		for (Transform parent = gameObject.transform; parent != null; parent = parent.parent)
		{
			T found = parent.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// A pooled copy of the effect prefab under parent at the given place (FXPoolController).
	/// </summary>
	public static Transform CreateFxEffect(this Transform prefab, Transform parent, Vector3 position, Quaternion rotation)
	{
		return FXPoolController.CreateFxEffect(prefab, parent, position, rotation, -1);
	}

	/// <summary>
	/// Stops the coroutine if it runs and forgets it.
	/// </summary>
	public static void StopCoroutineAndClear(this MonoBehaviour owner, ref Coroutine coroutine)
	{
		if (coroutine != null)
		{
			owner.StopCoroutine(coroutine);
			coroutine = null;
		}
	}
}
