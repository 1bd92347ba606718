/*
 * Holds what an opened chest shows: gold, exp and gem amounts, the card list and the chest's init
 * data. Set merges only the arguments given and recounts TotalCardAmount as card entries plus one
 * per positive currency; ChestGroup splits exp between the displayed part and the part gained from
 * cards.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.InitData;

public class ChestParameters
{
    public int GoldAmountToDisplay { get; private set; }
    public int ExpAmountToDisplay { get; private set; }
    /// <summary>
    /// ChestGroup stores here the exp already gained from cards, which it subtracted from
    /// ExpAmountToDisplay.
    /// </summary>
    public int ExpAmountFromCards { get; set; }
    public int TotalExpAmount
    {
        get
        {
            return ExpAmountToDisplay + ExpAmountFromCards;
        }
    }
    public int GemAmountToDisplay { get; private set; }

    public int TotalCardAmount { get; private set; }

    public List<CardsToDisplayInfo> CardsToDisplay { get; private set; }

    public bool IsSet { get; private set; }

    public ChestInitData ChestInitData { get; private set; }    

    public void UnSet()
    {
        IsSet = false;
    }

    public void Set(List<CardsToDisplayInfo> cards)
    {
        Set(null, cards, null, null, null);
    }

    public void Set(ChestInitData chestInitData)
    {
        Set(chestInitData, null, null, null, null);
    }

    public void Set(ChestInitData chestInitData, List<CardsToDisplayInfo> cards)
    {
        Set(chestInitData, cards, null, null, null);
    }

    /// <summary>
    /// Null arguments keep current values; Set(gem: 5) changes only gems, yet still recounts cards
    /// and marks IsSet.
    /// </summary>
    public void Set(ChestInitData chestInitData = null, List<CardsToDisplayInfo> cards = null, int? gold = null, int? exp = null, int? gem = null)
    {
        if (chestInitData != null) this.ChestInitData = chestInitData;
        if (gold != null) this.GoldAmountToDisplay = gold.Value;
        if (exp != null) this.ExpAmountToDisplay = exp.Value;
        if (gem != null) this.GemAmountToDisplay = gem.Value;
        if (cards != null) this.CardsToDisplay = cards;
        UpdateTotalCardAmount();
        IsSet = true;
    }

    /// <summary>
    /// CardsToDisplay must already be set. A known code name only adds to that entry's Amount,
    /// leaving TotalCardAmount unchanged.
    /// </summary>
    public virtual void AddCardToDisplay(CardsToDisplayInfo card)
    {
        for (int i = 0; i < CardsToDisplay.Count; i++)
        {
            if (CardsToDisplay[i].GameCardFromChest.codeName == card.GameCardFromChest.codeName)
            {
                CardsToDisplay[i].Amount += card.Amount;
                return;
            }
        }

        CardsToDisplay.Add(card);
        TotalCardAmount = TotalCardAmount + 1;
    }

    void UpdateTotalCardAmount()
    {
        // Example: 3 card entries, gold 100, exp 0, gems 5 give 3 + 1 + 0 + 1 = 5.
        this.TotalCardAmount = CardsToDisplay != null ? CardsToDisplay.Count : 0;
        if (this.GoldAmountToDisplay > 0) this.TotalCardAmount += 1;
        if (this.ExpAmountToDisplay > 0) this.TotalCardAmount += 1;
        if (this.GemAmountToDisplay > 0) this.TotalCardAmount += 1;
    }

    public class CardsToDisplayInfo
    {
        GameCard gameCardFromChest;

        /// <summary>
        /// Resolves the code name through InitDataManager.
        /// </summary>
        public CardsToDisplayInfo(string gameCardCodeName, int amount = 1) : this(PersistentSingleton<InitDataManager>.instance.FindGameCard(gameCardCodeName), amount)
        {

        }

        public CardsToDisplayInfo(GameCard gameCard, int amount = 1)
        {
            gameCardFromChest = gameCard;
            this.Amount = amount;
        }

        public int Amount { get; set; }
        public GameCard GameCardFromChest
        {
            get
            {
                return gameCardFromChest;
            }
        }
    }
}
