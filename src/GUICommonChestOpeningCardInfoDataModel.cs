/*
 * Holds a card code name and a CardSlot for GUI use; the constructor sets both once and only
 * read-only getters expose them.
 */
using UnityEngine;

public class GUICommonChestOpeningCardInfoDataModel : GUIDataModel
{
    private string cardCodeName;
    private CardSlot cardSlot;

    public GUICommonChestOpeningCardInfoDataModel(string cardCodeName,CardSlot cardSlot)
    {
        this.cardCodeName = cardCodeName;
        this.cardSlot = cardSlot;
    }

    public string CardCodeName { get { return cardCodeName; } }
    public CardSlot CardSlot { get { return cardSlot; } }

}
