namespace Core.Enums
{
	/// <summary>
	/// Hero equipment slot an inventory item card goes into.
	/// </summary>
	public enum InventoryItemSlotType
	{
		Robe,
		Wand,
		Ring,
		Amulet
	}
}
