using Core.Enums;

/// <summary>
/// A chest slot showing an amount of gold; gems and experience reuse it under their own names.
/// </summary>
public class GoldSlotParams : CardSlotParams
{
	private readonly int amount;

	public GoldSlotParams(int amount)
	{
		this.amount = amount;
	}

	public override SlotType CardType
	{
		get { return SlotType.CurrencyAndExp; }
	}

	public override string CardName
	{
		get { return "Gold"; }
	}

	/// <summary>
	/// Currency has no mana cost.
	/// </summary>
	public override int ManaValue
	{
		get { return -1; }
	}

	public override int AmountValue
	{
		get { return amount; }
	}

	public override Rarity Rarity
	{
		get { return Rarity.Common; }
	}

	public override EntityCategory PrefferedTarget
	{
		get { return EntityCategory.None; }
	}
}
