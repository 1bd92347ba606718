/*
 * Grants count mana to the local attacker player on collection.
 */
using Core.InGameModels;

public class ManaCollectable : CollectableObject
{
	private void Awake()
	{
		onCollect += OnCollect;
	}

	private void OnCollect(CollectableObject obj)
	{
		((PlayerAttacker)Player.LocalPlayer).AddMana(count, false);
	}
}
