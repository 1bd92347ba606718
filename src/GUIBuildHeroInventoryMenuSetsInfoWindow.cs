/*
 * Shows a popup with one example card per item slot, filling the cards from fixed card code names
 * the first time it is shown.
 */
using Core.InitData;
using UnityEngine;
using System.Collections.Generic;

public class GUIBuildHeroInventoryMenuSetsInfoWindow : GUIBasePopupWindow
{
    public List<GUIBuildHeroInventoryItemSetsInfoWindowCard> cards;
    private bool isIntialized;

    private readonly string[] cardsToFakeNames = new string[]
    {
        "RobeMagic_nCard", "WandMagic_nCard", "RingMagic_nCard", "AmuletMagic_nCard"
    };

    public override void Show()
    {
        base.Show();

        if (!isIntialized)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        // Pairs cards[i] with cardsToFakeNames[i], so more than four cards would run past the name
        // array.
        for (int i = 0; i < cards.Count; i++)
        {
            LinkedCard tempCard = new LinkedCard(
                PersistentSingleton<InitDataManager>.instance.FindGameCard(cardsToFakeNames[i], true));
            cards[i].Intialize(tempCard.GetGameCard());
        }
        isIntialized = true;
    }
}
