using System;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// A plain (non-component) view model for one entry of a bound list. The list's binder, or the
/// owner, hands it the GameObject that shows it and then calls Init; Dispose releases it.
/// </summary>
public class ListBinderElementObject : ObservableObject
{
	/// <summary>
	/// The object that shows this entry.
	/// </summary>
	[NonSerialized]
	public GameObject gameObject;

	public virtual void Init()
	{
	}

	public virtual void Dispose()
	{
		gameObject = null;
	}
}
