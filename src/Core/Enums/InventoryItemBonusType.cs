namespace Core.Enums
{
	/// <summary>
	/// Bonus an inventory item grants in battle (InventorySupport); the names match the card
	/// statistics of the same name.
	/// </summary>
	public enum InventoryItemBonusType
	{
		HeroDMGPercBonus,
		HeroHPPercBonus,
		UnitsDMGPercBonus,
		UnitsHPPercBonus
	}
}
