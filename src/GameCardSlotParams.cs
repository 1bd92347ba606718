using Core.Enums;
using Core.InitData;

/// <summary>
/// A chest slot showing a card (a hero item shows as an item), named by the card's package name,
/// with its mana cost (-1 without one), how many copies the chest gives, and the targets its
/// entity prefers.
/// </summary>
public class GameCardSlotParams : CardSlotParams
{
	private readonly GameCard card;
	private readonly int amount;

	public GameCardSlotParams(GameCard card, int amount)
	{
		this.card = card;
		this.amount = amount;
	}

	public override SlotType CardType
	{
		get { return card.category == CardCategory.InventoryItem ? SlotType.Item : SlotType.GameCard; }
	}

	public override string CardName
	{
		get { return card.PackageName; }
	}

	public override int ManaValue
	{
		get
		{
			GUIStatistic mana = card.GetStatistic(CardStatisticType.Mana);
			return mana.available ? mana.GetValue<int>() : -1;
		}
	}

	public override int AmountValue
	{
		get { return amount; }
	}

	public override Rarity Rarity
	{
		get { return card.rarity; }
	}

	public override EntityCategory PrefferedTarget
	{
		get
		{
			AttackerInitData attacker = card.EntityInitData as AttackerInitData;
			return attacker != null ? attacker.prioritizedTargetCategories.ToCategories() : EntityCategory.None;
		}
	}
}
