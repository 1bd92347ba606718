using UnityEngine;

/// <summary>
/// A collectable that carries a skillCodeName and registers its own collect handler.
/// </summary>
public class SpellCollectable : CollectableObject
{
	public string skillCodeName;

	private void Awake()
	{
		onCollect += OnCollect;
	}

	private void OnCollect(CollectableObject obj)
	{
	}
}
