/*
 * Abstract description of a chest card slot: subclasses supply its slot kind, name, mana and
 * amount values, rarity and preferred target.
 */
using UnityEngine;
using Core.Enums;

public abstract class CardSlotParams
{
    public abstract SlotType CardType { get; }
    public enum SlotType
    {
        GameCard,
        Item,
        CurrencyAndExp
    }

    public abstract string CardName { get; }
    public abstract int ManaValue { get; }
    public abstract int AmountValue { get; }
    public abstract Rarity Rarity { get; }
    public abstract EntityCategory PrefferedTarget { get; }
}
