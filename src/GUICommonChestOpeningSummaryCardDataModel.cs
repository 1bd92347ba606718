/*
 * Pairs a GameCard with an int amount for GUI use; the constructor stores both without checks, and
 * read-only getters expose them.
 */
using UnityEngine;

public class GUICommonChestOpeningSummaryCardDataModel : GUIDataModel
{
    private GameCard gameCard;
    private int amount;


    public GUICommonChestOpeningSummaryCardDataModel(GameCard gameCard, int amount)
    {
        this.gameCard = gameCard;
        this.amount = amount;
    }
    public GameCard GameCard { get { return gameCard; } }
    public int Amount { get { return amount; } }
}
